using System;
using System.IO;
using Xunit;

namespace Dalnodex.Tests
{
    /// <summary>
    /// The app's singletons (DataManager, ExternalDataManager, DataTransferURL) read their settings once, so
    /// the tests that use them share one set of temporary folders.
    /// </summary>
    public sealed class AppFixture
    {
        public AppFixture()
        {
            string root = Path.Combine(Path.GetTempPath(), "briraTix-tests-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(root, "persistent"));
            Environment.SetEnvironmentVariable("UNITY_DATA_PATH", Path.Combine(root, "data"));
            Environment.SetEnvironmentVariable("UNITY_TEMPORARY_CACHE_PATH", Path.Combine(root, "cache"));
        }

        /// <summary>
        /// A name no other test uses, so each test keeps to its own rows of the shared database.
        /// </summary>
        public static string Unique(string prefix)
        {
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 12);
        }
    }

    [CollectionDefinition("app")]
    public class AppCollection : ICollectionFixture<AppFixture>
    {
    }
}
