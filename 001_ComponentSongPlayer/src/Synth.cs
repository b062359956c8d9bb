using System;
using System.Collections.Generic;

namespace Component_SongPlayer
{
    /// <summary>
    /// A sample-playback synthesizer. It keeps the MIDI state of each channel and mixes up to a set number of
    /// voices, each an instrument's sample played at its note's pitch, into every buffer the audio engine runs.
    /// </summary>
    public class Synth : AudioNode
    {
        /// <summary>
        /// MIDI channels 1 to 16 and the metronome channel 17; index 0 is unused.
        /// </summary>
        private const int ChannelCount = 18;

        private const double AttackSeconds = 0.005;

        private const double ReleaseSeconds = 0.1;

        /// <summary>
        /// Semitones either way at full pitch bend.
        /// </summary>
        private const float BendRange = 2f;

        /// <summary>
        /// Semitones either way of the vibrato at full modulation.
        /// </summary>
        private const float VibratoDepth = 0.5f;

        private const double VibratoRate = 5.5;

        /// <summary>
        /// The loudest sample each channel has mixed since the last <see cref="ClearPeaks"/>, by channel number.
        /// </summary>
        public readonly float[] Peaks = new float[ChannelCount];

        private readonly Channel[] channels = new Channel[ChannelCount];
        private readonly int polyphony;
        private readonly List<Voice> voices = new List<Voice>();

        /// <summary>
        /// The stereo mix of the current buffer, left and right per frame.
        /// </summary>
        private float[] mix = new float[0];

        /// <summary>
        /// Frames rendered so far; voices start and release at these frame times.
        /// </summary>
        private long time;

        /// <summary>
        /// Initializes a new instance of the <see cref="Synth"/> class.
        /// </summary>
        /// <param name="engine">The audio engine to render into.</param>
        /// <param name="polyphony">The maximum number of voices to additively combine.</param>
        /// <param name="loaders">The instrument loaders.</param>
        public Synth(AudioEngine engine, int polyphony, InstrumentLoader[] loaders)
        {
            this.polyphony = polyphony;
            this.InstrumentBank = new InstrumentBank(loaders);
            // The song player's clock inserts itself in front of the synth afterwards.
            engine.Insert(0, this);
            this.Reset();
        }

        /// <summary>
        /// Gets the instrument bank the voices' instruments come from.
        /// </summary>
        public InstrumentBank InstrumentBank { get; }

        /// <summary>
        /// Ends every sounding note.
        /// </summary>
        /// <param name="immediately">True to silence the voices at once, false to let them fade out.</param>
        public void AllNotesOff(bool immediately)
        {
            if (immediately)
            {
                this.voices.Clear();
                return;
            }

            foreach (var voice in this.voices)
            {
                voice.ReleaseAt = Math.Min(voice.ReleaseAt, this.time);
            }
        }

        /// <summary>
        /// Starts the peak measurement of the next buffer.
        /// </summary>
        public void ClearPeaks()
        {
            Array.Clear(this.Peaks, 0, this.Peaks.Length);
        }

        /// <summary>
        /// Starts a note with the channel's instrument; past the polyphony the oldest voice makes room.
        /// </summary>
        /// <param name="sampleOffset">The frame in the current buffer where the note starts.</param>
        public void NoteOn(int channel, int note, int velocity, int sampleOffset)
        {
            var state = this.channels[channel];
            var instrument = this.InstrumentBank.GetInstrument(IsDrum(channel), state.Bank, state.Program);
            if (instrument == null)
            {
                return;
            }

            if (this.voices.Count >= this.polyphony)
            {
                this.voices.RemoveAt(0);
            }

            this.voices.Add(new Voice { Channel = channel, Note = note, Velocity = velocity, Instrument = instrument, Start = this.time + sampleOffset });
        }

        /// <summary>
        /// Lets a note fade out, or holds it while the channel's sustain pedal is down. Drum hits play to their end.
        /// </summary>
        /// <param name="sampleOffset">The frame in the current buffer where the note ends.</param>
        public void NoteOff(int channel, int note, int sampleOffset)
        {
            if (IsDrum(channel))
            {
                return;
            }

            foreach (var voice in this.voices)
            {
                if (voice.Channel == channel && voice.Note == note && voice.ReleaseAt == long.MaxValue)
                {
                    voice.Held = this.channels[channel].Sustain;
                    voice.ReleaseAt = voice.Held ? long.MaxValue : this.time + sampleOffset;
                }
            }
        }

        public override void Process(float[] data, int channels, int sampleRate)
        {
            var frames = data.Length / channels;
            this.Mix(frames, sampleRate);
            for (var i = 0; i < frames * channels; i++)
            {
                data[i] += this.Output(i / channels, i % channels, channels);
            }
        }

        public override void ProcessPcm(short[] data, int dataLength, int dataOffset, int dataCount, int channels, int sampleRate)
        {
            var frames = dataCount / channels;
            this.Mix(frames, sampleRate);
            for (var i = 0; i < frames * channels; i++)
            {
                var index = (dataOffset + i) % dataLength;
                data[index] = (short)Math.Clamp(data[index] + this.Output(i / channels, i % channels, channels) * 32767f, short.MinValue, short.MaxValue);
            }
        }

