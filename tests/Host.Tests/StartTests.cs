using System;
using System.IO;
using briraTix.Dalnodex.Enum;
using briraTix.Dalnodex.Ui;
using briraTix.Host;
using Dalnodex.Tests;
using UnityEngine;
using Xunit;

namespace Host.Tests
{
    /// <summary>
    /// The app as the host starts it, against the server stand-in, from a fresh install each time.
    /// </summary>
    [Collection("app")]
    public sealed class StartTests : IDisposable
    {
        public StartTests()
        {
            Runtime.Reset();
            PlayerPrefs.DeleteAll();
            Runtime.LoadScene(DalnodexScene.Build);
        }

        public void Dispose()
        {
            Runtime.Reset();
        }

        [Fact]
        public void StartUpChecksLeadToTheLoginScreen()
        {
            Assert.True(Runtime.RunUntil(() => GuiManager.Instance.IsPanelActive(PanelType.Login), 10));
            Assert.False(GuiManager.Instance.IsPanelActive(PanelType.AutoLogin));
        }

        [Fact]
        public void UserLogsInThroughTheLoginPageToTheHomeLists()
        {
            var screen = new StringWriter();
            PlayerConsole.Run(new StringReader(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "login.txt"))), screen);

            Assert.True(GuiManager.Instance.IsPanelActive(PanelType.MainPanel));
            Assert.Contains("Most Played Songs", screen.ToString().Substring(screen.ToString().LastIndexOf("> click Home")));
        }
    }
}
