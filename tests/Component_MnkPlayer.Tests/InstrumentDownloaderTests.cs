/*
 * Starts the real server app on a local port, has InstrumentDownloader fetch one instrument the
 * server holds and one it lacks, then checks the saved file, the error list and the progress
 * reports. Each test points UNITY_PERSISTENT_DATA_PATH at its own temporary folder and resets
 * Runtime at both ends, so no files or frame-loop state carry over.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Component_Ongaku;
using UnityEngine;
using Xunit;

namespace Component_MnkPlayer.Tests
{
    public class InstrumentDownloaderTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "mnkplayer-tests-" + Guid.NewGuid().ToString("N"));

        public InstrumentDownloaderTests()
        {
            Runtime.Reset();
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", this.root);
        }

        public void Dispose()
        {
            Runtime.Reset();
            Directory.Delete(this.root, true);
        }

        [Fact]
        public void DownloadsIntoTheInstrumentFolderAndReportsFailures()
        {
            // Port 0 lets the system pick a free port, and the entry URLs are built from
            // server.Urls, which holds the address actually bound.
            var server = Server.ServerApp.Build(new[] { "--urls", "http://127.0.0.1:0" });
            server.StartAsync().GetAwaiter().GetResult();
            try
            {
                var data = new InstrumentDownloadData();
                foreach (var code in new[] { "melodic-0-0", "melodic-9-9" })
                {
                    data.Entries.Add(new InstrumentDownloadData.Entry { fileName = code + ".wav", program = code, url = server.Urls.First() + "/instruments/files/" + code + ".wav" });
                }

                GameObject host = null;
                Runtime.LoadScene(() => host = new GameObject("Host"));
                List<string> errors = null;
                var progress = new List<float>();
                InstrumentDownloader.Download(host.AddComponent<MonoBehaviour>(), "windows", data, e => errors = e, progress.Add);
                // The error callback is also the end signal: frames run until it has been called,
                // and RunUntil gives false if that never happens within its limit of 10.
                Assert.True(Runtime.RunUntil(() => errors != null, 10));

                var folder = Path.Combine(this.root, "Instruments", "windows");
                Assert.Equal(File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "data", "instruments", "melodic-0-0.wav")), File.ReadAllBytes(Path.Combine(folder, "melodic-0-0.wav")));
                Assert.False(File.Exists(Path.Combine(folder, "melodic-9-9.wav")));
                Assert.StartsWith("melodic-9-9: ", Assert.Single(errors));
                // Progress is reported once per entry, whether it failed or not: after 1 of 2
                // entries it is 0.5, and after 2 of 2 it is 1.
                Assert.Equal(new[] { 0.5f, 1f }, progress);
            }
            finally
            {
                server.StopAsync().GetAwaiter().GetResult();
            }
        }
    }
}
