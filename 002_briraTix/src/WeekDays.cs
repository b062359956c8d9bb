/// <summary>
/// Day of a statistics week, in the order the server lists a week's days.
/// </summary>
public enum WeekDays
{
    SUNDAY,
    MONDAY,
    TUESDAY,
    WEDNESDAY,
    THURSDAY,
    FRIDAY,
    SATURDAY
}
