using System;
using System.IO;

namespace Component_SongPlayer.Example
{
    /// <summary>
    /// Reads each instrument from "&lt;Code&gt;.wav" in a folder; one with no file, or no folder at all, gets a
    /// generated tone: a fading sine at note 60, a short one for drums.
    /// </summary>
    public class FolderLoader : InstrumentLoader
    {
        private const int SampleRate = 44100;

        private readonly string folder;

        public FolderLoader(string folder)
        {
            this.folder = folder;
        }

        public override bool CanLoad(BankProgramIndex index)
        {
            return true;
        }

        public override void Refresh()
        {
            // Nothing is kept between loads: each load looks in the folder.
        }

        public override void Load(BankProgramIndex index, Action<Instrument> callback)
        {
            var path = Path.Combine(this.folder ?? string.Empty, index.Code + ".wav");
            callback(this.folder != null && File.Exists(path) ? Instrument.FromWav(File.ReadAllBytes(path)) : Tone(index.IsDrum ? 0.1 : 1.5));
        }

        private static Instrument Tone(double seconds)
        {
            var samples = new float[(int)(seconds * SampleRate)];
            for (var i = 0; i < samples.Length; i++)
            {
                samples[i] = (float)(0.3 * Math.Sin(2 * Math.PI * 261.63 * i / SampleRate) * Math.Exp(-4.0 * i / samples.Length));
            }

            return new Instrument(samples, SampleRate);
        }
    }
}
