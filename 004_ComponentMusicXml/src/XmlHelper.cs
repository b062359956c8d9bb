using System;
using System.Xml.Linq;

namespace Component_MusicXml {
    public static class XmlHelper {
        /// <summary>
        /// Reads the attribute as the enum member of the same name; a text that names no member is refused.
        /// </summary>
        public static T AtrEnum<T>(XElement element, string attribute) where T : struct, Enum {
            string value = (string)element.Attribute(attribute);
            if (!Enum.IsDefined(typeof(T), value)) {
                throw new FormatException($"<{element.Name} {attribute}=\"{value}\">: not a {typeof(T).Name} value");
            }
            return Enum.Parse<T>(value);
        }

        /// <summary>
        /// Makes an object of the optional child element, or returns null when the child is absent.
        /// </summary>
        public static T ElmObjOpt<T>(XElement parent, string child, Func<XElement, T> make) where T : class {
            XElement element = parent.Element(child);
            return element == null ? null : make(element);
        }
    }
}
