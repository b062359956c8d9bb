using briraTix.Dalnodex.Enum;
using UnityEngine;
using Xunit;

namespace Host.Tests
{
    /// <summary>
    /// Browsing the catalogue: Home's lists and pages, the search and its language filter, the library's tabs,
    /// paging and going back.
    /// </summary>
    [Collection("app")]
    public sealed class BrowseTests : AppTest
    {
        [Fact]
        public void HomeListsOpenTheirPages()
        {
            App.SignUp();
            App.UntilShown("Raga Mornings");
            App.Click("See More Songs", "Most Played Songs");
            App.UntilShown("Most Played Songs\nBack\nCalm Waters\nLata Rao\nCity Lights");
            App.Click("Back");

            App.Click("Classical");
            App.UntilShown("Classical\nBack");
            App.UntilShown("Calm Waters");
            Assert.DoesNotContain("City Lights", App.Shown());
            App.Click("Back");

            App.Click("Raga Mornings Asha Verma");
            App.UntilShown("Raga Mornings\nBack\n2019\nRaga Mornings\nAsha Verma\n1.\nMorning Raga\n2.\nEvening Raga");
        }

        [Fact]
        public void SearchFindsSongsAndAlbumsAndFiltersThemByLanguage()
        {
            App.SignUp();
            App.Click("Search");
            App.Type("Search", "raga");
            App.UntilShown("Song Names\nMorning Raga\nAsha Verma\nEvening Raga\nAsha Verma\nAlbums\nRaga Mornings");

            App.Type("Search", "a");
            App.UntilShown("Albums\nRaga Mornings\nAsha Verma\nCity Lights");
            App.Click("Languages");
            App.Click("English");
            App.Click("OK");
            App.UntilShown("Results for english");
            Assert.DoesNotContain("Song Names", App.Shown());
            Assert.Contains("Albums\nCity Lights\nThe Harbour Band", App.Shown());
            Assert.DoesNotContain("Raga Mornings", App.Shown());
        }

        [Fact]
        public void LibraryTabsListFavouritesAlbumsAndPlayHistory()
        {
            App.LogIn();
            App.Click("Library");
            App.UntilShown("Songs\nAlbums\nRecently Played\nMorning Raga\nAsha Verma\nHome");
            App.Click("Albums");
            App.UntilShown("Recently Played\nCity Lights\nThe Harbour Band\nRaga Mornings\nAsha Verma\nHome");
            App.Click("Recently Played");
            App.UntilShown("Recently Played\nCity Lights\nThe Harbour Band\nMorning Raga\nAsha Verma\nHome");
        }

        [Fact]
        public void LongListShowsMoreOnRequestAndTheBackKeyStepsOutPageByPage()
        {
            App.SignUp();
            App.Click("Search");
            App.Type("Search", "a");
            App.UntilShown("Song Names\nMorning Raga\nAsha Verma\nEvening Raga\nAsha Verma\nMonsoon Dance\nKiran Rao\nShow More\nMovie Names");
            App.Click("Show More");
            App.UntilShown("Monsoon Dance\nKiran Rao\nCalm Waters\nLata Rao\nShow Less\nMovie Names");

            // A genre's page is entered through the genres row, but back leads straight to Home.
            App.Click("Home");
            App.Click("Classical");
            App.UntilShown("Classical\nBack");
            Input.Press(KeyCode.Escape);
            App.UntilShown("Home\nProfile\nMost Played Songs");
            App.Wait(0.8f);
            Input.Press(KeyCode.Escape);
            App.UntilShown("Would you like to exit?");
        }

        [Fact]
        public void ReopenedLanguagesPopupReusesItsPooledButtonsOnce()
        {
            App.SignUp();
            App.Click("Search");
            App.Click("Languages");
            App.UntilShown("OK\nAll\nHindi\nEnglish\nTamil");
            App.Click("OK");
            App.Until(() => !App.Shows(PanelType.Languages), "the popup closed");

            App.Click("Languages");
            App.UntilShown("OK\nAll\nHindi\nEnglish\nTamil");
            Assert.Single(App.Shown().Split('\n'), line => line == "English");
            App.Click("English");
            App.Click("OK");
            App.Until(() => !App.Shows(PanelType.Languages), "the popup closed");
            Assert.Contains("Languages\nEnglish\nHome", App.Shown());
        }
    }
}
