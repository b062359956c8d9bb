// Stand-in for Unity's TextAsset: a file asset the start gives, as a project's assets would.
namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] data;

        public TextAsset(byte[] bytes)
        {
            this.data = bytes;
        }

        private TextAsset() : this(new byte[0])
        {
        }

        public byte[] bytes
        {
            get { return this.data; }
        }
    }
}
