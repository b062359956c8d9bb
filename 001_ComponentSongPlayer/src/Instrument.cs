using System;
using System.IO;
using System.Text;

namespace Component_SongPlayer
{
    /// <summary>
    /// A sampled sound recorded at MIDI note 60, which the synth plays at any note by changing its speed.
    /// </summary>
    public class Instrument
    {
        /// <summary>
        /// The MIDI note the sample sounds at when played at its own sample rate.
        /// </summary>
        public const int RootNote = 60;

        /// <summary>
        /// The mono samples, from -1 to 1.
        /// </summary>
        public readonly float[] Samples;

        public readonly int SampleRate;

        public Instrument(float[] samples, int sampleRate)
        {
            this.Samples = samples;
            this.SampleRate = sampleRate;
        }

        /// <summary>
        /// Reads an instrument file: a RIFF WAV file holding 16-bit PCM mono samples.
        /// </summary>
        /// <param name="data">The bytes of the file.</param>
        /// <returns>The instrument.</returns>
        public static Instrument FromWav(byte[] data)
        {
            if (data.Length < 12 || Encoding.ASCII.GetString(data, 0, 4) != "RIFF" || Encoding.ASCII.GetString(data, 8, 4) != "WAVE")
            {
                throw new InvalidDataException("Not a RIFF WAV file.");
            }

            var sampleRate = 0;
            // Chunks follow the 12-byte header: an id, a size and the data, padded to an even length.
            var position = 12;
            while (position + 8 <= data.Length)
            {
                var id = Encoding.ASCII.GetString(data, position, 4);
                var size = BitConverter.ToInt32(data, position + 4);
                if (id == "fmt ")
                {
                    if (BitConverter.ToInt16(data, position + 8) != 1 || BitConverter.ToInt16(data, position + 10) != 1 || BitConverter.ToInt16(data, position + 22) != 16)
                    {
                        throw new InvalidDataException("The WAV file is not 16-bit PCM mono.");
                    }

                    sampleRate = BitConverter.ToInt32(data, position + 12);
                }
                else if (id == "data" && sampleRate > 0)
                {
                    var samples = new float[size / 2];
                    for (var i = 0; i < samples.Length; i++)
                    {
                        samples[i] = BitConverter.ToInt16(data, position + 8 + 2 * i) / 32768f;
                    }

                    return new Instrument(samples, sampleRate);
                }

                position += 8 + size + (size & 1);
            }

            throw new InvalidDataException("The WAV file has no format or data chunk.");
        }
    }
}
