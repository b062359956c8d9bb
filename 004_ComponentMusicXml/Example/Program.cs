/*
 * Parses three measure-style snippets (a repeat start, a repeat stop and a slash) and prints each
 * one's MeasureRepeat type, or null when it has none.
 */
using System;
using System.Xml.Linq;
using Component_MusicXml;

foreach (string xml in new[] {
    "<measure-style><measure-repeat type=\"start\">1</measure-repeat></measure-style>",
    "<measure-style><measure-repeat type=\"stop\"/></measure-style>",
    "<measure-style><slash type=\"start\"/></measure-style>" }) {
    MeasureStyle style = new MeasureStyle(XElement.Parse(xml));
    Console.WriteLine($"{xml}\n  MeasureRepeat: {(style.MeasureRepeat == null ? "null" : "type " + style.MeasureRepeat.type)}");
}
