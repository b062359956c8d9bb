/*
 * Checks the Requests tab against the seeded server data: fixed titles such as Desert Wind,
 * Harbour Lights and Monsoon Dance come from existing data, while new requests get names made
 * distinct with AppFixture.Unique. Tests read the screen text through App.Shown and, where the
 * screen is not enough, query the server directly through ExternalDataManager or DataManager,
 * blocking on the reply with AppFixture.Await.
 */
using System.Collections.Generic;
using System.Linq;
using briraTix.Dalnodex.DataAccess;
using briraTix.Dalnodex.Enum;
using briraTix.Dalnodex.Environment;
using briraTix.Dalnodex.Models;
using briraTix.Dalnodex.Ui;
using Dalnodex.Tests;
using UnityEngine;
using Xunit;

namespace Host.Tests
{
    /// <summary>
    /// The Requests tab: trending, the user's own and fulfilled requests, requesting a song and upvoting one.
    /// </summary>
    [Collection("app")]
    public sealed class RequestTests : AppTest
    {
        [Fact]
        public void RequestsTabListsMyTrendingAndFulfilledRequests()
        {
            App.LogIn();
            App.Click("Requests");
            App.UntilShown("My Requests\nDesert Wind");
            // Monsoon Dance belongs to the fulfilled list, so it must not show under My Requests.
            Assert.DoesNotContain("Monsoon Dance", App.Shown());

            App.Click("Trending");
            App.UntilShown("Harbour Lights");
            Assert.Contains("Desert Wind", App.Shown());
            App.Click("Back");
            // Back from Trending, the tab marks new fulfilled requests; opening that list clears
            // the mark.
            Assert.Contains("(new fulfilled requests)", App.Shown());
            App.Click("Fulfilled Requests");
            App.UntilShown("Fulfilled Requests\nBack\nMonsoon Dance");
            Assert.DoesNotContain("(new fulfilled requests)", App.Shown());

            // The server keeps them seen.
            App.Start(freshInstall: false);
            App.UntilMainScreen();
            App.Click("Requests");
            App.UntilShown("My Requests\nDesert Wind");
            // The half-second wait gives the tab time to show the mark if the server still
            // reported it, so its absence means the seen state outlived the restart.
            App.Wait(0.5f);
            Assert.DoesNotContain("(new fulfilled requests)", App.Shown());
        }

        [Fact]
        public void RequestedSongIsListedUnderMyRequests()
        {
            // Unique keeps the name apart from requests left by earlier runs on the same server.
            string song = "Blue Moon " + AppFixture.Unique("");
            App.SignUp();
            App.Click("Requests");
            App.Click("Request a Song");
            App.Type("Song Name", song);
            // Typing a new name searches first, and Still No Match opens the full form.
            App.UntilShown("Still No Match");
            App.Click("Still No Match");
            var fields = new Dictionary<string, string>
            {
                ["Movie"] = "Night Sky", ["Music Director"] = "Anu Roy", ["Artist"] = "Ravi Das", ["Lyricist"] = "Gul Rana", ["Year"] = "1994", ["Album"] = "Stars"
            };
            // Each key is the label of a form field, typed in the dictionary's order.
            foreach (var field in fields)
            {
                App.Type(field.Key, field.Value);
            }

            App.Click("Send Request");

            App.UntilShown("My Requests\n" + song);
            App.Click("Trending");
            App.UntilShown(song);
            string email = GuiManager.Instance.UserProfile.Email;
            // The server's list of this user's requests is fetched directly; on failure null comes
            // back and the checks below fail.
            string mine = AppFixture.Await<string>(done => ExternalDataManager.Instance.RequestGet(DataTransferURL.MySongRequests + email, done, () => done(null)));
            // Zip pairs each JSON key with a field value by position, so the key array must follow
            // the dictionary's order, e.g. movieName with Night Sky and year with 1994.
            Assert.All(new[] { "movieName", "musicDirector", "songArtist", "lyricist", "year", "album" }.Zip(fields.Values),
                sent => Assert.Contains("\"" + sent.First + "\":\"" + sent.Second + "\"", mine));
        }

        [Fact]
        public void MyRequestsListTheFastTrackedFirstThenTheOthersByName()
        {
            // The prefixes make Alpha sort before Zulu by name, whatever Unique adds.
            string last = "Zulu " + AppFixture.Unique(""), first = "Alpha " + AppFixture.Unique("");
            App.SignUp();
            UserProfile profile = GuiManager.Instance.UserProfile;
            foreach (string song in new[] { "Harbour Lights", last, first })
            {
                // Harbour Lights goes in with an artist and the others with empty fields; each
                // request must report success before the tab is opened.
                Assert.True(AppFixture.Await<bool>(done => DataManager.Instance.RequestSong(profile, song, song == "Harbour Lights" ? "Jo Silva" : "", "", "", "", "", null, done)));
            }

            App.Click("Requests");
            // Waiting for the last-sorted name means the list has filled before the order is read.
            App.UntilShown(last);
            string shown = App.Shown();
            // Positions in the screen text give the order: Harbour Lights, then Alpha, then Zulu;
            // shown is the failure message.
            Assert.True(shown.IndexOf("Harbour Lights") < shown.IndexOf(first) && shown.IndexOf(first) < shown.IndexOf(last), shown);
        }

        [Fact]
        public void UpvotedRequestJoinsMyRequests()
        {
            App.SignUp();
            App.Click("Requests");
            // A new user's My Requests starts with the Request a Song button and no requests.
            App.UntilShown("My Requests\nRequest a Song");
            App.Click("Trending");
            App.UntilShown("Desert Wind");
            // Clicking a trending request upvotes it while the blocker is up.
            App.Click("Desert Wind");

            App.Until(() => !Blocker.Instance.IsActive(), "the upvote");
            App.Click("Back");
            App.UntilShown("My Requests\nDesert Wind");
        }

        [Fact]
        public void RequestFormOffersExistingSongsAndTurnsARequestMadeBeforeIntoAnUpvote()
        {
            App.SignUp();
            App.Click("Requests");
            App.Click("Request a Song");
            App.Type("Song Name", "raga");
            // A partial lower-case name matches existing songs regardless of case, listing Morning
            // Raga with its artist and Evening Raga.
            App.UntilShown("Existing Songs\nMorning Raga\nAsha Verma\nEvening Raga");

            App.Type("Song Name", "Harbour Lights");
            // The exact name of an existing request is offered as a similar request.
            App.UntilShown("Similar Requests\nHarbour Lights");
            App.Click("Still No Match");
            App.Click("Send Request");
            App.UntilShown("My Requests\nHarbour Lights");
            App.Click("Trending");
            App.UntilShown("Harbour Lights");
            // Harbour Lights appears once in Trending, so sending the same name again added an
            // upvote rather than a second request.
            Assert.Single(App.Shown().Split('\n'), line => line == "Harbour Lights");
        }
    }
}
