/*
 * Records one check's YouTube rank, Google rank, time and view count as a single point in a
 * video's history.
 */
using System;

namespace Multi_Lang_Blaster
{
    [Serializable]
    public class ytTimeline
    {
        public string ytRank = "";
        public string googleRank = "";
        public DateTime date;
        public int views = 0;

        public ytTimeline()
        {

        }
        public ytTimeline(string ytRank,string googleRank, DateTime date, int views)
        {
            this.ytRank = ytRank;
            this.googleRank = googleRank;
            this.date = date;
            this.views = views;
        }

        public string getChartDate()
        {
            string retVar="";
            // Formats the date as month/day/year with no zero padding, so month 3 and day 5 give
            // 3/5/ followed by the year.
            retVar+=date.Month+"/"+date.Day+"/"+date.Year;
            return retVar;
        }
    }
}
