/*
 * Draws the weekly activity chart from pooled slider blocks. For each day in the status data, it
 * finds the WeekData row with the same weekday. An empty day is greyed out with its placeholder
 * shown. Otherwise one block is spawned per session, and the bar is sized against the busiest day.
 * Recycle returns every block spawned across all days to the pool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class WeekInfo : MonoBehaviour
{
    [SerializeField]
    private List<WeekData> weekDataList = default;

    /// <summary>
    /// Holds every block spawned by InitializeWeekTable across all days, so Recycle can hand each
    /// one back.
    /// </summary>
    private List<GameObject> listPoolObjects = new List<GameObject>();

    /// <summary>
    /// Full bar width given to the busiest day; the other days are scaled against it.
    /// </summary>
    private float totalParentWidth = 420.0f;

    /// <summary>
    /// Each session block's preferred width is its duration times this value, so a 12-minute
    /// session gets 120.
    /// </summary>
    private float multiplier = 10.0f;

    public void InitializeWeekTable(WeekStatusData userLessonStatus)
    {
        // Max throws on an empty day list, so at least one day is needed.
        var maxDay = userLessonStatus.ListOfWeekDaysData.Max(max => max.TotalTimeForTheDay);
        foreach (var day in userLessonStatus.ListOfWeekDaysData)
        {
            var weekDayName = Enum.GetName(typeof(WeekDays), day.Day);
            var weekData = weekDataList.FirstOrDefault(f => f.WekDay == day.Day);

            if (day.TotalTimeForTheDay == 0)
            {
                weekData.WekDayText.color = Color.grey;
                weekData.WeekMinutesText.text = "";

                weekData.NoSliderImage.SetActive(true);
                weekData.parentObject.SetActive(false);
            }
            else
            {
                weekData.parentObject.SetActive(true);
               
                float width = 0;
                // Sessions are spawned from the last one to the first.
                for (int i = day.ListOfDaySessionsDuration.Count - 1; i >= 0; i--)
                {
                    GameObject objectToInstantiate = PoolManager.instance.Spawn(PoolManager.PoolType.STATS_SLIDER_BLOCK);
                    objectToInstantiate.transform.SetParent(weekData.SliderImagesParent.transform, false);
                    objectToInstantiate.GetComponent<RectTransform>().localScale = new Vector3(1.0f, 1.0f, 1.0f);
                    objectToInstantiate.GetComponent<RectTransform>().localPosition = Vector3.zero;

                    listPoolObjects.Add(objectToInstantiate);

                    // The busiest day, including any day that ties with it, gets the full width of
                    // 420.
                    if (maxDay == day.TotalTimeForTheDay)
                    {
                        objectToInstantiate.GetComponent<LayoutElement>().preferredWidth = day.ListOfDaySessionsDuration[i] * multiplier;
                        width = totalParentWidth;
                    }
                    else
                    {
                        // The parent is reset to full width first, so the rect width read next is
                        // measured at the 420 baseline.
                        weekData.SliderImagesParent.GetComponent<RectTransform>().sizeDelta = new Vector2(totalParentWidth, 16);
                        var tempTotalWidth = weekData.SliderImagesParent.GetComponent<RectTransform>().rect.width;
                        // Example: a 30-minute session on a day whose busiest total is 60 gives
                        // 3000 / 60 = 50, then 0.5 of 420, so 210 is added to the width.
                        var newDayWidth = ((day.ListOfDaySessionsDuration[i] * 100) / maxDay / 100f) * tempTotalWidth;

                        width += newDayWidth;
                        objectToInstantiate.GetComponent<LayoutElement>().preferredWidth = day.ListOfDaySessionsDuration[i] * multiplier;
                    }

                    objectToInstantiate.name = weekDayName;

                }

                // The bar parent takes the summed width at a fixed height of 16.
                weekData.SliderImagesParent.GetComponent<RectTransform>().sizeDelta = new Vector2(width, 16);
                weekData.NoSliderImage.SetActive(false);
                weekData.WekDayText.color = Color.black;
                weekData.WeekMinutesText.gameObject.SetActive(true);
                weekData.WeekMinutesText.text = day.TotalTimeForTheDay.ToString();
            }

            // Moves the minutes label to the end of its parent's child order, so it follows any
            // sibling blocks in layout and draw order.
            weekData.WeekMinutesText.transform.SetAsLastSibling();
        }
    }

    public void Recycle()
    {
        foreach (var x in listPoolObjects)
        {
            PoolManager.instance.Recycle(PoolManager.PoolType.STATS_SLIDER_BLOCK, x);
        }

        listPoolObjects.Clear();
    }
}
