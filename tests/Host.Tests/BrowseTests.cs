/*
 * Checks the catalogue screens by signing up or logging in and comparing App.Shown(), the active
 * texts joined by newlines, with expected runs of headings, titles and artists, so the order on
 * screen is part of each assertion. Some tests add to AppFixture.Store's shared lists and undo the
 * change in finally, since later tests read the same store. Language syncs are noticed through a
 * LanguagesSynced listener subscribed on EventBus, and searches are confirmed through the events
 * recorded in Analytics.Events. Offline steps run inside App.Offline.
 */
using System.Linq;
using System.Text.Json.Nodes;
using briraTix.Dalnodex.Enum;
using briraTix.Dalnodex.Events;
using briraTix.Dalnodex.Events.Models;
using Dalnodex.Tests;
using UnityEngine;
using UnityEngine.Analytics;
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
            // Given a heading, Click considers only buttons whose parent holds a text equal to
            // that heading, so this picks the See More Songs beside Most Played Songs rather than
            // the one beside Recently Added Songs.
            App.Click("See More Songs", "Most Played Songs");
            // The expected text runs from the page title through its Back button to the first
            // entries, so a wrong order fails as well as a missing entry.
            App.UntilShown("Most Played Songs\nBack\nCalm Waters\nLata Rao\nCity Lights");
            App.Click("Back");

            App.Click("Classical");
            App.UntilShown("Classical\nBack");
            App.UntilShown("Calm Waters");
            // The genre page must filter: a song listed on the other pages is absent here.
            Assert.DoesNotContain("City Lights", App.Shown());
            App.Click("Back");

            // Click compares a button's label, its enabled texts joined by spaces, so an album
            // tile is named by title and artist together.
            App.Click("Raga Mornings Asha Verma");
            App.UntilShown("Raga Mornings\nBack\n2019\nRaga Mornings\nAsha Verma\n1.\nMorning Raga\n2.\nEvening Raga");
            App.Click("Back");

            // Each tuple gives the button, the heading that picks the right one (or null), and the
            // texts that must appear on the page it opens.
            foreach (var (button, row, page) in new[]
            {
                ("See More Songs", "Recently Added Songs", "Recently Added Songs\nBack\nCalm Waters\nLata Rao\nCity Lights"), ("See All Albums", null, "Albums\nBack\nCity Lights\nThe Harbour Band\nRaga Mornings"),
                ("Jingles", null, "Jingles\nBack\nShop Jingle\nStudio Choir\n*Home*"), ("BGM Scores", null, "BGM Scores\nBack\nCalm Waters\nLata Rao\n*Home*"),
                ("Easy Playing", null, "Easy Playing\nBack\nEvening Raga\nAsha Verma\nMorning Raga\nAsha Verma\n*Home*")
            })
            {
                App.Click(button, row);
                App.UntilShown(page);
                // Back returns to Home first, because Click finds only buttons that are shown at
                // that moment.
                App.Click("Back");
            }
        }

        [Fact]
        public void AlbumWithNoTracksYetOpensWithItsDetails()
        {
            JsonArray albums = AppFixture.Store.List("albums");
            // The album is added with no songs, so its page has to open from the album's own
            // details alone.
            JsonNode album = JsonNode.Parse("{\"id\": 9, \"artist\": \"Nila Das\", \"albumName\": \"Quiet Hours\", \"year\": \"2026\", \"datAdded\": \"2026-12-01 10:00:00\", \"language\": \"English\"}");
            albums.Add(album);
            try
            {
                App.SignUp();
                App.UntilShown("Quiet Hours");
                App.Click("Quiet Hours Nila Das");
                App.UntilShown("Quiet Hours\nBack\n2026\nQuiet Hours\nNila Das");
            }
            finally
            {
                // Removed even when the test fails, since the store's album list is shared by the
                // tests that follow.
                albums.Remove(album);
            }
        }

        [Fact]
        public void SearchFindsSongsAndAlbumsAndFiltersThemByLanguage()
        {
            App.SignUp();
            App.Click("Search");
            App.Type("Search", "raga");
            // Matches are grouped under headings, songs before albums.
            App.UntilShown("Song Names\nMorning Raga\nAsha Verma\nEvening Raga\nAsha Verma\nAlbums\nRaga Mornings");

            // Typing replaces the query. A single letter matches albums in more than one language,
            // so the filter below has something to remove.
            App.Type("Search", "a");
            App.UntilShown("Albums\nRaga Mornings\nAsha Verma\nCity Lights");
            App.Click("Languages");
            App.Click("English");
            App.Click("OK");
            // With English chosen, no song group is left and only the album in that language is
            // listed.
            App.UntilShown("Results for english");
            Assert.DoesNotContain("Song Names", App.Shown());
            Assert.Contains("Albums\nCity Lights\nThe Harbour Band", App.Shown());
            Assert.DoesNotContain("Raga Mornings", App.Shown());

            // A sync brings the languages back with All selected while the search is hidden; the results follow.
            var languages = new LanguagesSynced();
            // Subscribed before Sync is tapped, so the finished event cannot be missed.
            EventBus.Instance.Subscribe(languages);
            App.Click("Home");
            App.Click("Profile");
            App.Click("Sync");
            App.Until(() => languages.Came, "the languages");
            App.Click("Back");
            App.Click("Search");
            // Search is reopened only after the sync, so it must show the All selection the sync
            // restored, not the English filter chosen earlier.
            App.UntilShown("Results for All languages");
            Assert.Contains("Albums\nRaga Mornings\nAsha Verma\nCity Lights", App.Shown());
        }

        [Fact]
        public void SearchGroupsSongsByTheFieldThatMatched()
        {
            App.SignUp();
            App.Click("Search");
            // Each query matches a different field of the songs, and the group heading must name
            // that field.
            foreach (var (text, group) in new[] { ("rain", "Movie Names\nMonsoon Dance"), ("silva", "Music Directors\nCity Lights\nThe Harbour Band\nShop Jingle"), ("rao", "Artists\nMonsoon Dance\nKiran Rao\nCalm Waters") })
            {
                App.Type("Search", text);
                App.UntilShown("Results for All languages\n" + group);
            }
        }

        /// <summary>
        /// Whether the analytics got the search's result, found or not.
        /// </summary>
        private static bool Searched(string text, bool found)
        {
            // Each event in Analytics.Events is a key with a parameter dictionary, and both the
            // query and the success flag must match.
            return Analytics.Events.Any(e => e.Key == "search_result" && e.Value["search_string"].Equals(text) && e.Value["search_success"].Equals(found));
        }

        [Fact]
        public void SearchThatFindsNothingOrFailsShowsNoResults()
        {
            App.SignUp();
            App.Click("Search");
            App.Type("Search", "zzzz");
            // Waiting for the analytics event means the search has finished before the empty
            // results are checked.
            App.Until(() => Searched("zzzz", true), "the empty search");
            Assert.Contains("Results for All languages\nHome", App.Shown());

            // A slash is not escaped in the search's address, so the server cannot answer it.
            App.Type("Search", "a/b");
            App.Until(() => Searched("a/b", false), "the failed search reported");
            Assert.Contains("Results for All languages\nHome", App.Shown());
        }

        [Fact]
        public void SongFavouritedInAListIsOnInThePlayerAndUnfavouritedThereLeavesTheLibrary()
        {
            App.SignUp();
            App.Click("Search");
            App.Type("Search", "jingle");
            App.UntilShown("Shop Jingle");
            // The heading limits the tap to the Favorite button in the Shop Jingle row.
            App.Click("Favorite", "Shop Jingle");
            App.Click("Library");
            App.UntilShown("Recently Played\nShop Jingle");

            App.OpenSong("Shop Jingle", "Studio Choir");
            // In the player the Favorite button carries a second text, "on", so its whole label is
            // "Favorite on", and that label is what the next Click is given.
            Assert.Contains("Favorite\non", App.Shown());
            App.Click("Favorite on");
            App.Click("Menu");
            App.UntilMainScreen();
            App.Click("Search");
            App.Click("Library");
            // After unfavouriting in the player the list is empty, so "Home" from the bottom bar
            // follows the heading directly.
            App.UntilShown("Recently Played\nHome");

            // The search's row shows the song unfavourited too: a tap favourites it again.
            App.Click("Search");
            // The search row must reflect the change made in the player, so this tap favourites
            // the song again instead of unfavouriting it.
            App.Click("Favorite", "Shop Jingle");
            App.Click("Library");
            App.UntilShown("Recently Played\nShop Jingle");
        }

        [Fact]
        public void OfflineLibraryKeepsTheFavouritesAndFillsUpToTheMaxStoredSongs()
        {
            App.SignUp();
            App.Click("Search");
            App.Type("Search", "rao");
            App.UntilShown("Calm Waters");
            App.Click("Favorite", "Monsoon Dance");
            // A second tap on the same row undoes the favourite, so Monsoon Dance is the only
            // favourite left once the taps below are done.
            App.Click("Favorite", "Calm Waters");
            App.Click("Favorite", "Calm Waters");
            App.Type("Search", "jingle");
            App.UntilShown("Shop Jingle");
            App.Click("Favorite", "Shop Jingle");
            App.Click("Favorite", "Shop Jingle");

            // The next start's sync stores the library's songs on the device.
            App.Start(freshInstall: false);
            // The non-fresh restart keeps the same user, and its sync is what stores the library's
            // songs on the device.
            App.UntilMainScreen();
            // With at most two stored songs, the favourite takes one place, and the assertion
            // below requires that exactly one of the other two fills the second.
            PlayerPreferencesManager.SaveMaxStoredSongs(2);

            App.Offline(() =>
            {
                App.Click("Library");
                App.UntilShown("Your internet connection is down.");
                App.Click("OK");
                App.UntilShown("Stored Songs");
                App.UntilShown("Monsoon Dance");
                // Assert.Single requires exactly one of the two songs to be shown, whichever it
                // is.
                Assert.Single(new[] { "Calm Waters", "Shop Jingle" }, song => App.Shown().Contains(song));
            });
        }

        [Fact]
        public void LibraryTabsListFavouritesAlbumsAndPlayHistory()
        {
            App.LogIn();
            App.Click("Library");
            // The demo account already has library contents in the store, so the tabs are checked
            // without any setup.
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
            // A group first shows three songs followed by Show More. The fourth match appears only
            // after the tap, which then offers Show Less.
            App.UntilShown("Song Names\nMorning Raga\nAsha Verma\nEvening Raga\nAsha Verma\nMonsoon Dance\nKiran Rao\nShow More\nMovie Names");
            App.Click("Show More");
            App.UntilShown("Monsoon Dance\nKiran Rao\nCalm Waters\nLata Rao\nShow Less\nMovie Names");

            // A genre's page is entered through the genres row, but back leads straight to Home.
            App.Click("Home");
            App.Click("Classical");
            App.UntilShown("Classical\nBack");
            // Escape acts as back. From the genre page it lands on Home, not on the genres row the
            // page was opened from.
            Input.Press(KeyCode.Escape);
            App.UntilShown("Home\nProfile\nMost Played Songs");
            App.Wait(0.8f);
            // After the short wait, a second Escape on Home asks whether to exit.
            Input.Press(KeyCode.Escape);
            App.UntilShown("Would you like to exit?");
        }

        [Fact]
        public void ReopenedLanguagesPopupReusesItsPooledButtonsOnce()
        {
            var languages = new LanguagesSynced();
            EventBus.Instance.Subscribe(languages);
            App.SignUp();
            // The popup's buttons are built from the synced languages, so it is opened only after
            // the sync event has come.
            App.Until(() => languages.Came, "the languages");
            App.Click("Search");
            App.Click("Languages");
            App.UntilShown("OK\nAll\nHindi\nEnglish\nTamil");
            App.Click("OK");
            App.Until(() => !App.Shows(PanelType.Languages), "the popup closed");

            App.Click("Languages");
            App.UntilShown("OK\nAll\nHindi\nEnglish\nTamil");
            // Reopening must reuse the pooled buttons instead of adding a second set, so English
            // appears exactly once.
            Assert.Single(App.Shown().Split('\n'), line => line == "English");
            App.Click("English");
            App.Click("OK");
            App.Until(() => !App.Shows(PanelType.Languages), "the popup closed");
            // The chosen language becomes the text shown under the Languages button.
            Assert.Contains("Languages\nEnglish\nHome", App.Shown());
        }

        /// <summary>
        /// Records that OnSyncLanguagesFinished was posted. Came is read in App.Until's frame loop
        /// on the same thread.
        /// </summary>
        private sealed class LanguagesSynced : IEventListener<OnSyncLanguagesFinished>
        {
            public bool Came;

            public void HandleEvent(OnSyncLanguagesFinished message)
            {
                this.Came = true;
            }
        }
    }
}
