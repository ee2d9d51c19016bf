/*
 * Stores one tracked video: its link and YouTube ID, the keyword it is ranked for, its current,
 * previous and best ranks on YouTube and Google, its view, like and comment counts with their
 * previous values, and a list of timeline snapshots. Ranks are kept as strings so that texts such
 * as Not in top can stand where a number would. The constructor normalizes short links and
 * extracts the ID, and ytFunctions.checkVideo later refreshes the fields. LastCheck renders the
 * time since lastChecked as readable text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Multi_Lang_Blaster
{
    [Serializable]
    public class Videos
    {
        public string title = "Update Needed";
        public int id = 0;
        public string videoLink = "";
        public string rank = "Not in top";
        public string oldRank = "Not in top";
        public string topRank = "Not in top";
        public string googleRank = "Not in top 20";
        public string oldGoogleRank = "Not in top 20";
        public string googleTopRank = "Not in top 20";
        public string note = "";
        public bool working = false;

        /// <summary>
        /// The text is computed from lastChecked on each read. Above 30 days it reports whole
        /// 30-day months, so 75 days gives 2 months ago.
        /// </summary>
        public string LastCheck {//last checked field
            get
            {
                string retVar = "";
                TimeSpan time=DateTime.Now-lastChecked;
                if (time.TotalHours>100000)
                {
                    return "never";
                }
                // Whole days come from truncated hours, so 50.5 hours gives 50 / 24 = 2 days.
                int days = ((int)time.TotalHours / 24);
                if (days > 30)
                {
                    return (days/30).ToString()+" months ago";
                }
                else
                {
                    // Days 0 and 1 are handled separately: day 0 reports minutes, or hours and
                    // minutes, while day 1 reports total hours, for example 30 hours ago.
                    if (days<2)
                    {
                        if (days==0)
                        {
                            int minutes = (int)(time.TotalMinutes);
                            // Exactly 60 minutes still reads 60 minutes ago; 125 minutes gives 2
                            // hours and 5 minutes ago.
                            if (minutes > 60)
                            {
                                int hours = (minutes / 60);
                                if (hours==1)
                                {
                                    return hours.ToString() + " hour and " + (minutes - (hours * 60)).ToString()+" minutes ago";
                                }
                                return hours.ToString() + " hours and " + (minutes - (hours * 60)).ToString()+" minutes ago";
                            }
                            return minutes.ToString() + " minutes ago";
                        }
                        return ((int)(time.TotalHours)).ToString() + " hours ago";
                    }
                    return days.ToString() + " days ago";
                }
                
            }
            set
            {
                lastCheck = value;
            }
        }
        
        /// <summary>
        /// Excluded from XML serialization, so XmlSerializer does not save the history with the
        /// video.
        /// </summary>
        [XmlIgnore]
        public List<ytTimeline> listaTimeline = new List<ytTimeline>();


        

        public DateTime lastChecked = new DateTime(2014,11,6,14,01,1);

        private string lastCheck = "never";


        public string ytID = "";

        //video stats
        public string keyword = "";
        public int likes = 0;
        public int dislike = 0;
        public int comments = 0;
        
        public int oldLikes = 0;
        public int oldDislike = 0;
        public int oldComments = 0;

        public int views = 0;
        public int oldViews = 0;
        public bool keywordHasVideoOnGoogle = false;

        public Videos()
        {
        }

        public Videos(string videoLink, string keyword, bool checkYouTube, bool checkGoogle, string nota="")
        {
            // Any failure is logged rather than thrown, so the object is still created, possibly
            // with an empty ytID.
            try
            {

                
                //check if a short youtu.be link is used
                if (videoLink.Contains("youtu.be"))
                {
                    // convert it to full link
                    System.Text.RegularExpressions.Regex r= new System.Text.RegularExpressions.Regex("be/(...........)");
                    // The regex takes the 11 characters after be/, so youtu.be/abcdefghijk becomes
                    // watch?v=abcdefghijk. If nothing matches, the group value is empty.
                    this.videoLink = "https://www.youtube.com/watch?v=" + r.Match(videoLink).Groups[1].Value;
                }
                else
                {
                    this.videoLink = videoLink;
                }


                this.keyword = keyword;
                this.checkGoogle = checkGoogle;
                this.checkYouTube = checkYouTube;
                this.note = nota;
                id = 1;

                // The ID is the first 11 characters of the link's v query value; a link without
                // one throws and is only logged, leaving ytID empty.
                ytID = System.Web.HttpUtility.ParseQueryString(this.videoLink.Substring(this.videoLink.IndexOf('?') + 1))["v"].Substring(0, 11);
                
            }
            catch (Exception er)
            {
                Win.wn.log(er.ToString(), "videos", Win.LogType.Error);
                
            }
        }


        private bool checkYouTube = true;
        private bool checkGoogle = true;



        

        

    }
}
