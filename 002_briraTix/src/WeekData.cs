/*
 * Serializable set of UI references for one weekday row, which WeekInfo matches by WekDay.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class WeekData
{
    public WeekDays WekDay;

    public GameObject parentObject;

    public GameObject SliderImagesParent;

    public GameObject NoSliderImage;

    public Text WekDayText;

    public Text WeekMinutesText;
}
