/*
 * Pairs a list of WeekStatusData with a flag that says whether the statistics were updated.
 */
using System.Collections.Generic;

namespace briraTix.Dalnodex.Events.Models
{
    public class OnGetUserSongsStatisticsFinished
    {
        public List<WeekStatusData> ListWeekStatusData;

        public bool StatisticsUpdated;
    }
}
