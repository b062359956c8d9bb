namespace Component_MusicXml {
    /// <summary>
    /// ### start-stop ###
    /// Each member is named by its MusicXML text, which XmlHelper.AtrEnum reads as the member of that name.
    /// </summary>
    public enum StartStop {
        start,
        stop
    }
}
