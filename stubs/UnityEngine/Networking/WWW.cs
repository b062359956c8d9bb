// Stand-in for Unity's WWW: loads a URL on a worker thread, a file: URL from the disk and any other through
// HttpClient; bytes is empty when the load failed.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW
    {
        private static readonly HttpClient client = new HttpClient();

        private readonly Task<byte[]> loading;

        public WWW(string url)
        {
            var uri = new Uri(url);
            this.loading = uri.IsFile ? Task.Run(() => File.ReadAllBytes(uri.LocalPath)) : client.GetByteArrayAsync(uri);
        }

        public bool isDone
        {
            get { return this.loading.IsCompleted; }
        }

        public byte[] bytes
        {
            get { return this.loading.IsCompletedSuccessfully ? this.loading.Result : new byte[0]; }
        }
    }
}
