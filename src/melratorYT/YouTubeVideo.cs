/*
 * Builds and scores one YouTube video against a keyword. The ytVideo constructor pulls metadata
 * through ytAPI, counts exact keyword hits in the title, tags and description, asks
 * keywordDistance for partial-match counts, and loads related videos last. calculareMedieNota then
 * folds rank, age, the nota sub-scores and those counts into medieNota. oreDateTime turns either
 * upload-date string shape into elapsed hours or days, and relatedVid also uses it for views per
 * day. melratorKeyword gathers candidate keywords with deduplicated sources and phrases whose
 * repeats are merged by count. frazeDescriptie normalizes one sentence, and noteVideo and cTitle
 * only hold values.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using Multi_Lang_Blaster.Misc;
namespace Multi_Lang_Blaster.melratorYT
{
    [Serializable()]
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class ytVideo
    {
        /// <summary>
        /// Convert.ToDateTime parses with the current culture and throws on text it cannot read, so
        /// reading this property can fail where oreDateTime would just log.
        /// </summary>
        public DateTime UploadDate { get { return Convert.ToDateTime(uploadDate); } }
        /// <summary>
        /// Raw upload date as returned by ytAPI; oreDateTime accepts either "month/day/year
        /// hour:minute:" text or "year-month-dayThour:minute:" text, and both need a colon after
        /// the minutes.
        /// </summary>
        public string uploadDate;
        public string originalVideoIdForRelated = "";
        public string keyword = "";
        public string VideoId = "";
        public string title = "";
        public int keywordInTitle = 0;
        public string description = "";
        public int keywordInDescription = 0;
        public int descriptionLenght = 0;
        public string tags = "";
        public int keywordInTags = 0;
        public int viewsEachDay = 0;
        public int views = 0;
        public int likes = 0;
        public int comments = 0;
        public string channelName = "";
        public int channelSubscribers = 0;
        public string category = "";
        public string relatedVids = "";
        public bool weAreInRelated = false;
        public int rankPosition = 0;
        public int duration = 0;
        /// <summary>
        /// Filled by keywordDistance.Contains, while the matching Numar fields receive its out
        /// count.
        /// </summary>
        public string partialMatchTitle = "0";
        public string partialMatchDesc = "0";
        public string partialMatchTags = "0";
        public int partialMatchTitleNumar = 0;
        public int partialMatchDescNumar = 0;
        public int partialMatchTagsNumar = 0;
        /// <summary>
        /// Stays at 100 until calculareMedieNota overwrites it.
        /// </summary>
        public int medieNota = 100;
        public noteVideo nota = new noteVideo();
        public List<relatedVid> relatedVideos = new List<relatedVid>();
        public double hoursVechimeVideo = 0;
        /// <summary>
        /// The same list is handed to all three keywordDistance calls in the constructor.
        /// </summary>
        public List<melratorKeyword> posibleKeywords = new List<melratorKeyword>();
        public ytVideo()
        {
        }

        /// <summary>
        /// Any exception is logged by the outer catch, and fields assigned before the failure keep
        /// their values, so a half-filled object can result.
        /// </summary>
        public ytVideo(string vidID, string keyword, int rank, string originalVideoIdForRelated = "")
        {
            this.keyword = keyword;
            this.originalVideoIdForRelated = originalVideoIdForRelated;
            try
            {
                rankPosition = rank;
                VideoId = vidID;
                ytAPI api = new ytAPI();
                api.start(vidID);
                api.getThumbnail(vidID);
                title = api.getTitle();
                description = api.getDescription();
                tags = api.getTags();
                views = api.getViews();
                comments = api.getCommentsCount();
                uploadDate = api.getUploadDate();
                category = api.getCategory();
                duration = api.getDuration();
                likes = api.getLikes();
                channelName = api.getChannelName();
                channelSubscribers = api.getSubscribersCount();
                // Views divided by days since upload, truncated: 1000 views over 4.5 days gives
                // 222; an unreadable date makes oreDateTime return 9999999999, so the result is 0.
                viewsEachDay = (int)(views / oreDateTime(uploadDate, true));
                try
                {
                    try
                    {
                        // Regex.Escape makes characters such as '+' or '.' in the keyword match
                        // literally; Matches counts non-overlapping hits, so keyword "ab" in
                        // "ab,abc" gives 2.
                        if (tags.Contains(keyword))
                            keywordInTags = new Regex(Regex.Escape(keyword)).Matches(tags).Count;
                    }
                    catch (Exception) { }
                    try
                    {
                        // The title and the keyword are lowercased before matching, while tags and
                        // description are matched with their original case.
                        title = title.ToLower();
                        // The lowercased title is kept in the field, so the partial-match call and
                        // any later reader see it lowercased.
                        if (title.Contains(keyword.ToLower()))
                            keywordInTitle = new Regex(Regex.Escape(keyword.ToLower())).Matches(title).Count;
                    }
                    catch (Exception) { }
                    try
                    {
                        // Newlines and commas become spaces in the stored description before
                        // counting, so "red,blue" counts as two words.
                        description = description.Replace(Environment.NewLine, " ").Replace(",", " ");
                        if (description.Contains(keyword))
                            keywordInDescription = new Regex(Regex.Escape(keyword)).Matches(description).Count;
                        descriptionLenght = countWords(description);
                    }
                    catch (Exception) { }
                    keywordDistance kd = new keywordDistance();
                    // The three calls share the 0.65 threshold; only the tags call passes true for
                    // the boolean argument.
                    partialMatchTitle = kd.Contains(title, this.keyword, posibleKeywords, out partialMatchTitleNumar, false, 0.65);
                    partialMatchDesc = kd.Contains(description, this.keyword, posibleKeywords, out partialMatchDescNumar, false, 0.65);
                    partialMatchTags = kd.Contains(tags, this.keyword, posibleKeywords, out partialMatchTagsNumar, true, 0.65);
                    if (keywordInTitle > 0)
                    {
                        try
                        {
                            // Removes one unit per keyword word for each exact title hit: keyword
                            // "red car" found twice subtracts 2 × 2 = 4. Only the title count is
                            // adjusted this way.
                            partialMatchTitleNumar -= this.keyword.Split(' ').Length * keywordInTitle;
                        }
                        catch (Exception exc)
                        {
                            Win.wn.log(exc.ToString());
                        }
                    }
                }
                catch (Exception) { }
                // Last, so that a failing related feed loses none of the fields above.
                relatedVideos = api.relatedVideos(vidID);
            }
            catch (Exception exc)
            {
                Win.wn.log(exc.ToString(), "ytvideo", Win.LogType.Error);
            }

        }
        /// <summary>
        /// Counts runs of non-whitespace characters; an empty string gives 0, and a null string
        /// makes Regex.Matches throw ArgumentNullException.
        /// </summary>
        public static int countWords(string s)
        {
            MatchCollection collection = Regex.Matches(s, @"[\S]+");
            return collection.Count;
        }
        /// <summary>
        /// Worked example with no keyword matches: rank 3, video two years old, notaViews 20,
        /// notaLikes 10, notaCanal 15 gives 110 - 15 - 10 - 0 - 20 - 10 = 55. Each sub-score is
        /// subtracted from 20, so it acts as a mark out of 20 here.
        /// </summary>
        public void calculareMedieNota()
        {


            //110-5(rankpos)-10 (daca are vechime mai mare de 1an) - 5(20-notaviews) - 2 (20-notalikes) - 2(20-notacanal) + 10*partialMatchTitleNumar + 10*partialMatchTagsNumar +
            // 5*partialMatchDescNumar + 10*keywordInTitle + 10*keywordInTags 
            // + 5 * keywordInDescription
            medieNota = 110;
            medieNota -= (5 * rankPosition);
            // Age in hours; an unreadable date yields 9999999999, so it always gets the one-year
            // penalty below.
            double vechime = oreDateTime(uploadDate);
            if (vechime > 365 * 24)
            {
                medieNota -= 10;
            }
            medieNota -= 5 * (20 - nota.notaViews);
            medieNota -= 2 * (20 - nota.notaLikes);
            medieNota -= 2 * (20 - nota.notaCanal);
            medieNota += 10 * partialMatchTitleNumar;
            medieNota += 10 * partialMatchTagsNumar;
            medieNota += 5 * partialMatchDescNumar;

            medieNota += 10 * keywordInTitle;
            medieNota += 10 * keywordInTags;
            medieNota += 5 * keywordInDescription;

        }
        /// <summary>
        /// Returns hours (or days when returnDays is true) from the given timestamp to
        /// DateTime.Now. A '/' selects the month/day/year form, anything else the dash-and-T form.
        /// On a parse failure it logs and returns 9999999999. A null string throws before either
        /// branch is chosen.
        /// </summary>
        public static double oreDateTime(string data, bool returnDays = false)
        {
            double valoare = 9999999999;
            if (data.Contains("/"))
            {
                int an = 0;
                int luna = 0;
                int zi = 0;
                int ora = 0;
                int minut = 0;
                try
                {

                    // For "3/14/2020 5:07:09 PM" the groups are 3, 14, 2020, 5 and 07; everything
                    // after the second colon, such as seconds or an AM/PM marker, is not read.
                    Regex reg = new Regex(@"(.*?)\/(.*?)\/(.*?) (.*?)\:(.*?)\:");
                    luna = int.Parse(reg.Match(data).Groups[1].Value);
                    zi = int.Parse(reg.Match(data).Groups[2].Value);
                    an = int.Parse(reg.Match(data).Groups[3].Value);
                    ora = int.Parse(reg.Match(data).Groups[4].Value);
                    minut = int.Parse(reg.Match(data).Groups[5].Value);
                    // An out-of-range value such as month 13 throws here and is caught below,
                    // leaving the 9999999999 result.
                    DateTime data1 = new DateTime(an, luna, zi, ora, minut, 0, 0);
                    TimeSpan difference = DateTime.Now.Subtract(data1);
                    if (returnDays)
                    {
                        valoare = difference.TotalDays;
                    }
                    else
                    {
                        valoare = difference.TotalHours;
                    }
                }
                catch (Exception exc)
                {
                    Win.wn.log("data " + data);
                    // Logs the parts parsed so far; any still at 0 show where parsing stopped.
                    Win.wn.log("data " + an + " " + luna + " " + zi + " " + ora + " " + minut);
                    Win.wn.log(exc.ToString(), "ytvideo in oredatetime", Win.LogType.Error);
                }
            }
            else
            {
                try
                {
                    // For "2020-03-14T17:07:09Z" the groups are 2020, 03, 14, 17 and 07; seconds
                    // and the zone suffix are ignored and the time is treated as local.
                    Regex reg = new Regex(@"(.*?)\-(.*?)\-(.*?)T(.*?)\:(.*?)\:");
                    int an = int.Parse(reg.Match(data).Groups[1].Value);
                    int luna = int.Parse(reg.Match(data).Groups[2].Value);
                    int zi = int.Parse(reg.Match(data).Groups[3].Value);
                    int ora = int.Parse(reg.Match(data).Groups[4].Value);
                    int minut = int.Parse(reg.Match(data).Groups[5].Value);
                    DateTime data1 = new DateTime(an, luna, zi, ora, minut, 0, 0);
                    TimeSpan difference = DateTime.Now.Subtract(data1);
                    if (returnDays)
                    {
                        valoare = difference.TotalDays;
                    }
                    else
                    {
                        valoare = difference.TotalHours;
                    }
                }
                catch (Exception exc)
                {
                    Win.wn.log(exc.ToString(), "ytvideo in oredatetime", Win.LogType.Error);
                }
            }
            return valoare;
        }

    }
    /// <summary>
    /// Light record of one related video; equality uses only videoId, so List.Contains and IndexOf
    /// treat two entries with the same id as the same video.
    /// </summary>
    [Serializable()]
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class relatedVid : IEquatable<relatedVid>
    {

        public string videoId = "";
        public string title = "";
        public string authorName = "";
        public int views = 0;
        public int viewsEachDay = 0;
        public relatedVid()
        {
        }
        public relatedVid(string videoId, string title, string author, int views, string data)
        {
            this.videoId = videoId;
            this.title = title;
            this.authorName = author;
            this.views = views;
            // Same views-per-day rule as ytVideo: views over days since upload, truncated, and 0
            // when the date cannot be read.
            this.viewsEachDay = (int)(this.views / ytVideo.oreDateTime(data, true));
        }
        public bool Equals(relatedVid other)
        {
            try
            {
                // A null argument throws here and is caught, giving false.
                return videoId == other.videoId;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Sub-scores for one video; only notaViews, notaLikes and notaCanal are read in this file, by
    /// calculareMedieNota.
    /// </summary>
    [Serializable()]
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class noteVideo
    {
        public int notaViews = 0;

        public int notaLikes = 0;

        public int notaComments = 0;
        public int notaCanal = 0;
        public int notaTitlu = 0;

        public int notaDescriptie = 0;
        public int notaTags = 0;

        public int notaVideoDurata = 0;
        public int notaVechime = 0;

        public noteVideo()
        {
        }
    }

    [Serializable()]
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class frazeDescriptie
    {
        public bool justkeyword = false;
        public string keyword = "";
        private string fraza = "";
        public bool used = false;
        /// <summary>
        /// Setting trims the text, capitalizes its first character and appends ". " unless it
        /// already ends in '.', '!' or '?': "  great video" becomes "Great video. ". A null value
        /// throws on Trim.
        /// </summary>
        public string Fraza
        {
            set
            {
                fraza = value;
                fraza = fraza.Trim();
                fraza = FirstCharToUpper(fraza);
                if (fraza.EndsWith(".") || fraza.EndsWith("!") || fraza.EndsWith("?"))
                {

                }
                else
                {
                    fraza += ". ";
                }
            }
            get
            {
                return fraza;
            }
        }
        /// <summary>
        /// Text for display: a keyword-only entry shows the keyword behind a label, any other shows
        /// the stored phrase.
        /// </summary>
        public string DisplayFraza
        {
            get
            {
                if (justkeyword)
                {
                    return "    Keyword: " + keyword;
                }
                else
                    return fraza;
            }
        }
        /// <summary>
        /// Upper-cases only the first character using the current culture and leaves the rest
        /// unchanged; null or empty input is returned as is.
        /// </summary>
        public static string FirstCharToUpper(string input)
        {
            if (String.IsNullOrEmpty(input))
                return input;
            return input.First().ToString().ToUpper() + String.Join("", input.Skip(1));
        }
        public frazeDescriptie()
        {
        }
        /// <summary>
        /// Writes the private field directly, so text given here skips the trimming, capitalizing
        /// and punctuation the Fraza setter applies.
        /// </summary>
        public frazeDescriptie(string keyword, string fraza, bool justkeyword = false)
        {
            this.justkeyword = justkeyword;
            this.keyword = keyword;
            this.fraza = fraza;
        }
    }

    [Serializable()]
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class melratorKeyword : IEquatable<melratorKeyword>
    {
        /// <summary>
        /// Excluded from XML serialization, so after a save and reload it is back to false.
        /// </summary>
        [XmlIgnore]
        public bool Checked = false;
        public enum SourceType
        {
            None,
            FromCompetitors,
            FromLongTailCompetitors,
            FromYouTubeSearchSuggestion,
            FromGoogleSearchSuggestion,
            FromTags
        }
        public int occurance = 0;
        public string keyword = "";
        public List<SourceType> source = new List<SourceType>();
        public double percent = 0;
        public int nota = 0;
        public List<melratorFraza> fraze = new List<melratorFraza>();
        public int competiton = -1;
        /// <summary>
        /// Joins the source labels in insertion order, each with a leading space and a trailing
        /// comma, then drops the final comma: [FromTags, FromCompetitors] gives " from Tags, from
        /// competitors". None adds nothing, and an empty list gives "".
        /// </summary>
        public string Source
        {
            get
            {
                string a = "";
                foreach (SourceType s in source)
                {
                    if (s == SourceType.FromCompetitors)
                    {
                        a += " from competitors,";
                    }
                    else if (s == SourceType.FromGoogleSearchSuggestion)
                    {
                        a += " from Google suggestions,";
                    }
                    else if (s == SourceType.FromLongTailCompetitors)
                    {
                        a += " from longtail competitors,";
                    }
                    else if (s == SourceType.FromYouTubeSearchSuggestion)
                    {
                        a += " from YouTube suggestions,";
                    }
                    else if (s == SourceType.FromTags)
                    {
                        a += " from Tags,";
                    }
                }
                if (a.Length > 0)
                    a = a.Substring(0, a.Length - 1);
                return a;
            }
        }
        public string fraza
        {
            get
            {
                string ret = "";
                // Reading this property also reorders fraze in place, ascending by occurance;
                // OrderBy is stable, so equal counts keep their prior order.
                List<melratorFraza> ordered = fraze.OrderBy(x => x.occurance).ToList(); //in cazul asta la final vor ramane in lista cele cu maximul de aparitii 0 1 2 cam asa ceva
                fraze = ordered;
                try
                {
                    foreach (melratorFraza frazes in fraze)
                    {
                        // Each phrase is written as "<>" + text + "---->" + count + "-->" +
                        // notaGoogle, one after another with no separator.
                        ret += "<>" + frazes.Fraza + "---->" + frazes.occurance + "-->" + frazes.notaGoogle;
                    }
                }
                catch (Exception)
                {
                }
                return ret;
            }
        }
        public melratorKeyword()
        {
        }
        public melratorKeyword(string keyword)
        {
            // HTML entities are decoded before storing, so "&amp;" becomes "&" and equality
            // compares the decoded text.
            this.keyword = System.Web.HttpUtility.HtmlDecode(keyword);
            this.occurance = 0;
        }
        /// <summary>
        /// Adds a source only once; the first-seen order is what Source displays.
        /// </summary>
        public void addSource(SourceType tip)
        {
            if (!source.Contains(tip))
            {
                source.Add(tip);
            }
        }
        public void addSource(List<SourceType> tipLista)
        {
            foreach (SourceType tip in tipLista)
            {
                addSource(tip);
            }
        }
        /// <summary>
        /// Matching relies on melratorFraza's own equality; a phrase already present gets its count
        /// raised by one, a new one is added with whatever count its constructor sets.
        /// </summary>
        public void addFraza(string fraza)
        {
            melratorFraza sf = new melratorFraza(fraza);
            if (fraze.Contains(sf))
            {
                int index = fraze.IndexOf(sf);
                fraze[index].occurance++;//adaugam inca o aparitie
            }
            else
            {
                fraze.Add(sf);
            }
        }
        /// <summary>
        /// Merges another list by adding each phrase's occurance to an existing equal entry, so
        /// counts 2 and 3 become 5; unmatched phrases are appended.
        /// </summary>
        public void addFraza(List<melratorFraza> listaFraze)
        {
            foreach (melratorFraza sf in listaFraze)
            {
                if (fraze.Contains(sf))
                {
                    int index = fraze.IndexOf(sf);
                    fraze[index].occurance = fraze[index].occurance + sf.occurance;
                }
                else
                {
                    fraze.Add(sf);
                }
            }
        }
        /// <summary>
        /// Exact, case-sensitive comparison of the keyword text; a null argument is caught and
        /// gives false.
        /// </summary>
        public bool Equals(melratorKeyword other)
        {
            try
            {
                return keyword == other.keyword;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
    /// <summary>
    /// Holds one title string, with a parameterless constructor for serialization and one that sets
    /// the title.
    /// </summary>
    [Serializable()]
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class cTitle
    {
        public string title = "";
        public cTitle()
        {
        }
        public cTitle(string tit)
        {
            title = tit;
        }
    }
}
