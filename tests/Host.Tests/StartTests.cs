/*
 * Starts the app and checks which screens it reaches. The first two tests use the app the
 * collection already runs, one by polling GuiManager and one by feeding a command script to
 * PlayerConsole; the version test starts its own server and its own Host process. That process
 * reads commands from standard input and prints each screen, so closing input after one wait
 * command ends the run, and only the text printed after that command is searched.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using briraTix.Dalnodex.Enum;
using briraTix.Dalnodex.Ui;
using Dalnodex.Tests;
using UnityEngine;
using Xunit;

namespace Host.Tests
{
    /// <summary>
    /// The app as the host starts it, against the server stand-in, from a fresh install each time.
    /// </summary>
    [Collection("app")]
    public sealed class StartTests : AppTest
    {
        [Fact]
        public void StartUpChecksLeadToTheLoginScreen()
        {
            // RunUntil advances the app until the login panel is active or its limit of 10 is
            // reached; a fresh install must not show the auto-login panel.
            Assert.True(Runtime.RunUntil(() => GuiManager.Instance.IsPanelActive(PanelType.Login), 10));
            Assert.False(GuiManager.Instance.IsPanelActive(PanelType.AutoLogin));
        }

        [Fact]
        public void UserLogsInThroughTheLoginPageToTheHomeLists()
        {
            var screen = new StringWriter();
            // login.txt holds the console commands, and the writer collects everything the console
            // prints.
            PlayerConsole.Run(new StringReader(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "login.txt"))), screen);

            Assert.True(GuiManager.Instance.IsPanelActive(PanelType.MainPanel));
            // Only text printed after the last click on Home is searched, so an earlier screen
            // cannot satisfy the check.
            Assert.Contains("Most Played Songs", screen.ToString().Substring(screen.ToString().LastIndexOf("> click Home")));
        }

        [Fact]
        public async Task AppBelowTheMinimumRunningVersionIsToldToUpdate()
        {
            // A server asking for 3.10.0, which is above the app's 3.4.0 as a version though not as text.
            string data = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), AppFixture.Unique("data"))).FullName;
            foreach (string file in new[] { "catalog.json", "users.json", "requests.json" })
            {
                string seed = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data", file));
                // The replacement must match the seed text exactly, spaces included, or the server
                // keeps 3.0.0.
                File.WriteAllText(Path.Combine(data, file), seed.Replace("\"MinimumRunningVersion_windows\": \"3.0.0\"", "\"MinimumRunningVersion_windows\": \"3.10.0\""));
            }

            // Port 0 lets the system pick a free port; Urls then gives the address actually bound.
            var server = Server.ServerApp.Build(new[] { "--urls", "http://127.0.0.1:0", "--data", data });
            await server.StartAsync();
            var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Host.dll")) { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
            start.Environment["BRIRATIX_SERVER"] = server.Urls.First();
            start.Environment["UNITY_PERSISTENT_DATA_PATH"] = Path.Combine(data, "persistent");
            using (Process app = Process.Start(start))
            {
                app.StandardInput.WriteLine("wait 1");
                // Closing input after wait 1 ends the command script so the process exits.
                app.StandardInput.Close();
                // Standard error is drained without being awaited so that a full error pipe cannot
                // stall the process.
                _ = app.StandardError.ReadToEndAsync();
                string screens = await app.StandardOutput.ReadToEndAsync();
                await app.WaitForExitAsync();
                await server.StopAsync();

                // The ordinal search finds the last echo of the wait command, and the screens
                // printed after it must include both the login and the force update screen.
                string last = screens.Substring(screens.LastIndexOf("> wait 1", StringComparison.Ordinal));
                Assert.Contains("== Login ==", last);
                Assert.Contains("== ForceUpdate ==", last);
            }
        }
    }
}
