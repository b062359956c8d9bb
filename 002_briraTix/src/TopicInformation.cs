/// <summary>
/// Plain record of a topic's id, name and total time in minutes.
/// </summary>
public class TopicInformation
{
    public int TopicID;
    public string TopicName;
    public int TotalTimeInMinutes { get; set; }
}
