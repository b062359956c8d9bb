/*
 * Builds the topic breakdown from pooled objects. For each topic, longest total time first, it
 * spawns a legend row and a color block whose flexible width is the topic's minutes, so the blocks
 * split the bar's spare width in proportion. Topic colors are cached by name in dictOfColors and
 * listOfColors, which keeps a topic's color the same across rebuilds until
 * RecycleAndCleanColors(true) clears the cache. RecycleAndCleanColors returns every tracked row
 * and block to the pool.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class TopicInfo : MonoBehaviour
{
    [SerializeField]
    private GameObject topicsPanel = default;

    [SerializeField]
    private GameObject slicedColors = default;

    /// <summary>
    /// Spawned legend rows and color blocks are tracked here so they can be returned to their pools
    /// later.
    /// </summary>
    private List<GameObject> listPoolTopic = new List<GameObject>();

    private List<GameObject> listPoolColorBlock = new List<GameObject>();

    /// <summary>
    /// Per-channel distance, on the 0 to 255 scale, that GetRandomizedColor requires from a stored
    /// color.
    /// </summary>
    private const float MinimunColorDifference = 150.0f;

    /// <summary>
    /// listOfColors holds every color already handed out and is what new colors are tested against;
    /// dictOfColors maps each topic name to its color.
    /// </summary>
    private List<Color32> listOfColors = new List<Color32>();

    private Dictionary<string, Color32> dictOfColors = new Dictionary<string, Color32>();

    public void InitializeTopicInformations(WeekStatusData userLessonStatus)
    {
        listPoolTopic.Clear();
        listPoolColorBlock.Clear();

        // Sorting by descending minutes puts the longest topic first in both the legend and the
        // bar.
        var topicsToInitialize = userLessonStatus.ListOfTopicsData.OrderByDescending(o => o.TotalTimeInMinutes);

        foreach (var theTopic in topicsToInitialize)
        {
            // A new topic name gets a fresh color, which is recorded in both collections so later
            // picks are tested against it.
            if (!dictOfColors.ContainsKey(theTopic.TopicName))
            {
                var color = GetRandomizedColor();
                dictOfColors.Add(theTopic.TopicName, color);
                listOfColors.Add(color);
            }

            GameObject objectToInstantiate = PoolManager.instance.Spawn(PoolManager.PoolType.TOPIC_PREFAB);
            objectToInstantiate.GetComponent<RectTransform>().localScale = new Vector3(1.0f, 1.0f, 1.0f);
            objectToInstantiate.GetComponent<RectTransform>().localPosition = Vector3.zero;
            var topic = objectToInstantiate.GetComponent<Topic>();

            topic.TopicColor = dictOfColors[theTopic.TopicName];

            topic.TopicName = theTopic.TopicName;
            topic.TopicTotalTime = theTopic.TotalTimeInMinutes;
            topic.InitializeTopic();
            objectToInstantiate.transform.SetParent(topicsPanel.transform, false);

            GameObject objectToInstantiate2 = PoolManager.instance.Spawn(PoolManager.PoolType.TOPIC_COLOR_BLOCK);
            objectToInstantiate2.GetComponent<RectTransform>().localScale = new Vector3(1.0f, 1.0f, 1.0f);
            objectToInstantiate2.GetComponent<RectTransform>().localPosition = Vector3.zero;
            objectToInstantiate2.GetComponent<Image>().color = dictOfColors[theTopic.TopicName];
            // With a layout group, flexible widths share out the spare space by ratio; topics of
            // 30 and 10 minutes take it 3:1.
            objectToInstantiate2.GetComponent<UnityEngine.UI.LayoutElement>().flexibleWidth = theTopic.TotalTimeInMinutes;
            objectToInstantiate2.name = theTopic.TopicName + "_Color";
            objectToInstantiate2.transform.SetParent(slicedColors.transform, false);

            listPoolTopic.Add(objectToInstantiate);
            listPoolColorBlock.Add(objectToInstantiate2);
        }
    }

    public void RecycleAndCleanColors(bool clearColors = false)
    {
        // Without clearColors, the name-to-color cache survives, so the next build reuses the same
        // colors.
        if (clearColors)
        {
            dictOfColors.Clear();
            listOfColors.Clear();
        }

        for (int i = 0; i < listPoolTopic.Count; i++)
        {
            PoolManager.instance.Recycle(PoolManager.PoolType.TOPIC_PREFAB, listPoolTopic[i]);
        }

        for (int i = 0; i < listPoolColorBlock.Count; i++)
        {
            PoolManager.instance.Recycle(PoolManager.PoolType.TOPIC_COLOR_BLOCK, listPoolColorBlock[i]);
        }

        listPoolTopic.Clear();
        listPoolColorBlock.Clear();
    }

    /// <summary>
    /// Draws random channels until a candidate is accepted. The first color is always accepted.
    /// After that, the candidate passes as soon as any stored color differs from it by more than
    /// 150 in any single channel. For example, a candidate with red 220 passes against a stored
    /// color with red 40, because the difference is 180.
    /// </summary>
    private Color32 GetRandomizedColor()
    {
        bool shouldTryValue = false;
        float red = 0;
        float green = 0;
        float blue = 0;

        while (!shouldTryValue)
        {
            // The float range runs from 1 to 256, and the cast to byte below drops the fraction.
            red = Random.Range(1, 256.0f);
            green = Random.Range(1, 256.0f);
            blue = Random.Range(1, 256.0f);

            if (listOfColors.Count > 0)
            {
                foreach (var theColor in listOfColors)
                {
                    var difference = Mathf.Abs(theColor.r - red);

                    if (difference > MinimunColorDifference)
                    {
                        shouldTryValue = true;
                        break;
                    }

                    var greenDif = Mathf.Abs(theColor.g - green);

                    if (greenDif > MinimunColorDifference)
                    {
                        shouldTryValue = true;
                        break;
                    }

                    var blueDif = Mathf.Abs(theColor.b - blue);

                    if (blueDif > MinimunColorDifference)
                    {
                        shouldTryValue = true;
                        break;
                    }
                }
            }
            else
            {
                shouldTryValue = true;
            }
        }

        return new Color32((byte)red, (byte)green, (byte)blue, 255);
    }
}
