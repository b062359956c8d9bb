using System;

namespace Component_MusicXml {
    /// <summary>
    /// Marks a class as the model of a MusicXML schema definition of the given kind (e.g. "complexType").
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ModelTypeAttribute : Attribute {
        public string Kind { get; }

        public ModelTypeAttribute(string kind) {
            Kind = kind;
        }
    }
}
