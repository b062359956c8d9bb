/*
 * Display data for a video entry that always reports the VIDEO_DISPLAY type.
 */
using UnityEngine;
using UnityEngine.UI;



public class VideoData : IDisplayData
{
    public string url;
    public string videoType;
    public string tittle;
    public string description;

    public DisplayObjectType GetDisplayType()
    {
        return DisplayObjectType.VIDEO_DISPLAY;
    }
}
