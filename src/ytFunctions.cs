/*
 * Refreshes a Videos record by querying its YouTube rank, its video statistics and its Google rank
 * in that order, then stamps the check time and appends a ytTimeline snapshot. Each step writes
 * its results straight into the Videos fields after moving the current values into the old ones,
 * so callers see before and after values on the same object. Failures in the rank steps are logged
 * and keep any writes made before them. A failure while reading details reaches checkVideo, which
 * logs it and skips the Google check, the timestamp and the snapshot.
 */
using GoogleScrape;
using Multi_Lang_Blaster.melratorYT;
using Multi_Lang_Blaster;
using Multi_Lang_Blaster.Misc;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Multi_Lang_Blaster
{
    class ytFunctions
    {
        public ytFunctions()
        {

        }

        public void checkVideo(Videos vid)
        {
            try
            {
                checkYTRank(vid);
                checkVideosDetails(vid);
                checkGoogleRank(vid);
                vid.lastChecked = DateTime.Now;

                // The snapshot records the values just written, so the timeline gains one entry
                // per completed check.
                ytTimeline timeline = new ytTimeline(vid.rank, vid.googleRank, DateTime.Now, vid.views);
                vid.listaTimeline.Add(timeline);
            }
            catch (Exception err)
            {
                Win.wn.log(err.ToString(), "checkvideo", Win.LogType.Error);
            }
        }
    

        private void checkYTRank(Videos vid)
        {
            Win.wn.log("Checking YT rank for "+vid.title, "", Win.LogType.Information);
            try
            {
                int rank = 0;
                // The second assignment wins, so the search covers up to 200 results.
                int searchMax = 100; //base DB
                searchMax = 200; // subscribers

                ytAPI api = new ytAPI();

                string tokenFollowing = "";
                string tokenAux = "";
                bool found = false;
                // Four pages of 50 (i = 1, 51, 101, 151) cover the top 200, each request passing
                // the page token from the previous one; paging stops when there is no next page.
                for (int i = 1; i < searchMax; i += 50)
                {

                    // tokenAux keeps the last non-empty token, and the first request sends an
                    // empty one to start at the first page.
                    if (tokenFollowing != "")
                    {
                        tokenAux = tokenFollowing;
                    }

                    List<string> videos = api.searchQuery(vid.keyword, out tokenFollowing, 50, tokenAux);

                    foreach (string item in videos)
                    {
                        // rank counts every item seen across pages, so a match's position is its
                        // overall rank; when the first page holds 50 items, the third item on the
                        // second page gives 53.
                        rank++;
                        if (item.Trim() == vid.ytID.Trim())
                        {
                            found = true;
                            break;
                        }
                    }
                    // Stops once the video is found or when the API returns no next-page token.
                    if (found || tokenFollowing == "")
                        break;

                }
                try
                {
                    // Only a video found in the pages searched gets a rank.
                    if (!found)
                    {
                        // When the video is not found, rank becomes Not In Top 200 while topRank
                        // keeps its earlier value.
                        vid.oldRank = vid.rank;
                        vid.rank = "Not In Top " + searchMax;
                    }
                    else
                    {
                        vid.oldRank = vid.rank;
                        vid.rank = rank.ToString();
                        if (!vid.topRank.Contains("Not"))
                        {
                            // topRank holds either a number or a Not text. A lower new rank, or a
                            // stored 0, replaces it, so topRank 12 with a new rank of 7 gives 7.
                            // Parse errors land in the inner handler and are logged.
                            if (Int32.Parse(vid.topRank) > rank || vid.topRank == "0")
                            {
                                vid.topRank = vid.rank;
                            }
                        }
                        else
                            vid.topRank = vid.rank;
                    }
                }
                catch (Exception cp)
                { Win.wn.log(cp.ToString(), "", Win.LogType.Information); }
            }

            catch (Exception er)
            {
                Win.wn.log(er.ToString(), "", Win.LogType.Information);
                
            }
        }

        private void checkVideosDetails(Videos vid)
        {
            Win.wn.log("Checking video details for " + vid.title, "", Win.LogType.Information);
            //now check video details
            ytAPI api = new ytAPI();
            // Exceptions in this method are not caught locally; they reach checkVideo's handler.
            api.start(vid.ytID);


            // Previous counts are saved before being overwritten; dislike and oldDislike are not
            // touched here.
            vid.oldLikes = vid.likes;
            vid.oldComments = vid.comments;
            vid.oldViews = vid.views;
            vid.title = api.getTitle();
            vid.views = api.getViews();
            vid.likes = api.getLikes();
            vid.comments = api.getCommentsCount();
        }

        private void checkGoogleRank(Videos vid)
        {
            Win.wn.log("Checking google rank for " + vid.title, "", Win.LogType.Information);
            try
            {
                //Now google
                Download download = new Download(15000, null);
                GoogleScraper g = new GoogleScraper(download);
                // A new Settings with its default field values is passed, rather than one returned
                // by Load.
                Settings settings = new Settings();
                List<ScrapedItems> results = g.ScrapeItems(vid.keyword, settings, 20, false, null);
                // Both are found anew on each check: a video not in these results is not in the
                // top 20.
                vid.keywordHasVideoOnGoogle = false;
                // The previous Google rank is kept before the reset, so a miss in this scrape
                // shows the change from the last rank.
                vid.oldGoogleRank = vid.googleRank;
                vid.googleRank = "Not in top 20";

                //now find rank
                for (int i = 0; i < results.Count; i++)
                {
                    // The youtube test runs before the ID match so that the matching result also
                    // sets the flag. The loop stops at the match, so later results are not
                    // examined.
                    if (results[i].link.Contains("youtube"))
                    {
                        vid.keywordHasVideoOnGoogle = true;
                    }
                    if (results[i].link.Contains(vid.ytID))
                    {
                        // Positions are 1-based, so index 0 gives rank 1.
                        vid.googleRank = (i + 1).ToString();
                        break;
                    }

                }
            }
            catch (Exception erroare)
            { Win.wn.log(erroare.ToString(), "checkgooglerank2", Win.LogType.Error); }
        }
    }
}
