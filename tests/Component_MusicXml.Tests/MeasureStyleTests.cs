using System;
using System.Xml.Linq;
using Component_MusicXml;
using Xunit;

namespace Component_MusicXml.Tests
{
    public class MeasureStyleTests
    {
        private static MeasureStyle Read(string xml)
        {
            return new MeasureStyle(XElement.Parse(xml));
        }

        [Theory]
        [InlineData("start", StartStop.start)]
        [InlineData("stop", StartStop.stop)]
        public void MeasureRepeatTypeIsRead(string type, StartStop expected)
        {
            MeasureStyle style = Read($"<measure-style><measure-repeat type=\"{type}\">1</measure-repeat></measure-style>");
            Assert.Equal(expected, style.MeasureRepeat.type);
        }

        [Fact]
        public void NoMeasureRepeatChildLeavesItNull()
        {
            // A measure-style with only other children leaves MeasureRepeat null, not a default
            // value.
            Assert.Null(Read("<measure-style><slash type=\"start\"/></measure-style>").MeasureRepeat);
        }

        [Theory]
        [InlineData("continue")]
        [InlineData("1")]
        public void TypeThatIsNeitherStartNorStopIsRefused(string type)
        {
            // "1" checks that a number is not accepted the way Enum.Parse would accept it;
            // "continue" is refused as well.
            Assert.Throws<FormatException>(() => Read($"<measure-style><measure-repeat type=\"{type}\"/></measure-style>"));
        }
    }
}