        /// <summary>
        /// Silences every voice and sets every channel back to bank 0, program 0, full volume, centre pan, no
        /// pitch bend, modulation or sustain.
        /// </summary>
        public void Reset()
        {
            this.voices.Clear();
            for (var c = 0; c < ChannelCount; c++)
            {
                this.channels[c] = new Channel();
            }
        }

        public void SetChannelBank(int channel, int bank)
        {
            this.channels[channel].Bank = bank;
        }

        /// <param name="amount">0 for none to 1 for the full vibrato.</param>
        public void SetChannelModulation(int channel, float amount)
        {
            this.channels[channel].Modulation = amount;
        }

        public void SetChannelPan(int channel, Pan pan)
        {
            this.channels[channel].Pan = pan;
        }

        /// <param name="bend">-1 to 1, the full bend down or up.</param>
        public void SetChannelPitchBend(int channel, float bend)
        {
            this.channels[channel].PitchBend = bend;
        }

        public void SetChannelProgram(int channel, int program)
        {
            this.channels[channel].Program = program;
        }

        /// <summary>
        /// Presses or lifts the channel's sustain pedal; lifting it lets the notes it held fade out.
        /// </summary>
        public void SetChannelSustain(int channel, bool down)
        {
            this.channels[channel].Sustain = down;
            foreach (var voice in this.voices)
            {
                if (!down && voice.Channel == channel && voice.Held)
                {
                    voice.Held = false;
                    voice.ReleaseAt = this.time;
                }
            }
        }

        /// <param name="gain">The channel's gain, 1 for unity.</param>
        public void SetChannelVolume(int channel, float gain)
        {
            this.channels[channel].Volume = gain;
        }

        /// <summary>
        /// Channels 10 and 17 play drum kits, as the song decides when it lists its instruments.
        /// </summary>
        private static bool IsDrum(int channel)
        {
            return channel == 10 || channel == 17;
        }

        /// <summary>
        /// Renders every voice into the stereo mix of the next buffer and drops the voices that have ended.
        /// </summary>
        private void Mix(int frames, int sampleRate)
        {
            if (this.mix.Length < frames * 2)
            {
                this.mix = new float[frames * 2];
            }

            Array.Clear(this.mix, 0, frames * 2);
            for (var v = this.voices.Count - 1; v >= 0; v--)
            {
                if (!this.Render(this.voices[v], frames, sampleRate))
                {
                    this.voices.RemoveAt(v);
                }
            }

            this.time += frames;
        }

        /// <summary>
        /// The mix for one output channel: left and right, their average for mono output, silence past two.
        /// </summary>
        private float Output(int frame, int channel, int channels)
        {
            if (channels == 1)
            {
                return (this.mix[2 * frame] + this.mix[2 * frame + 1]) / 2;
            }

            return channel < 2 ? this.mix[2 * frame + channel] : 0f;
        }

        /// <summary>
        /// Adds one voice to the mix with linear interpolation between samples.
        /// </summary>
        /// <returns>False once the voice has faded out or reached the end of its sample.</returns>
        private bool Render(Voice voice, int frames, int sampleRate)
        {
            var channel = this.channels[voice.Channel];
            var samples = voice.Instrument.Samples;
            var age = (this.time - voice.Start) / (double)sampleRate;
            var semitones = voice.Note - Instrument.RootNote + channel.PitchBend * BendRange
                + channel.Modulation * VibratoDepth * Math.Sin(2 * Math.PI * VibratoRate * age);
            var step = Math.Pow(2, semitones / 12) * voice.Instrument.SampleRate / sampleRate;
            var gain = voice.Velocity / 127f * channel.Volume;
            var attack = 1 / (AttackSeconds * sampleRate);
            var release = 1 / (ReleaseSeconds * sampleRate);
            for (var f = (int)Math.Max(0, voice.Start - this.time); f < frames; f++)
            {
                voice.Level = this.time + f >= voice.ReleaseAt ? voice.Level - release : Math.Min(1, voice.Level + attack);
                var i = (int)voice.Position;
                if (voice.Level <= 0 || i + 1 >= samples.Length)
                {
                    return false;
                }

                var sample = gain * (float)voice.Level * (samples[i] + (samples[i + 1] - samples[i]) * (float)(voice.Position - i));
                this.mix[2 * f] += sample * channel.Pan.Left;
                this.mix[2 * f + 1] += sample * channel.Pan.Right;
                this.Peaks[voice.Channel] = Math.Max(this.Peaks[voice.Channel], Math.Abs(sample));
                voice.Position += step;
            }

            return true;
        }

        private class Channel
        {
            public int Bank;
            public float Modulation;
            public Pan Pan = Pan.FromMidi(64);
            public float PitchBend;
            public int Program;
            public bool Sustain;
            public float Volume = 1f;
        }

        private class Voice
        {
            public int Channel;

            /// <summary>
            /// Whether the note was let go while the sustain pedal was down.
            /// </summary>
            public bool Held;

            public Instrument Instrument;
            public double Level;
            public int Note;
            public double Position;
            public long ReleaseAt = long.MaxValue;
            public long Start;
            public int Velocity;
        }
    }
}
