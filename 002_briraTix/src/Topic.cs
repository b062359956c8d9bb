/*
 * UI row for one topic. The caller sets TopicColor, TopicName and TopicTotalTime, then calls
 * InitializeTopic to push them into the image and texts; setting the properties alone changes
 * nothing on screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class Topic : MonoBehaviour
{
    [SerializeField]
    private Image topicColorImage = default;

    [SerializeField]
    private Text topicNameText = default;

    [SerializeField]
    private Text topicMinutesText = default;

    public Color TopicColor { get; set; }

    public string TopicName { get; set; }

    public int TopicTotalTime { get; set; }

    public void InitializeTopic()
    {
        topicColorImage.color = TopicColor;
        topicNameText.text = TopicName;
        // Minutes get an "m" suffix, so 45 becomes "45m".
        topicMinutesText.text = TopicTotalTime.ToString() + "m";
    }
}
