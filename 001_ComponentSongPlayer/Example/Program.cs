using System;
using NAudio.Wave;

namespace Component_SongPlayer.Example
{
    /// <summary>
    /// Renders a MIDI file to a 16-bit stereo WAV file through the song player, with the instruments of a folder.
    /// </summary>
    public static class Program
    {
        private const int SampleRate = 44100;

        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: Example <song.mid> <out.wav> [folder of <Code>.wav instruments]");
                return 1;
            }

            var player = new SongPlayer(SampleRate, 2, 32, new InstrumentLoader[] { new FolderLoader(args.Length > 2 ? args[2] : null) });
            var ended = false;
            player.PlaybackEnded += () => ended = true;
            player.LoadSong(Song.FromFile(args[0]), loaded => player.Play());
            using (var writer = new WaveFileWriter(args[1], new WaveFormat(SampleRate, 16, 2)))
            {
                // Half a second more after the end lets the last notes fade out.
                for (var tail = SampleRate / 2048; tail > 0; tail -= ended ? 1 : 0)
                {
                    var buffer = new float[2048];
                    player.Process(buffer);
                    writer.WriteSamples(buffer, 0, buffer.Length);
                }
            }

            Console.WriteLine("wrote " + args[1]);
            return 0;
        }
    }
}
