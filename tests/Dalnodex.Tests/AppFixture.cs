using System;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Server;
using UnityEngine;
using Xunit;

namespace Dalnodex.Tests
{
    /// <summary>
    /// The app's singletons (DataManager, ExternalDataManager, DataTransferURL) read their settings once, so
    /// the tests that use them share one set of temporary folders and one server stand-in on this machine.
    /// </summary>
    public sealed class AppFixture : IDisposable
    {
        private readonly WebApplication server;

        public AppFixture()
        {
            string root = Path.Combine(Path.GetTempPath(), "briraTix-tests-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(root, "persistent"));
            Environment.SetEnvironmentVariable("UNITY_DATA_PATH", Path.Combine(root, "data"));
            Environment.SetEnvironmentVariable("UNITY_TEMPORARY_CACHE_PATH", Path.Combine(root, "cache"));
            Environment.SetEnvironmentVariable("BRIRATIX_API_KEY", "k3y-of-16-chars!");
            this.server = Server.ServerApp.Build(new[] { "--urls", "http://127.0.0.1:0" });
            this.server.StartAsync().GetAwaiter().GetResult();
            Store = this.server.Services.GetRequiredService<Store>();
            Environment.SetEnvironmentVariable("BRIRATIX_SERVER", this.server.Urls.First());
        }

        /// <summary>
        /// What the server stand-in holds, to read what the app sent it.
        /// </summary>
        public static Store Store { get; private set; }

        /// <summary>
        /// A name no other test uses, so each test keeps to its own rows of the shared database.
        /// </summary>
        public static string Unique(string prefix)
        {
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 12);
        }

        /// <summary>
        /// Starts a call and runs frames until its callback came, as the app's loop would.
        /// </summary>
        public static T Await<T>(Action<Action<T>> call)
        {
            T result = default(T);
            bool done = false;
            call(value =>
            {
                result = value;
                done = true;
            });
            Assert.True(Runtime.RunUntil(() => done, 20), "no answer from the server");
            return result;
        }

        public void Dispose()
        {
            this.server.StopAsync().GetAwaiter().GetResult();
        }
    }

    [CollectionDefinition("app")]
    public class AppCollection : ICollectionFixture<AppFixture>
    {
    }
}
