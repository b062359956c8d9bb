using briraTix.Dalnodex.Enum;
using UnityEngine;
using Xunit;

namespace Host.Tests
{
    /// <summary>
    /// The back key on each screen, and the exit prompts: a dialog closes once its close animation ends.
    /// </summary>
    [Collection("app")]
    public sealed class NavigationTests : AppTest
    {
        /// <summary>
        /// Presses the back key and waits out the cool-down the app keeps between two presses.
        /// </summary>
        private static void Back()
        {
            Input.Press(KeyCode.Escape);
            App.Wait(0.8f);
        }

        [Fact]
        public void BackKeyLeavesEachScreenForItsParentAndTheExitPromptCancelsOrQuits()
        {
            App.Until(() => App.Shows(PanelType.Login), "the login screen");
            Back();
            App.UntilShown("Would you like to exit ");
            App.Click("Cancel");
            App.Until(() => !App.Shows(PanelType.ModalYesNoPanel), "the exit prompt closed");

            App.SignUp();
            App.OpenSong("Morning Raga", "Asha Verma");
            Back();
            App.UntilMainScreen();
            App.Click("Profile");
            App.Click("Change Password");
            Back();
            App.Click("Legal");
            Back();
            Assert.True(App.Shows(PanelType.UserPanel));

            Back();
            Assert.True(App.Shows(PanelType.MainPanel));
            Back();
            App.UntilShown("Would you like to exit?");
            App.Click("Yes");
            App.Until(() => Runtime.QuitRequested, "the app to quit");
        }
    }
}
