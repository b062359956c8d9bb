/*
 * Holds one week's practice summary along with per-day and per-topic lists. convertToXml turns the
 * object into an XML string through an XmlSerializer built for its runtime type, which writes the
 * public properties and the two public list fields.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml.Serialization;

public class WeekStatusData
{

    public int WeekID { set; get; }
    public bool Badge { set; get; }
    public DateTime WeekStartDate { set; get; }
    public DateTime WeekEndDate { set; get; }
    public int TotalTime { set; get; }
    public int PreviousBestTime { set; get; }
    public List<DayInformation> ListOfWeekDaysData = new List<DayInformation>();
    public List<TopicInformation> ListOfTopicsData = new List<TopicInformation>();

    public string convertToXml()
    {
        XmlSerializer xsSubmit = new XmlSerializer(this.GetType());
        StringWriter sww = new StringWriter();
        xsSubmit.Serialize(sww, this);
        return sww.ToString();
    }
}
