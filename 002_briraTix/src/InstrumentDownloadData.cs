/*
 * Collects download entries, sums their file sizes and renders them as a text listing with one
 * line per entry under a header.
 */
using System.Collections.Generic;
using System.Text;

public class InstrumentDownloadData
{
    /// <summary>
    /// Readonly fixes only the list reference; callers still add or remove entries freely.
    /// </summary>
    public readonly List<Entry> Entries = new List<Entry>();

    public class Entry
    {
        public string fileName;
        public int fileSize;
        public string program;
        public string url;

        public override string ToString()
        {
            // Renders an entry as "+ program | fileName | fileSize | url".
            return string.Format("+ {0} | {1} | {2} | {3}", program, fileName, fileSize, url);
        }
    }

    public int CalculateTotalSize()
    {
        // Stays 0 when there are no entries.
        var size = 0;
        foreach (var entry in Entries) size += entry.fileSize;
        return size;
    }
    
    public override string ToString()
    {
        var builder = new StringBuilder();
        builder.AppendLine("Instrument Download Data:");
        foreach (Entry entry in Entries) builder.AppendLine(entry.ToString());

        return builder.ToString();
    }
}
