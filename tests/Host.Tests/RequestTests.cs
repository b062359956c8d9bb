using briraTix.Dalnodex.Enum;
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
            Assert.DoesNotContain("Monsoon Dance", App.Shown());

            App.Click("Trending");
            App.UntilShown("Harbour Lights");
            Assert.Contains("Desert Wind", App.Shown());
            App.Click("Back");
            App.Click("Fulfilled Requests");
            App.UntilShown("Fulfilled Requests\nBack\nMonsoon Dance");
        }

        [Fact]
        public void RequestedSongIsListedUnderMyRequests()
        {
            string song = "Blue Moon " + AppFixture.Unique("");
            App.SignUp();
            App.Click("Requests");
            App.Click("Request a Song");
            App.Type("Song Name", song);
            App.UntilShown("Still No Match");
            App.Click("Still No Match");
            App.Type("Artist", "Ravi Das");
            App.Click("Send Request");

            App.UntilShown("My Requests\n" + song);
            App.Click("Trending");
            App.UntilShown(song);
        }

        [Fact]
        public void UpvotedRequestJoinsMyRequests()
        {
            App.SignUp();
            App.Click("Requests");
            App.UntilShown("My Requests\nRequest a Song");
            App.Click("Trending");
            App.UntilShown("Desert Wind");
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
            App.UntilShown("Existing Songs\nMorning Raga\nAsha Verma\nEvening Raga");

            App.Type("Song Name", "Harbour Lights");
            App.UntilShown("Similar Requests\nHarbour Lights");
            App.Click("Still No Match");
            App.Click("Send Request");
            App.UntilShown("My Requests\nHarbour Lights");
            App.Click("Trending");
            App.UntilShown("Harbour Lights");
            Assert.Single(App.Shown().Split('\n'), line => line == "Harbour Lights");
        }
    }
}
