/*
 * Fetches YouTube video data along two parallel paths: the JSON Data API v3 (methods without a
 * suffix) and the XML gdata Atom feed (methods ending in 2). A loader call (start, start2,
 * searchQuery or searchQuery2) downloads a response and stores the current item in xToken or xEle.
 * The getters of the matching family then read from that stored item, so the loader must run
 * first. Most getters catch their own errors, log them through Win.wn.log, and fall back to "" or
 * 0. Most requests share one Download object that uses the application's proxy.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Multi_Lang_Blaster.melratorYT {
    class ytAPI {
        /// <summary>
        /// Shared downloader for most requests. It is created in the constructor and replaced
        /// inside getSubscribersCount2, after which later calls on this instance use the new one.
        /// </summary>
        private Multi_Lang_Blaster.Misc.Download dd;

        /// <summary>
        /// Current Atom entry for the methods ending in 2. It is set by start2 (the whole feed
        /// document) or, during searchQuery2, by each entry in turn.
        /// </summary>
        private XElement xEle;
        /// <summary>
        /// Current v3 JSON item for the unsuffixed getters. It is set by start, or by searchQuery,
        /// where it ends up holding the last video item of the search.
        /// </summary>
        private JToken xToken;
        /// <summary>
        /// Holds the reason and message of the last v3 search error. It is only ever assigned,
        /// never cleared, so a value from an earlier failed search stays after a later successful
        /// one.
        /// </summary>
        public string error = "";

        public static string def_api = "YOUR_YOUTUBE_API_KEY";
        /// <summary>
        /// Static, so one key is shared by every instance and is appended to each v3 request URL.
        /// </summary>
        public static string APIKEY = "YOUR_YOUTUBE_API_KEY";



        private string videoId = "";
        /// <summary>
        /// Evaluated once when the instance is created, so a campaign selected afterwards does not
        /// change where this instance saves thumbnails.
        /// </summary>
        private string thumbnailFolder = Win.dir + "data/" + Win.wn.SelectedCampaign + "/";

        /// <summary>
        /// Sets up the shared downloader with the proxy from the application settings.
        /// </summary>
        public ytAPI() {
            dd = new Multi_Lang_Blaster.Misc.Download(15000);
            dd.Proxy = Win.wn.set.GetProxy();
        }

        /// <summary>
        /// Runs one v3 search page and returns the video ids on it, skipping channel and playlist
        /// results. nextToken receives the token for the following page, or "" when there is none
        /// or when anything fails, so the caller can loop until it gets "". Any failure is logged
        /// and yields whatever ids were collected before it.
        /// </summary>
        public List<string> searchQuery(string keyword, out string nextToken,int maxResults = 20, string tokenDePagina="") {
            List<string> list = new List<string>();

            try {
             
                string path = "";
                // The pageToken parameter is added only when a token is given, so the first page
                // is requested without it.
                if (tokenDePagina != "") {
                    path ="&pageToken="+tokenDePagina;
                }
                string url = "https://www.googleapis.com/youtube/v3/search?part=snippet&q=" + System.Web.HttpUtility.UrlEncode(keyword) + "&maxResults="+maxResults+"&key="+ APIKEY + path;

               string res = dd.download(url);
                try {
                    // Overwrites the same log file on every search with the raw response and the
                    // download error text. Failures while writing are ignored.
                    File.WriteAllText("logs/apiresults.txt", res + "-----" + dd.Error + "------------");
                }catch(Exception) { }
             
                // When the download reports an error, the error text itself is parsed as JSON, so
                // an API error body still reaches the reason extraction below.
                if (dd.Error != "") res = dd.Error;
                JObject x = (Newtonsoft.Json.Linq.JObject)Newtonsoft.Json.JsonConvert.DeserializeObject(res);
                try {
                    // Throws and is skipped when the response has no error.errors[0], which leaves
                    // the error field as it was.
                    error = "YouTube API Error: "+x["error"]["errors"][0]["reason"] + "-" + x["error"]["errors"][0]["message"];
                }catch(Exception) { }
                try {
                    nextToken = x["nextPageToken"].ToString();
                    Win.wn.log("nextToken"+ nextToken);
                }catch(Exception) {
                    nextToken = "";
                }
                // Each video item is placed in xToken so that getId can read its id.videoId, which
                // is why xToken holds the last video after the loop ends.
                foreach (JToken itm in x["items"]) {
                    if (itm["id"]["kind"].ToString() == "youtube#video") {
                        xToken = itm;
                        string id = getId();
                        list.Add(id);
                    }
                }
            } catch (Exception e) {
               // The out parameter must be assigned on every path, including the exception path.
               nextToken = "";
                Win.wn.log(e.ToString(), "search api", Win.LogType.Error);
            }

            return list;
        }

        /// <summary>
        /// Searches the gdata Atom feed with 1-based paging through startIndex. Each entry's id is
        /// read with getId2 after the entry is placed in xEle.
        /// </summary>
        public List<string> searchQuery2(string keyword, int startIndex = 1, int maxResults=20) {
            List<string> list = new List<string>();

            try {
                string url = "https://gdata.youtube.com/feeds/api/videos?q=" + System.Web.HttpUtility.UrlEncode(keyword) + "&orderby=relevance&max-results=" + maxResults + "&start-index=" + startIndex;
               
                string res = dd.download(url);
                XElement x = XElement.Parse(res);

                XName n = XName.Get("entry", "http://www.w3.org/2005/Atom");
                foreach (XElement itm in x.Elements(n)) {
                    xEle = itm;
                    string id = getId2();
                    // This one fixed id is always left out of the results.
                    if (id != "UKY3scPIMd8")
                        list.Add(id);
                }
            } catch (Exception e) {
                Win.wn.log(e.ToString(), "search api", Win.LogType.Error);
            }

            return list;
        }

        /// <summary>
        /// Builds a relatedVid for each entry of the related-videos feed.
        /// </summary>
        public List<relatedVid> relatedVideos(string videoId) {
            List<relatedVid> list = new List<relatedVid>();
            string url = "https://gdata.youtube.com/feeds/api/videos/" + videoId + "/related";
            // A local downloader that hides the field. Download or parse failures here are not
            // caught and reach the caller.
            Misc.Download dd = new Misc.Download(15000);
            dd.Proxy = Win.wn.set.GetProxy();
            string res = dd.download(url);
            XElement x = XElement.Parse(res);

            XName nume = XName.Get("entry", "http://www.w3.org/2005/Atom");

            XName subName0 = XName.Get("id", "http://www.w3.org/2005/Atom");
            XName subName1 = XName.Get("author", "http://www.w3.org/2005/Atom");
            XName subName11 = XName.Get("name", "http://www.w3.org/2005/Atom");

            foreach (XElement videoE in x.Elements(nume)) {
                // Each entry has its own catch, so an entry missing any field, or with a view
                // count that does not parse, is dropped while the rest are kept.
                try {
                    string id = videoE.Element(subName0).Value;
                    id = id.Substring(id.LastIndexOf("/") + 1);

                    XName subName2 = XName.Get("title", "http://www.w3.org/2005/Atom");
                    string name = videoE.Element(subName2).Value;
                    string channel_name = videoE.Element(subName1).Element(subName11).Value;

                    XName subName3 = XName.Get("statistics", "http://gdata.youtube.com/schemas/2007");
                    XName subName31 = XName.Get("viewCount");

                    Int32 views = Int32.Parse(videoE.Element(subName3).Attribute(subName31).Value);

                   

                    XName subName4 = XName.Get("published", "http://www.w3.org/2005/Atom");
                    string uploaddate = videoE.Element(subName4).Value;

                    relatedVid rv = new relatedVid(id, name, channel_name, views, uploaddate);
                    list.Add(rv);
                }catch(Exception) { }
            }


            return list;
        }


   
        /// <summary>
        /// Loads snippet and statistics for one video into xToken and records videoId for getTags.
        /// On failure the error is logged, and xToken keeps whatever it held before.
        /// </summary>
        public void start(string videoId) {
            this.videoId = videoId;
            try {
                string url = "https://www.googleapis.com/youtube/v3/videos?id=" + videoId + "&key=" + APIKEY + "&part=snippet,statistics";
                
                string res = dd.download(url);
                JObject x = (Newtonsoft.Json.Linq.JObject)Newtonsoft.Json.JsonConvert.DeserializeObject(res);
                // The request asks for one id. If several items come back, the last one wins; if
                // none come back, xToken is unchanged.
                foreach (JToken itm in x["items"]) {
                    xToken = itm;
                }
            } catch (Exception e) {
                Win.wn.log(e.ToString(), "ytapi start",Win.LogType.Error);
            }


        }

        /// <summary>
        /// The feed counterpart of start: the whole entry document becomes xEle for the getters
        /// ending in 2.
        /// </summary>
        public void start2(string videoId) {
            this.videoId = videoId;
            try {
                
                string res = dd.download("https://gdata.youtube.com/feeds/api/videos/"+videoId);
                xEle = XElement.Parse(res);
              
            } catch (Exception e) {
                Win.wn.log(e.ToString(), "ytapi start", Win.LogType.Error);
            }


        }

        /// <summary>
        /// Saves the medium-size thumbnail to the campaign's Images folder as the video id plus
        /// ".jpg".
        /// </summary>
        public void getThumbnail(string videoId) {
            try {
                string url = "http://i.ytimg.com/vi/" + videoId + "/mqdefault.jpg";
                
                string saveLocation = thumbnailFolder + "Images/" + videoId + ".jpg";
                dd.download_file(url, "", false, saveLocation);
            } catch (Exception e) {
                Win.wn.log(e.ToString(), "getthumnbail", Win.LogType.Error);
            }
        }

        /// <summary>
        /// Reads id.videoId, the form that search results use. An item loaded by start has a plain
        /// string id, so this falls into the catch and returns "".
        /// </summary>
        public string getId() {
            string result = "";
            try {
                JToken t1 = xToken["id"];
                result= (string)t1["videoId"];
            } catch (Exception e) {                
                 Win.wn.log(e.ToString(), "ytapi getid", Win.LogType.Warning);
            }
            return result;
        }

        /// <summary>
        /// Same last-slash trimming as in relatedVideos, applied to the current entry's Atom id.
        /// </summary>
        public string getId2() {
            string result = "";

            XName subName2 = XName.Get("id", "http://www.w3.org/2005/Atom");
            try {
                result = xEle.Element(subName2).Value;
                result= result.Substring(result.LastIndexOf("/") + 1);
            } catch (Exception e) {
                Win.wn.log(e.ToString(), "ytapi getid", Win.LogType.Warning);
            }
            return result;
        }

        public string getTitle() {
            string result = "";
            try {
                result = xToken["snippet"]["title"].ToString();
            } catch (Exception e) {
                Win.wn.log(e.ToString(), "ytapi gettitle", Win.LogType.Warning);
            }
            return result;
        }

        public string getTitle2() {
            string result = "";

            XName subName2 = XName.Get("title", "http://www.w3.org/2005/Atom");
            try {
                result = xEle.Element(subName2).Value;
            } catch (Exception e) {
                Win.wn.log(e.ToString(), "ytapi gettitle", Win.LogType.Warning);
            }
            return result;
        }

        public string getDescription() {
            string result = "";
            try {
                result = xToken["snippet"]["description"].ToString();
            } catch (Exception e) {
                Win.wn.log(e.ToString(), "ytapi", Win.LogType.Warning);
            }
            return result;
        }

        public string getDescription2() {
            string result = "";
            try {
                XName subName3 = XName.Get("group", "http://search.yahoo.com/mrss/");
                XName subName31 = XName.Get("description", "http://search.yahoo.com/mrss/");

                result = xEle.Element(subName3).Element(subName31).Value;
            } catch (Exception e) {
                Win.wn.log(e.ToString(), "ytapi", Win.LogType.Warning);
            }
            return result;
        }

        /// <summary>
        /// View count from the loaded statistics. A parse failure gives 0, except for overflow:
        /// Int32.Parse's overflow message contains "too large", and that case returns the fixed
        /// value 2147480000 instead.
        /// </summary>
        public int getViews() {
            int result = 0;
            try {
                string r = xToken["statistics"]["viewCount"].ToString();
                result = Int32.Parse(r);
            } catch (Exception e) {
                Win.wn.log(e.ToString(), "ytapi getviiew", Win.LogType.Warning);
                if (e.ToString().Contains("too large")) {
                    result = 2147480000;
                }
            }
            return result;
        }

        public int getViews2() {
            int result = 0;

            try {
                XName subName3 = XName.Get("statistics", "http://gdata.youtube.com/schemas/2007");
                XName subName31 = XName.Get("viewCount");

                result = Int32.Parse(xEle.Element(subName3).Attribute(subName31).Value);
            } catch (Exception e) {
                Win.wn.log(e.ToString(), "ytapi getviiew", Win.LogType.Warning);
                if (e.ToString().Contains("too large")) {
                    result = 2147480000;
                }
            }
            return result;
        }

        /// <summary>
        /// Errors are swallowed without logging. A missing likeCount or a value that does not parse
        /// gives 0.
        /// </summary>
        public int getLikes() {

            int result = 0;
            try {
                string r = xToken["statistics"]["likeCount"].ToString();
                result = Int32.Parse(r);
            } catch (Exception e) {
                
            }
            return result;
        }

        /// <summary>
        /// Reads the numRaters attribute of gd:rating as the like count.
        /// </summary>
        public int getLikes2() {

            int result = 0;

            try {
                XName subName3 = XName.Get("rating", "http://schemas.google.com/g/2005");
                XName subName31 = XName.Get("numRaters");

                result = Int32.Parse(xEle.Element(subName3).Attribute(subName31).Value);
            } catch (Exception e) {

            }
            return result;
        }

        public int getCommentsCount() {
            int result = 0;

            try {
                string r = xToken["statistics"]["commentCount"].ToString();
                result = Int32.Parse(r);
            } catch (Exception e) {

            }
            return result;
        }

        /// <summary>
        /// Reads countHint from the comments feedLink. 0 is returned when any element is missing.
        /// </summary>
        public int getCommentsCount2() {
            int result = 0;

            try {
                XName subName3 = XName.Get("comments", "http://schemas.google.com/g/2005");
                XName subName31 = XName.Get("feedLink", "http://schemas.google.com/g/2005");
                XName subName32 = XName.Get("countHint");
                result = Int32.Parse(xEle.Element(subName3).Element(subName31).Attribute(subName32).Value);
            } catch (Exception e) {

            }
            return result;
        }

        public string getUploadDate() {
            string result = "";

            try {
                result=xToken["snippet"]["publishedAt"].ToString();
            } catch (Exception e) {
                Win.wn.log(e.ToString(), "ytapi getuploaddate", Win.LogType.Warning);
            }
            return result;
        }

        public string getUploadDate2() {
            string result = "";

            XName subName4 = XName.Get("published", "http://www.w3.org/2005/Atom");
            try {
                result = xEle.Element(subName4).Value;
            } catch (Exception e) {
                Win.wn.log(e.ToString(), "ytapi getuploaddate", Win.LogType.Warning);
            }
            return result;
        }

        public string getCategory() {
            string result = "";
            try {
                result = xToken["snippet"]["categoryId"].ToString();
            } catch (Exception e) {
                Win.wn.log(e.ToString(), "ytapi getcategory", Win.LogType.Warning);
            }
            return result;
        }

        public string getCategory2() {
            string result = "";
            try {
                XName subName3 = XName.Get("group", "http://search.yahoo.com/mrss/");
                XName subName31 = XName.Get("category", "http://search.yahoo.com/mrss/");

                result = xEle.Element(subName3).Element(subName31).Value;
            } catch (Exception e) {
                Win.wn.log(e.ToString(), "ytapi getcategory", Win.LogType.Warning);
            }
            return result;
        }

        /// <summary>
        /// Always returns -1; no duration is read from either source.
        /// </summary>
        public int getDuration() {
           return -1;
        }

        public string getChannelName() {
            string result = "";
            try {
                result = xToken["snippet"]["channelTitle"].ToString();
            } catch (Exception e) {
                Win.wn.log(e.ToString(), "getchanelname",Win.LogType.Warning);
            }
            return result;
        }

        public string getChannelName2() {
            string result = "";
            try {
                XName subName1 = XName.Get("author", "http://www.w3.org/2005/Atom");
                XName subName11 = XName.Get("name", "http://www.w3.org/2005/Atom");
                result = xEle.Element(subName1).Element(subName11).Value;
            } catch (Exception e) {
                Win.wn.log(e.ToString(), "getchanelname", Win.LogType.Warning);
            }
            return result;
        }

        /// <summary>
        /// Makes an extra v3 request for the channel named by the loaded item's channelId. Overflow
        /// is handled the same way as in getViews.
        /// </summary>
        public int getSubscribersCount() {
            int result = 0;
            try {
                string id = xToken["snippet"]["channelId"].ToString();
                string url = "https://www.googleapis.com/youtube/v3/channels?part=statistics&id="+id+"&key="+ APIKEY;
           
                string res = dd.download(url);
                JObject x = (Newtonsoft.Json.Linq.JObject)Newtonsoft.Json.JsonConvert.DeserializeObject(res);
                // With several items, the last one's subscriberCount is kept.
                foreach (JToken itm in x["items"]) {
                    result = Int32.Parse(itm["statistics"]["subscriberCount"].ToString());
                }
            } catch (Exception e) {
                Win.wn.log(e.ToString(), "getscubscribers", Win.LogType.Warning);
                if (e.ToString().Contains("too large")) {
                    result = 2147480000;
                }
            }
            return result;
        }

        /// <summary>
        /// Follows the author uri of the loaded entry to its channel feed and reads subscriberCount
        /// from that document's statistics.
        /// </summary>
        public int getSubscribersCount2() {
            int result = 0;
            try {
                XName subName1 = XName.Get("author", "http://www.w3.org/2005/Atom");
                XName subName11 = XName.Get("uri", "http://www.w3.org/2005/Atom");

                // Replaces the shared downloader, so every later request from this instance uses
                // this new object.
                dd = new Misc.Download(15000);
                dd.Proxy = Win.wn.set.GetProxy();
                string res = dd.download(xEle.Element(subName1).Element(subName11).Value);
                XElement x = XElement.Parse(res);

                subName1 = XName.Get("statistics", "http://gdata.youtube.com/schemas/2007");
                subName11 = XName.Get("subscriberCount");

                result = Int32.Parse(x.Element(subName1).Attribute(subName11).Value);
            } catch (Exception e) {
                Win.wn.log(e.ToString(), "getscubscribers", Win.LogType.Warning);
                if (e.ToString().Contains("too large")) {
                    result = 2147480000;
                }
            }
            return result;
        }

        /// <summary>
        /// Scrapes the watch page for the videoId recorded by start or start2, and returns the
        /// keywords meta content in lowercase.
        /// </summary>
        public string getTags() {
            string result = "";
            try {
                string res = dd.download("http://www.youtube.com/watch?v=" + videoId);

                System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("<meta name=\"keywords\" content=\"(.*?)\"");
                // With no match, Groups[1].Value is "", so a page without the meta tag gives an
                // empty string rather than an error.
                result = regex.Match(res).Groups[1].Value.ToLower();
            } catch (Exception e) {
                Win.wn.log(e.ToString(), "gettags", Win.LogType.Warning);
            }
            return result;
        }
    }
}
