using System.IO;
using System.IO.Compression;

namespace Component_Zip
{
    /// <summary>
    /// Reads the files of a zip archive held in memory.
    /// </summary>
    public class ZipReader
    {
        private readonly ZipArchive archive;

        /// <param name="data">The bytes of the archive.</param>
        /// <param name="workDir">A folder for unpacked files; the entries are read in memory, so nothing is written there.</param>
        public ZipReader(byte[] data, string workDir)
        {
            this.archive = new ZipArchive(new MemoryStream(data), ZipArchiveMode.Read);
        }

        /// <summary>
        /// Reads a file of the archive.
        /// </summary>
        /// <param name="name">The file's path in the archive.</param>
        /// <returns>Its bytes, or null when the archive holds no such file.</returns>
        public byte[] Read(string name)
        {
            var entry = this.archive.GetEntry(name);
            if (entry == null)
            {
                return null;
            }

            using (var stream = entry.Open())
            using (var bytes = new MemoryStream())
            {
                stream.CopyTo(bytes);
                return bytes.ToArray();
            }
        }
    }
}
