/*
 * Reads a measure-style element and wraps any measure-repeat child in a MeasureRepeat object.
 */
using System.Xml.Linq;

namespace Component_MusicXml {
    [ModelType("complexType")]
    public class MeasureStyle {
        public MeasureRepeat MeasureRepeat;

        public MeasureStyle(XElement root) {
            // Without a measure-repeat child, MeasureRepeat stays null; when one exists, the same
            // lookup runs a second time to fetch the element.
            if ( (XmlHelper.ElmObjOpt(root, "measure-repeat", e=>new XElement(e))) != null ) {
                MeasureRepeat = new MeasureRepeat(XmlHelper.ElmObjOpt(root, "measure-repeat", e=>new XElement(e)));
            }
        }
    }
}
