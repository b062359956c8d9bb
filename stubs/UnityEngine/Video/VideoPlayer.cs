// Stand-in for Unity's VideoPlayer (UnityEngine.Video): Play fetches the video at its url over HttpClient,
// reads the video's length from the MP4 movie header and plays it for that long on the frame loop. No
// picture is rendered and no sound is decoded.
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Video
{
    public sealed class VideoPlayer : Behaviour
    {
        private static readonly HttpClient client = new HttpClient();

        private Task<byte[]> download;

        private bool isPlaying;

        public delegate void EventHandler(VideoPlayer source);

        public delegate void ErrorEventHandler(VideoPlayer source, string message);

        public event EventHandler loopPointReached;

        public event ErrorEventHandler errorReceived;

        public string url { get; set; }

        /// <summary>
        /// The position in seconds; setting it seeks.
        /// </summary>
        public double time { get; set; }

        /// <summary>
        /// The video's length in seconds, 0 until it has been read.
        /// </summary>
        public double length { get; private set; }

        public void Play()
        {
            this.Stop();
            this.download = client.GetByteArrayAsync(this.url);
        }

        public void Stop()
        {
            this.download = null;
            this.isPlaying = false;
            this.time = this.length = 0;
        }

        /// <summary>
        /// The duration the MP4's movie header (mvhd) gives, in seconds, or -1 when it has none.
        /// </summary>
        private static double Length(byte[] video)
        {
            int at = Encoding.ASCII.GetString(video).IndexOf("mvhd", StringComparison.Ordinal) + 4;
            if (at < 4 || at + 32 > video.Length)
            {
                return -1;
            }

            bool wide = video[at] == 1;
            double scale = Number(video, at + (wide ? 20 : 12), 4);
            return scale > 0 ? Number(video, at + (wide ? 24 : 16), wide ? 8 : 4) / scale : -1;
        }

        private static double Number(byte[] data, int at, int size)
        {
            ulong value = 0;
            for (int i = 0; i < size; i++)
            {
                value = (value << 8) | data[at + i];
            }

            return value;
        }

        private void Update()
        {
            if (this.download != null && this.download.IsCompleted)
            {
                Task<byte[]> done = this.download;
                this.download = null;
                double length = done.IsCompletedSuccessfully ? Length(done.Result) : -1;
                if (length < 0)
                {
                    this.errorReceived?.Invoke(this, done.IsCompletedSuccessfully ? "not an MP4 video: " + this.url : done.Exception.GetBaseException().Message);
                    return;
                }

                this.length = length;
                this.isPlaying = true;
            }
            else if (this.isPlaying)
            {
                this.time = Math.Min(this.time + Time.deltaTime, this.length);
                if (this.time >= this.length)
                {
                    this.isPlaying = false;
                    this.loopPointReached?.Invoke(this);
                }
            }
        }
    }
}
