/*
 * Converts the amount of audio rendered into musical ticks. Inserted first in the engine's node
 * list, it adds each buffer's frame count to a running counter and turns tempo, speed factor and
 * ticks per beat into a samples-per-tick length. It then raises Tick once for each whole tick that
 * fits, passing that tick's sample offset inside the buffer. The counter carries the leftover
 * fraction between buffers, so tick spacing does not drift; Reset clears it and IsPaused freezes
 * it.
 */
using Component_SongPlayer;

namespace Component_SongPlayer
{
    public class Clock : AudioNode
    {
        public bool IsPaused;

        private double counter;
        private double samplesPerTick;

        public float Speed = 1.0f;

        public int Tempo = 120;

        public int TicksPerBeat = 2;

        public delegate void TickFunction(int offset);

        public event TickFunction Tick;

        /// <summary>
        /// The value is truncated after scaling: tempo 120 at Speed 1.5 gives 180. Speed 0 gives
        /// tempo 0, which makes seconds per tick infinite, so no tick fires.
        /// </summary>
        private int ModifiedTempo => (int) (this.Tempo * this.Speed);

        public Clock(AudioEngine engine)
        {
            engine.Insert(0, this);
        }

        public override void Process(float[] data, int channels, int sampleRate)
        {
            if (this.IsPaused)
            {
                return;
            }

            // This counts frames, not samples, so 1024 interleaved stereo floats add 512.
            this.counter += data.Length / (double)channels;
            this.samplesPerTick = CalculateSamplesPerTick(sampleRate, this.ModifiedTempo, this.TicksPerBeat);
            var offsetInc = (int)this.samplesPerTick;
            var offset = 0;
            while (this.counter > this.samplesPerTick)
            {
                if (this.Tick != null)
                {
                    this.Tick(offset);
                }
                offset += offsetInc;
                this.counter -= this.samplesPerTick;
            }
        }

        public override void ProcessPcm(short[] data, int dataLength, int dataOffset, int dataCount, int channels, int sampleRate)
        {
            if (this.IsPaused)
            {
                return;
            }

            this.counter += dataCount / (double)channels;
            this.samplesPerTick = CalculateSamplesPerTick(sampleRate, this.ModifiedTempo, this.TicksPerBeat);
            var offsetInc = (int)this.samplesPerTick;
            var offset = 0;
            while (this.counter > this.samplesPerTick)
            {
                if (this.Tick != null)
                {
                    this.Tick(offset);
                }
                offset += offsetInc;
                this.counter -= this.samplesPerTick;
            }

        }

        public void Reset()
        {
            this.counter = 0;
        }

        private static double CalculateSamplesPerTick(int sampleRate, int beatsPerMinute, int ticksPerBeat)
        {
            var secondsPerTick = CalculateSecondsPerTick(beatsPerMinute, ticksPerBeat);
            return sampleRate * secondsPerTick;
        }

        /// <summary>
        /// At 120 BPM with 2 ticks per beat there are 4 ticks per second, so 0.25 s per tick, or
        /// 11025 samples per tick at 44100 Hz.
        /// </summary>
        private static double CalculateSecondsPerTick(int beatsPerMinute, int ticksPerBeat)
        {
            var beatsPerSecond = beatsPerMinute / 60f;
            var ticksPerSecond = ticksPerBeat * beatsPerSecond;
            return 1 / ticksPerSecond;
        }
    }
}
