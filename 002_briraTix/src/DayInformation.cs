/*
 * Plain data holder pairing a week day with its total time and per-session durations.
 */
using System.Collections.Generic;

public class DayInformation
{

    public WeekDays Day;
    public int TotalTimeForTheDay;
    public List<int> ListOfDaySessionsDuration;
}
