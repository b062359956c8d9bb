// Stand-in for Unity's TextAsset (a file asset the start gives, as a project's assets would) and
// ImageConversion. An image is not decoded: the texture is a blank placeholder that takes the image's size.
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

    public static class ImageConversion
    {
        /// <summary>
        /// Takes the width and height from a PNG or JPEG header; false for other data, as Unity.
        /// </summary>
        public static bool LoadImage(this Texture2D tex, byte[] data, bool markNonReadable)
        {
            if (data.Length > 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                tex.width = BigEndian(data, 16, 4);
                tex.height = BigEndian(data, 20, 4);
                return true;
            }

            for (int i = 2; data.Length > 1 && data[0] == 0xFF && data[1] == 0xD8 && i + 9 < data.Length; i += 2 + BigEndian(data, i + 2, 2))
            {
                if (data[i] == 0xFF && data[i + 1] >= 0xC0 && data[i + 1] <= 0xC2)
                {
                    tex.height = BigEndian(data, i + 5, 2);
                    tex.width = BigEndian(data, i + 7, 2);
                    return true;
                }
            }

            return false;
        }

        private static int BigEndian(byte[] data, int offset, int count)
        {
            int value = 0;
            for (int i = 0; i < count; i++)
            {
                value = (value << 8) | data[offset + i];
            }

            return value;
        }
    }
}
