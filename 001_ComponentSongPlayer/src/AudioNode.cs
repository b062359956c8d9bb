namespace Component_SongPlayer
{
    /// <summary>
    /// A step of the audio engine's chain: reads or writes each interleaved buffer the engine runs.
    /// </summary>
    public abstract class AudioNode
    {
        /// <summary>
        /// Runs over a buffer of interleaved float samples.
        /// </summary>
        /// <param name="data">The buffer, <paramref name="channels"/> values per frame.</param>
        /// <param name="channels">The number of channels.</param>
        /// <param name="sampleRate">The sample rate.</param>
        public abstract void Process(float[] data, int channels, int sampleRate);

        /// <summary>
        /// Runs over <paramref name="dataCount"/> interleaved 16-bit samples from <paramref name="dataOffset"/> of a
        /// buffer whose first <paramref name="dataLength"/> values are used as a ring.
        /// </summary>
        public abstract void ProcessPcm(short[] data, int dataLength, int dataOffset, int dataCount, int channels, int sampleRate);
    }
}
