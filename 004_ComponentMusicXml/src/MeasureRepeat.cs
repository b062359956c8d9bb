/*
 * Maps a measure-repeat XML element to an object holding its type attribute, read as a StartStop
 * value.
 */
using System.Xml.Linq;

namespace Component_MusicXml {
    /// <summary>
    /// ### measure-repeat ###
    /// </summary>
    [ModelType("complexType")]
    public class MeasureRepeat {
        public StartStop type;
        
        public MeasureRepeat(XElement root) {
            type = XmlHelper.AtrEnum<StartStop>(root, "type");
        }
    }
}
