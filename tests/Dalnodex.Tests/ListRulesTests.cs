using briraTix.Dalnodex.Models;
using briraTix.Dalnodex.Utilities;
using Xunit;

namespace Dalnodex.Tests
{
    /// <summary>
    /// The rules Home's song rows rest on: the artists a row names.
    /// </summary>
    public class ListRulesTests
    {
        [Fact]
        public void RowNamesEachArtistOnceUpToTwentyCharactersAndThenOnlyAFirstName()
        {
            Assert.Equal("Ann, Bob, Cy", Utilities.SplitSongName(new SongInfo { Artist = "Ann,Bob,Cy" }).Artist);
            Assert.Equal("Asha Verma, Kiran", Utilities.SplitSongName(new SongInfo { Artist = "Asha Verma,Kiran Rao,Lata Rao" }).Artist);
        }
    }
}
