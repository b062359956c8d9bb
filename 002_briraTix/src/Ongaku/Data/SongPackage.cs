using Component_Zip;

namespace Ongaku.Data
{
    /// <summary>
    /// A song package (.mnk): a zip archive holding the song as a Standard MIDI File named song.mid.
    /// </summary>
    public class SongPackage
    {
        public const string SongFileName = "song.mid";

        /// <summary>
        /// The bytes of the package's MIDI file.
        /// </summary>
        public readonly byte[] Midi;

        private SongPackage(byte[] midi)
        {
            this.Midi = midi;
        }

        /// <summary>
        /// Opens the package in the archive.
        /// </summary>
        /// <returns>The package, or null when the archive holds no song.mid.</returns>
        public static SongPackage Open(ZipReader zip)
        {
            var midi = zip.Read(SongFileName);
            return midi == null ? null : new SongPackage(midi);
        }
    }
}
