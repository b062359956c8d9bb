// Stand-in for Unity's audio (AudioModule's AudioClip, AudioSource, AudioSettings, AudioConfiguration,
// AudioDataLoadState). At the end of every frame the loop pulls the frame's time of sound in blocks of
// dspBufferSize: the playing AudioSources' clip data and each running MonoBehaviour's
// OnAudioFilterRead(float[] data, int channels) (given its own GameObject's source, as Unity's filter chain
// does), mixed in stereo at AudioSettings.outputSampleRate. The mix is written as 16-bit PCM to the WAV file
// the setting UNITY_AUDIO_OUT names, and dropped when it names none. A clip without data (missing art) is silent.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public enum AudioDataLoadState
    {
        Unloaded,
        Loading,
        Loaded,
        Failed
    }

    public struct AudioConfiguration
    {
        public int sampleRate;

        public int dspBufferSize;
    }

    public sealed class AudioSettings
    {
        private static AudioConfiguration configuration = new AudioConfiguration { sampleRate = 48000, dspBufferSize = 1024 };

        public static int outputSampleRate
        {
            get { return configuration.sampleRate; }
        }

        public static AudioConfiguration GetConfiguration()
        {
            return configuration;
        }

        /// <summary>
        /// Restarts the output with the new configuration; the next pulled block has the new size.
        /// </summary>
        public static bool Reset(AudioConfiguration config)
        {
            configuration = config;
            return true;
        }
    }

    public sealed class AudioClip : Object
    {
        private float[] data = new float[0];

        private AudioClip()
        {
        }

        public int channels { get; private set; } = 1;

        public int frequency { get; private set; } = 44100;

        public int samples
        {
            get { return this.data.Length / this.channels; }
        }

        public float length
        {
            get { return (float)this.samples / this.frequency; }
        }

        public AudioDataLoadState loadState { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, channels = channels, frequency = frequency, data = new float[lengthSamples * channels] };
        }

        public bool SetData(float[] data, int offsetSamples)
        {
            Array.Copy(data, 0, this.data, offsetSamples * this.channels, Math.Min(data.Length, this.data.Length - offsetSamples * this.channels));
            return true;
        }

        public bool LoadAudioData()
        {
            this.loadState = AudioDataLoadState.Loaded;
            return true;
        }

        public bool UnloadAudioData()
        {
            this.loadState = AudioDataLoadState.Unloaded;
            return true;
        }

        /// <summary>
        /// Adds the clip from frame <paramref name="position"/> on, resampled to the output rate, into the
        /// interleaved buffer; returns the position to go on from, or -1 once a clip that does not loop has ended.
        /// </summary>
        internal double MixInto(float[] buffer, int outChannels, double position, float volume, bool loop)
        {
            double step = (double)this.frequency / AudioSettings.outputSampleRate;
            for (int frame = 0; frame < buffer.Length / outChannels; frame++, position += step)
            {
                if (position >= this.samples)
                {
                    if (!loop || this.samples == 0)
                    {
                        return -1;
                    }

                    position %= this.samples;
                }

                for (int c = 0; c < outChannels; c++)
                {
                    buffer[frame * outChannels + c] += this.data[(int)position * this.channels + c % this.channels] * volume;
                }
            }

            return position >= this.samples && !loop ? -1 : position;
        }
    }

    public sealed class AudioSource : Behaviour
    {
        private readonly List<(AudioClip clip, float volume, double position)> oneShots = new List<(AudioClip, float, double)>();

        private double position = -1;

        public AudioClip clip { get; set; }

        [field: SerializeField]
        public float volume { get; set; } = 1f;

        [field: SerializeField]
        public bool loop { get; set; }

        public bool isPlaying
        {
            get { return this.position >= 0; }
        }

        public void Play()
        {
            this.position = 0;
        }

        public void Stop()
        {
            this.position = -1;
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            this.oneShots.Add((clip, volumeScale, 0));
        }

        internal void MixInto(float[] buffer, int channels)
        {
            if (this.position >= 0)
            {
                this.position = this.clip == null ? -1 : this.clip.MixInto(buffer, channels, this.position, this.volume, this.loop);
            }

            for (int i = this.oneShots.Count - 1; i >= 0; i--)
            {
                (AudioClip shot, float scale, double at) = this.oneShots[i];
                at = shot.MixInto(buffer, channels, at, this.volume * scale, false);
                if (at < 0)
                {
                    this.oneShots.RemoveAt(i);
                }
                else
                {
                    this.oneShots[i] = (shot, scale, at);
                }
            }
        }
    }

    /// <summary>
    /// The output device: pulled by the frame loop, it mixes the sound of the elapsed time and writes it out.
    /// </summary>
    internal static class AudioOutput
    {
        private const int Channels = 2;

        private static double owedFrames;

        private static string path;

        private static BinaryWriter wav;

        internal static void Pull(float seconds)
        {
            int block = AudioSettings.GetConfiguration().dspBufferSize;
            owedFrames += seconds * AudioSettings.outputSampleRate;
            if (owedFrames < block)
            {
                return;
            }

            List<MonoBehaviour> filters = Object.FindObjectsOfType<MonoBehaviour>().Where(b => b.isActiveAndEnabled && Filter(b) != null).ToList();
            List<AudioSource> sources = Object.FindObjectsOfType<AudioSource>().Where(s => s.isActiveAndEnabled && !filters.Any(b => b.gameObject == s.gameObject)).ToList();
            for (; owedFrames >= block; owedFrames -= block)
            {
                var mix = new float[block * Channels];
                foreach (AudioSource source in sources)
                {
                    source.MixInto(mix, Channels);
                }

                foreach (MonoBehaviour behaviour in filters)
                {
                    var data = new float[mix.Length];
                    AudioSource own = behaviour.GetComponent<AudioSource>();
                    if (own != null && own.isActiveAndEnabled)
                    {
                        own.MixInto(data, Channels);
                    }

                    try
                    {
                        Filter(behaviour).Invoke(behaviour, new object[] { data, Channels });
                    }
                    catch (TargetInvocationException e)
                    {
                        Debug.LogException(e.InnerException ?? e);
                    }

                    for (int i = 0; i < mix.Length; i++)
                    {
                        mix[i] += data[i];
                    }
                }

                Write(mix);
            }
        }

        private static MethodInfo Filter(MonoBehaviour behaviour)
        {
            return Runtime.FindMethod(behaviour.GetType(), "OnAudioFilterRead", 2);
        }

        private static void Write(float[] mix)
        {
            string setting = Environment.GetEnvironmentVariable("UNITY_AUDIO_OUT");
            if (setting != path)
            {
                wav?.Dispose();
                wav = null;
                path = setting;
                if (!string.IsNullOrEmpty(path))
                {
                    wav = new BinaryWriter(new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.Read));
                    int rate = AudioSettings.outputSampleRate;
                    wav.Write(Encoding.ASCII.GetBytes("RIFF"));
                    wav.Write(36);
                    wav.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
                    wav.Write(16);
                    wav.Write((short)1);
                    wav.Write((short)Channels);
                    wav.Write(rate);
                    wav.Write(rate * Channels * 2);
                    wav.Write((short)(Channels * 2));
                    wav.Write((short)16);
                    wav.Write(Encoding.ASCII.GetBytes("data"));
                    wav.Write(0);
                }
            }

            if (wav == null)
            {
                return;
            }

            foreach (float sample in mix)
            {
                wav.Write((short)Math.Round(Mathf.Clamp(sample, -1f, 1f) * short.MaxValue));
            }

            // The sizes in the header follow every block, so the file is a complete WAV whenever it is read.
            long dataBytes = wav.BaseStream.Length - 44;
            wav.Seek(4, SeekOrigin.Begin);
            wav.Write((int)(36 + dataBytes));
            wav.Seek(40, SeekOrigin.Begin);
            wav.Write((int)dataBytes);
            wav.Seek(0, SeekOrigin.End);
            wav.Flush();
        }
    }
}
