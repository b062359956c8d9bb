using System.Collections.Generic;

namespace Component_SongPlayer
{
    /// <summary>
    /// Runs an ordered chain of audio nodes over each buffer of the output stream.
    /// </summary>
    public class AudioEngine
    {
        private readonly int channels;
        private readonly List<AudioNode> nodes = new List<AudioNode>();
        private readonly int sampleRate;

        /// <summary>
        /// Initializes a new instance of the <see cref="AudioEngine"/> class.
        /// </summary>
        /// <param name="sampleRate">The sample rate of the output stream.</param>
        /// <param name="channels">The number of interleaved channels of the output stream.</param>
        public AudioEngine(int sampleRate, int channels)
        {
            this.sampleRate = sampleRate;
            this.channels = channels;
        }

        /// <summary>
        /// Puts a node into the chain at the given position.
        /// </summary>
        public void Insert(int index, AudioNode node)
        {
            this.nodes.Insert(index, node);
        }

        /// <summary>
        /// Runs every node in order over an interleaved float buffer.
        /// </summary>
        public void Process(float[] data)
        {
            foreach (var node in this.nodes)
            {
                node.Process(data, this.channels, this.sampleRate);
            }
        }

        /// <summary>
        /// Runs every node in order over <paramref name="count"/> interleaved 16-bit samples from
        /// <paramref name="offset"/>.
        /// </summary>
        public void ProcessPcm(short[] data, int dataLength, int offset, int count)
        {
            foreach (var node in this.nodes)
            {
                node.ProcessPcm(data, dataLength, offset, count, this.channels, this.sampleRate);
            }
        }
    }
}
