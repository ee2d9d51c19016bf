/*
 * Collects competitor videos for a search keyword and turns them into popular tags, scored keyword
 * suggestions, per-video rank scores and a few averages. start clears per-run state and then calls
 * gatherCompetitors, mostPopulareTags, suggestedKeywords, calculareNote and calculMedii in that
 * order. Each later step reads lists the earlier ones filled: listaCompetitors, posibleTags and
 * posibleKeywords. generateTitleDescriptionTags then builds a title, a spun description and a tag
 * line from those lists, and generateCaptions turns lista_fraze, filled by getDescriptionList,
 * into timed caption blocks. Save and Load keep the instance as XML under the selected campaign's
 * data folder, and many steps log exceptions rather than throw them.
 */
using Multi_Lang_Blaster.melratorYT;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Serialization;
using System.IO;
using Multi_Lang_Blaster.Misc;
using System.Web;

namespace Multi_Lang_Blaster
{
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class ytAnalyze
    {
        /// <summary>
        /// Progress messages go out through eChangeStatus; every raise checks it for null first, so
        /// no subscriber is required.
        /// </summary>
        public delegate void ChangeStatus(string status);
        public event ChangeStatus eChangeStatus;

        /// <summary>
        /// Worker threads in functieThread fill this under a lock on the list itself, so entries
        /// are in completion order, not rank order; rank is kept on each ytVideo instead.
        /// </summary>
        List<ytVideo> listaCompetitors = new List<ytVideo>();

        /// <summary>
        /// The averages are kept as the ToString of ints and written only by calculMedii, each one
        /// only when its own part of that method succeeds.
        /// </summary>
        public string medieViews = "";
        public string medieLikes = "";
        public string medieComments = "";
        public string medieDurata = "";
        public string medieSubscribers = "";
        /// <summary>
        /// Built by suggestedKeywords as the keyword count, a space, then ", keyword" for each
        /// entry, so two keywords a and b give "2 , a, b".
        /// </summary>
        public string suggestedKeywordIdeas = "";
        /// <summary>
        /// mostPopulareTags appends ", tag" for each tag, so the text starts with a comma; start
        /// empties it because it is only ever appended to.
        /// </summary>
        public string suggestedTags = "";
        public string longTailKeywordsSuggestedAll = "";

        /// <summary>
        /// Checked between search pages in gatherCompetitors and between passes and after each
        /// Google scrape in generateDescription; it ends those loops early but does not interrupt a
        /// running worker thread.
        /// </summary>
        public bool stop = false;

        #region vars

        /// <summary>
        /// Candidate titles appended by generateTitle; its what_title argument indexes into this
        /// list.
        /// </summary>
        public List<cTitle> titles = new List<cTitle>();

        /// <summary>
        /// Filled by getDescriptionList and read by generateCaptions, one caption block per entry.
        /// </summary>
        public List<frazeDescriptie> lista_fraze = new List<frazeDescriptie>();

        /// <summary>
        /// The merged keyword suggestions; suggestedKeywords leaves them sorted by nota with the
        /// highest first.
        /// </summary>
        public List<melratorKeyword> posibleKeywords = new List<melratorKeyword>();
        /// <summary>
        /// Distinct tags from all competitors with their counts, left sorted by occurance with the
        /// most frequent first.
        /// </summary>
        public List<melratorKeyword> posibleTags = new List<melratorKeyword>();


        /// <summary>
        /// Position in the sorted competitor list where generateTitle resumes. start resets it but
        /// generateTitleDescriptionTags does not, so a second generation adds no titles and returns
        /// titles[0] again.
        /// </summary>
        public int indexGetNextTitle = 0;

        /// <summary>
        /// Which phrase of each keyword generateDescription uses; it rises by one per pass and is
        /// reset to 0 before each description is generated.
        /// </summary>
        public int indexGetNextDescription = 0;




        /// <summary>
        /// A phrase is appended only while the description plus that phrase stays under this many
        /// characters.
        /// </summary>
        public int maxDescriptionLegth = 3000;

        /// <summary>
        /// A "keyword - competitor title" candidate is kept only when it is strictly shorter than
        /// this.
        /// </summary>
        public int maxTitleLength = 100;

        #endregion

        /// <summary>
        /// One slot per worker thread, true meaning free. The gathering loop sets a slot false
        /// before starting a thread and functieThread sets it back to true.
        /// </summary>
        public List<bool> done = new List<bool>();

        /// <summary>
        /// Upper bound on videos fetched at the same time; gatherCompetitors sizes done to this
        /// value.
        /// </summary>
        public int maxThreads = 20;


        /// <summary>
        /// The most recent generated output, set by generateTitleDescriptionTags and emptied by
        /// start.
        /// </summary>
        public string title = "";
        public string description = "";
        public string tags = "";

        /// <summary>
        /// Holds the ytAPI error text copied after gathering.
        /// </summary>
        public string error = "";

        /// <summary>
        /// Load relies on this: XmlSerializer needs a public parameterless constructor to recreate
        /// the object.
        /// </summary>
        public ytAnalyze()
        {

        }

        public List<ytVideo> start(string keyword, string videoId, int maxResults, bool getSearches = false)
        {
            // Clearing first keeps results from an earlier run on the same instance from mixing
            // in. The averages are not cleared.
            suggestedTags = "";
            titles.Clear();
            lista_fraze.Clear();
            posibleKeywords.Clear();
            posibleTags.Clear();
            listaCompetitors.Clear();
            title = "";
            description = "";
            tags = "";
            error = "";
            indexGetNextDescription = 0;
            indexGetNextTitle = 0;

            try
            {
                // Has to run first, because every step below reads listaCompetitors.
                gatherCompetitors(keyword, videoId, maxResults);

                // Runs before suggestedKeywords because that method merges this.posibleTags into
                // the keyword suggestions.
                mostPopulareTags(listaCompetitors);
                suggestedKeywords(keyword, listaCompetitors);

                // Gives each video its rank positions; calculMedii does not depend on these ranks.
                calculareNote();
                calculMedii();
                // Both paths return the list, so after an exception the caller gets whatever was
                // gathered before the failure.
                return listaCompetitors;
            }
            catch (Exception ex)
            {
                Win.wn.log(ex.ToString(), "", Win.LogType.Information);
            }

            return listaCompetitors;
        }

        /// <summary>
        /// Downloads the search results page for the keyword as given, with no URL encoding. It
        /// saves the raw response for inspection and reads the result count shown after the
        /// num-results marker.
        /// </summary>
        int getCompetitiorsForKeyword(string keyword)
        {
            Download appDownloader = new Download(15000);

            string rsp = appDownloader.download("https://www.youtube.com/results?search_query=" + keyword);

            int noResults = -1;
            try
            {




                try
                {
                    // A missing logs folder or a failed write is ignored, so the parse below still
                    // runs.
                    System.IO.File.WriteAllText("logs/getcompetitors.txt", rsp + "----\r\n\r\n" + appDownloader.Error + "----");
                }
                catch (Exception ex) { }

                // Takes the text between the first '>' and the next '<' after the marker and drops
                // commas and dots; the loop below then keeps only digits, so "About 1,234 results"
                // gives "1234".
                string no_res = Regex.Match(rsp, @"num\-results.*?\>(.*?)\<", RegexOptions.Singleline).Groups[1].Value.Replace(",", "").Replace(".", "");
                string nrres = "";
                for (int i = 0; i < no_res.Length; i++)
                    if (char.IsDigit(no_res[i]))
                        nrres += no_res[i].ToString();

                // TryParse sets noResults to 0 when no digits were found, so -1 is returned only
                // when an exception is thrown before this line.
                int.TryParse(nrres, out noResults);

            }
            catch (Exception ex) { }

            return noResults;
        }

       

        /// <summary>
        /// Builds up to a few text lines "title by author id" from the related videos of all
        /// competitors. Only related videos whose titles share a piece of the keyword are kept, and
        /// duplicates are dropped through relatedVid equality.
        /// </summary>
        string relatedVideos(string keyword, int howMany = 4)
        {
            string relatedVids = "";
            int maxHowMany = 0;

            List<relatedVid> mergedList = new List<relatedVid>();
            foreach (ytVideo vid in listaCompetitors)
            {
                foreach (relatedVid rel_vid in vid.relatedVideos)
                {
                    if (!mergedList.Contains(rel_vid))
                        if (analizaTitluPtRelated(keyword, rel_vid.title))
                        {


                            mergedList.Add(rel_vid);
                        }
                }
            }

            // Ascending order, so related videos with the fewest viewsEachDay come first.
            var sortedList = (from relVid in mergedList
                              orderby relVid.viewsEachDay
                              select relVid).ToList();

            mergedList = sortedList;

            foreach (relatedVid rel_vid in mergedList)
            {
                maxHowMany++;
                relatedVids += rel_vid.title + " by " + rel_vid.authorName + " " + rel_vid.videoId + "\r\n";
                // The counter is checked after the line is added: with howMany 4 the fifth line
                // makes it 5 and breaks, so up to five lines are returned.
                if (maxHowMany > howMany)
                    break;
            }

            return relatedVids;
        }

       

        /// <summary>
        /// True when any piece from melratorSplit of the lowercased keyword appears anywhere in the
        /// lowercased title. It is a substring test, so the piece "car" also matches "cartoon".
        /// </summary>
        bool analizaTitluPtRelated(string keyword, string titlu)
        {
            bool found = false;

            keyword = keyword.ToLower();
            titlu = titlu.ToLower();
            string[] keywordsplit = keywordDistance.melratorSplit(keyword, 1);
            for (int i = 0; i < keywordsplit.Length; i++)
            {
                if (titlu.Contains(keywordsplit[i]))
                {
                    found = true;
                    break;
                }
            }

            return found;
        }




        // adds an instance of ytVideo in listaCompetitors
        private void gatherCompetitors(string keyword, string videoId, int maxResults)
        {
            Win.wn.log("gathering competitors " + keyword, "", Win.LogType.Information);
            if (eChangeStatus!=null)this.eChangeStatus("Gathering competitors");
            try
            {
                int videosSeen = 0;

                // A fresh list of maxThreads true slots, so every slot starts free for this run.
                done = new List<bool>();

                for (int i = 0; i < maxThreads; i++)
                {
                    done.Add(true);
                }


                





                // token carries the next-page marker: the empty start value asks for the first
                // page, and each searchQuery call overwrites it with the marker for the following
                // page.
                ytAPI api = new ytAPI();
                string token = "";
                int step = 20;
                // The loop runs at most 10 pages (i = 1, 21, ... 181), each asking for the page
                // after the previous one.
                for (int i = 1; i < 200; i += step)
                {
                    List<string> lista = api.searchQuery(keyword, out token, step, token);
                    for (int z = 0; z < lista.Count(); z++)
                    {
                        videosSeen++;
                        int ind = -1;
                        // Polls every 300 ms until some slot is free, which caps concurrent
                        // fetches at maxThreads.
                        while ((ind = WhatThread(done)) == -1)
                        {
                            Thread.Sleep(300);
                        }
                        // Marked busy before the thread starts, so the next WhatThread call cannot
                        // hand out the same slot.
                        done[ind] = false;
                        // rank, ii and ind are fresh locals in each iteration, so every lambda
                        // captures its own values. rank counts across pages: the first video of
                        // the second page is 21.
                        int rank = videosSeen;
                        int ii = z;
                        Thread t = new Thread(new ThreadStart(() => functieThread(lista[ii], keyword, rank, ind)));
                        // Background threads do not keep the process alive if the application
                        // exits during a fetch.
                        t.IsBackground = true;
                        t.Start();
                    }
                    // Waits until the whole page is processed before deciding whether to ask for
                    // the next one.
                    while (!FinishedThreads(done))
                        Thread.Sleep(300);

                    // An empty token means there is no further page.
                    if (stop || token == "")
                        break;
                    // Pages are fetched until they cover maxResults: 20 takes one page, 40 two.
                    if (i + step > maxResults)
                        break;
                }

                // Copied only when the loop finishes without an exception.
                error = api.error;
            }
            catch (Exception ex)
            {
                Win.wn.log(ex.ToString(), "gathrecompetitors", Win.LogType.Error);
            }
        }
        /// <summary>
        /// Shuffles in place: n walks down from Count-1 to 1 and position n swaps with index k
        /// drawn from Next(0, n + 1), using a new CryptoRandom for every swap.
        /// </summary>
        public static void Shuffle<T>(IList<T> list)
        {
            int n = list.Count;
            while (n > 1)
            {
                n--;
                int k = new CryptoRandom().Next(0, n + 1);
                T value = list[k];
                list[k] = list[n];
                list[n] = value;
            }
        }

        /// <summary>
        /// Merges keyword candidates from each competitor, then from the popular tags, then from
        /// YouTube autocomplete for the exact keyword. It scores the merged list and sorts it.
        /// Merge order matters: the first copy of a keyword is kept, and later duplicates only
        /// raise its occurance and add phrases and sources.
        /// </summary>
        private void suggestedKeywords(string keyword, List<ytVideo> lista)
        {
            try
            {
                if (eChangeStatus != null)
                    this.eChangeStatus("Analyzing suggested keywords");


                int nr = 0;

                foreach (ytVideo vid in lista)
                {
                    nr++;
                    if (eChangeStatus != null)
                        this.eChangeStatus("Suggested keywords " + nr + "/" + lista.Count);

                    addKeywordsToSuggestionList(vid.posibleKeywords);
                }

                addKeywordsToSuggestionList(this.posibleTags);

                // exactmatch true with recursiv left false queries autocomplete for the bare
                // keyword only, with no appended letters.
                List<melratorKeyword> ytSearchSuggestions = getYTSearchSuggestions(keyword, true);
                addKeywordsToSuggestionList(ytSearchSuggestions);

                // Scoring has to follow all merges, because occurance, sources and phrase counts
                // feed the score.
                calculareNotaKeywords(keyword);

                // OrderBy is stable and Reverse then flips the list, so scores run high to low and
                // keywords with equal scores come out in reverse merge order.
                var sortedList = (from kwd in posibleKeywords
                                  orderby kwd.nota
                                  select kwd).ToList();
                posibleKeywords = sortedList;
                posibleKeywords.Reverse();

                // Rebuilt from scratch on each call, unlike suggestedTags, which is appended to.
                suggestedKeywordIdeas = posibleKeywords.Count.ToString() + " ";
                foreach (melratorKeyword kwd in posibleKeywords)
                {
                    suggestedKeywordIdeas += ", " + kwd.keyword;
                }


            }
            catch (Exception ex)
            {
                Win.wn.log(ex.ToString(), "suggestedKeywords", Win.LogType.Error);
            }
        }

        /// <summary>
        /// Counts how often each comma-separated tag appears across competitors. Duplicates are
        /// found through the melratorKeyword equality used by Contains.
        /// </summary>
        private void mostPopulareTags(List<ytVideo> lista)
        {
            if (eChangeStatus != null)
                this.eChangeStatus("Finding popular tags");

            int nr = 0;
            {
                foreach (ytVideo vid in lista)
                {
                    // An empty tags string still splits into one empty entry, which is counted
                    // like any other tag.
                    string[] tags = vid.tags.Split(',');
                    for (int i = 0; i < tags.Length; i++)
                    {
                        // nr counts tags, not videos, so the status can run past the total: three
                        // videos with five tags each reach "15/3".
                        nr++;
                        if (eChangeStatus != null)
                            this.eChangeStatus("Popular tags " + nr + "/" + lista.Count);

                        // Every tag is marked with the FromTags source; calculareNotaKeywords
                        // later gives that source a bonus.
                        melratorKeyword tmp = new melratorKeyword(tags[i].Trim());
                        tmp.addSource(melratorKeyword.SourceType.FromTags);
                        // Tags containing "..." are skipped entirely.
                        if (!tmp.keyword.Contains("..."))
                        {
                            // Contains and IndexOf rely on melratorKeyword equality. A repeat
                            // raises the stored entry's count, while a new tag is kept as the
                            // first instance seen.
                            if (posibleTags.Contains(tmp))
                            {
                                posibleTags[posibleTags.IndexOf(tmp)].occurance++;
                            }
                            else
                            {
                                posibleTags.Add(tmp);
                            }
                        }


                    }
                }
            }

            // Sorted by descending occurance, so the most popular tags come first both in
            // suggestedTags and in generateTags.
            var sortedTags = (from t in posibleTags
                              orderby t.occurance descending
                              select t).ToList();
            posibleTags = sortedTags;

            foreach (melratorKeyword t in posibleTags)
            {
                // Built in sorted order, so the string lists the most frequent tags first.
                this.suggestedTags += ", " + t.keyword;
            }
        }

        #region generareTitle / Description / Tags

        /// <summary>
        /// Needs start to have filled the competitor, keyword and tag lists. It returns title,
        /// description and tags separated by blank lines, and also stores each of them in the
        /// matching field. includeRelated appends related-video lines to the description.
        /// </summary>
        public string generateTitleDescriptionTags(string keyword, bool includeRelated = false, bool getFromGoogle = false)
        {
            string holder = "";

            // Resets the phrase index so each call's three passes start again from phrase 0 of
            // every keyword.
            indexGetNextDescription = 0;

            // Always asks for the first collected title.
            title = generateTitle(keyword, 0);

            description = generateDescription(keyword, getFromGoogle);
            tags = generateTags(keyword);



            if (includeRelated)
            {
                // Related lines go after the spun description, so their text is not passed through
                // nested.
                description = description + " \r\n" + relatedVideos(keyword, 4);
            }
            holder += title;
            holder += "\r\n\r\n";
            holder += description;
            holder += "\r\n\r\n";
            holder += tags;
            holder += "\r\n\r\n";
            return holder;
        }


        /// <summary>
        /// Sorts competitors by partialMatchTitleNumar, highest first, and prefixes each title with
        /// the keyword. Every result shorter than maxTitleLength is added to titles, starting from
        /// indexGetNextTitle. When no title fits, titles[what_title] is out of range; the catch
        /// then returns the keyword, two spaces, the current year and the unpadded month.
        /// </summary>
        private string generateTitle(string keyword, int what_title = 0)
        {
            if (eChangeStatus != null)
                this.eChangeStatus("Generating title");
            try
            {

                // This local hides the title field; only the caller writes the field.
                string title = "";
                List<ytVideo> lista = (from vid in listaCompetitors
                                       orderby vid.partialMatchTitleNumar
                                       select vid).ToList();

                lista.Reverse();


                // Resuming from indexGetNextTitle keeps repeat calls from adding the same titles
                // again, though the list is sorted anew each time.
                while (indexGetNextTitle < lista.Count)
                {

                    if ((keyword + " - " + lista[indexGetNextTitle].title).Length < this.maxTitleLength)
                    {
                        title = keyword + " - " + lista[indexGetNextTitle].title;

                        titles.Add(new cTitle(title));
                    }

                    indexGetNextTitle++;
                }




                return titles[what_title].title;
            }
            catch (Exception ex)
            {
                Win.wn.log(ex.ToString(), "GenerateTitle", Win.LogType.Error);
                return keyword + " -  " + DateTime.Now.Year + " - " + DateTime.Now.Month;
            }
        }

        /// <summary>
        /// For each keyword, from highest score down, adds a header entry, the keyword itself
        /// marked true, and then every phrase more than 10 characters longer than the keyword,
        /// longest first. For "dog food" (8 characters) a phrase needs at least 19. The list is
        /// appended to, not cleared, so repeated calls repeat entries until start clears it.
        /// </summary>
        public void getDescriptionList()
        {
            if (eChangeStatus != null)
                this.eChangeStatus("Generating descr");

            List<melratorKeyword> keywordsSorted = (from k in posibleKeywords
                                               orderby k.nota
                                               select k).ToList();
            keywordsSorted.Reverse();

            foreach (melratorKeyword keyw in keywordsSorted)
            {
                List<melratorFraza> sortedFraze = (from e in keyw.fraze
                                             orderby e.Fraza.Length
                                             select e).ToList();
                sortedFraze.Reverse();

                bool added = false;
                lista_fraze.Add(new frazeDescriptie(keyw.keyword, keyw.keyword, true));
                foreach (melratorFraza fraza in sortedFraze)
                {
                    if (fraza.Fraza.Length > keyw.keyword.Length + 10)
                    {
                        added = true;
                        lista_fraze.Add(new frazeDescriptie(keyw.keyword, fraza.Fraza, false));
                    }


                }
                // The header is still the last entry here, since nothing was added after it, so
                // this drops a header whose keyword had no long phrase.
                if (!added)
                    lista_fraze.RemoveAt(lista_fraze.Count - 1);
            }

        }

        /// <summary>
        /// Builds "keyword - " followed by up to three passes over the keywords, taking phrase 0, 1
        /// and 2 of each in turn. Each phrase is used at most once and is followed by a choice
        /// group that nested later resolves. With getFromGoogle set, keywords that have no phrases
        /// can first get phrases scraped from Google.
        /// </summary>
        private string generateDescription(string keyword, bool getFromGoogle)
        {
            if (eChangeStatus != null)
                this.eChangeStatus("Generating descr");


            List<string> frazele_folosite = new List<string>();
            string descriere = keyword + " - ";
            // One downloader with the configured proxy is shared by all Google scrapes in this
            // call.
            Download download = new Download(15000);
            download.Proxy = Win.wn.set.GetProxy();
            for (int pass = 0; pass < 3; pass++)
            {
                if (stop)
                    break;

                for (int i = 0; i < posibleKeywords.Count; i++)
                {
                    try
                    {
                        #region get text from google

                        int indexInside = indexGetNextDescription;
                        // Falls back to phrase 0 when the keyword has too few phrases: with two
                        // phrases, the third pass asks for index 2 and gets 0.
                        if (indexInside + 1 > posibleKeywords[i].fraze.Count)
                        {
                            indexInside = 0;
                        }
                        // A keyword with no phrases and getFromGoogle off makes fraze[0] below
                        // throw; the catch logs it and the loop moves on to the next keyword.
                        if (posibleKeywords[i].fraze.Count < 1 & getFromGoogle)
                        {
                            // Only keywords scoring above 20, or containing a CJK ideograph, are
                            // worth a Google scrape.
                            if (posibleKeywords[i].nota > 20 || posibleKeywords[i].keyword.Any(x => IsChinese(x)))
                            {
                                if (eChangeStatus != null)
                                    this.eChangeStatus("Google phrases " + (i + 1));
                                List<melratorFraza> listaExtraFraze = getGooglePhrases(posibleKeywords[i].keyword, download);
                                posibleKeywords[i].addFraza(listaExtraFraze);
                                // Ends only the loop over keywords; the pass loop checks stop
                                // again before its next pass.
                                if (stop)
                                    break;
                            }

                            if (posibleKeywords[i].fraze.Count < 1)
                            {
                                // The keyword becomes its own phrase, which the equality check
                                // below then skips, so such a keyword adds no text but no longer
                                // throws.
                                posibleKeywords[i].addFraza(posibleKeywords[i].keyword);
                            }
                        }
                        #endregion
                        string frazaDeInclus = posibleKeywords[i].fraze[indexInside].Fraza;
                        if (posibleKeywords[i].keyword != frazaDeInclus)
                        {
                            // gasit stays true only when this phrase has not been used yet in this
                            // description.
                            bool gasit = true;
                            foreach (string frazaFolosita in frazele_folosite)
                            {
                                if (frazaFolosita == frazaDeInclus)
                                {
                                    gasit = false;
                                    break;
                                }
                            }
                            if (gasit)
                            {
                                // Only the phrase length is checked here; the choice markup
                                // appended after it is not counted, so the text can pass the
                                // limit, which the check below catches.
                                if ((descriere + frazaDeInclus).Length < maxDescriptionLegth)
                                {
                                    if (Win.wn.set.generate_safe)
                                    {
                                        // In safe mode, once three phrases are used each later
                                        // candidate breaks the current pass, so the description
                                        // holds at most three phrases.
                                        if (frazele_folosite.Count > 2)
                                        {
                                            break;
                                        }
                                    }
                                    // The group gives nested three options: a space, a blank line
                                    // or a single line break.
                                    descriere += frazaDeInclus + "{ |\r\n\r\n|\r\n}";
                                    frazele_folosite.Add(frazaDeInclus);
                                }
                            }
                        }

                        if (descriere.Length > this.maxDescriptionLegth)
                            break;
                    }
                    catch (Exception ex)
                    {
                        Win.wn.log(ex.ToString(), "generatedesciption", Win.LogType.Error);
                    }
                }
                if (descriere.Length > this.maxDescriptionLegth)
                    break;

                // Moves every keyword on to its next phrase for the following pass.
                indexGetNextDescription += 1;
            }


            // nested resolves all brace groups, including any braces or pipes that came inside
            // scraped phrases.
            string holder = nested(descriere);

            return holder;
        }

        /// <summary>
        /// Starts with the keyword and then adds tags in popularity order, each followed by ", ",
        /// so the result ends with a trailing separator. The tag that takes the length past 400 is
        /// still kept. In safe mode the break comes after index 6 is added, so seven tags follow
        /// the keyword.
        /// </summary>
        string generateTags(string keyword)
        {
            if (eChangeStatus != null)
                this.eChangeStatus("Generating tags");

            string holder = keyword + ", ";
            for (int i = 0; i < posibleTags.Count; i++)
            {
                holder += posibleTags[i].keyword + ", ";
                if (Win.wn.set.generate_safe)
                {
                    if (i > 5)
                    {
                        break;
                    }

                }
                if (holder.Length > 400)
                    break;
            }
            return holder;
        }

        /// <summary>
        /// Spreads lista_fraze evenly between the start and end seconds in subtitle-style blocks,
        /// writes them to captionsFile and returns them. An empty lista_fraze divides by zero.
        /// </summary>
        public string generateCaptions(int startCaptions, int endCaptions, string captionsFile)
        {
            string holder = "";
            int number = 0;
            // Integer division: from 0 to 100 seconds with three phrases gives 33 seconds each, so
            // the blocks cover 0-33, 33-66 and 66-99 and the remainder is dropped.
            int timpul = endCaptions - (startCaptions);
            timpul = timpul / (lista_fraze.Count);

            int next_start = startCaptions + timpul;

            string start_cap_formatted = calculateTime(startCaptions);
            string end_cap_formatted = calculateTime(next_start);
            foreach (frazeDescriptie frz in lista_fraze)
            {
                end_cap_formatted = calculateTime(next_start);
                number++;
                holder += number.ToString() + "\r\n";
                holder += start_cap_formatted + " --> " + end_cap_formatted + "\r\n";
                holder += frz.Fraza + "\r\n";
                holder += "\r\n";

                start_cap_formatted = end_cap_formatted;
                next_start += timpul;
            }
            // Overwrites captionsFile and throws if it cannot be written, since there is no catch
            // here.
            File.WriteAllText(captionsFile, holder);
            return holder;
        }

        /// <summary>
        /// Formats a number of seconds as "00:MM:SS": 125 gives "00:02:05". The hour field is
        /// always "00", so minutes are never carried into hours.
        /// </summary>
        string calculateTime(int timpul)
        {
            string holder = "";
            int nrMin = timpul / 60;
            int nrSec = timpul % 60;
            string minutFormatted = "00";
            if (nrMin < 10) minutFormatted = "0" + nrMin;
            else minutFormatted = nrMin.ToString();

            string secFormatted = "00";
            if (nrSec < 10) secFormatted = "0" + nrSec;
            else secFormatted = nrSec.ToString();

            holder = "00:" + minutFormatted + ":" + secFormatted;

            return holder;
        }
        #endregion

        #region keywords and notes functions


        /// <summary>
        /// Merges candidates into posibleKeywords by melratorKeyword equality. A repeat adds one to
        /// occurance and merges phrases and sources into the stored entry. A new candidate is kept
        /// only if it is longer than three characters or contains a CJK ideograph, and only if it
        /// contains no "...".
        /// </summary>
        private void addKeywordsToSuggestionList(List<melratorKeyword> lista)
        {
            foreach (melratorKeyword kwd in lista)
            {
                if (posibleKeywords.Contains(kwd))
                {
                    posibleKeywords[posibleKeywords.IndexOf(kwd)].occurance++;
                    posibleKeywords[posibleKeywords.IndexOf(kwd)].addFraza(kwd.fraze);
                    posibleKeywords[posibleKeywords.IndexOf(kwd)].addSource(kwd.source);
                }
                else
                {
                    if ((kwd.keyword.Length > 3||kwd.keyword.Any(z=>IsChinese(z))) && !kwd.keyword.Contains("..."))
                    {
                        posibleKeywords.Add(kwd);
                    }

                }

            }
        }

        /// <summary>
        /// Matches one character from the Unicode CJK Unified Ideographs block, which lets short
        /// ideograph keywords past the length filter above.
        /// </summary>
        Regex cjkCharRegex = new Regex(@"\p{IsCJKUnifiedIdeographs}");

        public bool IsChinese(char c)
        {
            return cjkCharRegex.IsMatch(c.ToString());
        }
        /// <summary>
        /// Scores each candidate as a base score times a multiplier, plus its phrase count.
        /// Example: occurance 1, only a YouTube suggestion source, contains the search keyword, one
        /// more piece than the keyword, and the first keyword piece found. That gives nota
        /// 4+5+5+4+3 = 21 and mlt 1*2*2 = 4, so 84 plus the number of phrases.
        /// </summary>
        private void calculareNotaKeywords(string kwd)
        {
            string[] originalKeyword = keywordDistance.melratorSplit(kwd.ToLower(), 1);
            foreach (melratorKeyword ky in posibleKeywords)
            {
                int mlt = 1;
                ky.nota = ky.occurance * 4;
                // Additions to mlt come before the doublings below, so they get doubled too: a tag
                // of three words with a YouTube source has mlt (1+2)*2 = 6.
                if (ky.source.Contains(melratorKeyword.SourceType.FromLongTailCompetitors))
                    mlt += 2;

                if (ky.source.Contains(melratorKeyword.SourceType.FromTags))
                {
                    ky.nota += 3;
                    mlt += (ky.keyword.Split(' ').Length - 1);
                }


                if (ky.source.Contains(melratorKeyword.SourceType.FromYouTubeSearchSuggestion))
                {
                    ky.nota += 5;
                    mlt *= 2;
                }

                if (ky.source.Contains(melratorKeyword.SourceType.FromGoogleSearchSuggestion))
                {
                    ky.nota += 5;
                    mlt *= 2;
                }

                // Compares both lowercased, so the case of either does not matter.
                if (ky.keyword.ToLower().Contains(kwd.ToLower()))
                {
                    ky.nota += 5;
                    mlt *= 2;
                }

                if (ky.occurance > 5)
                {
                    mlt += 2;
                }

                string[] keywordsplit = keywordDistance.melratorSplit(ky.keyword.ToLower(), 1);

                {
                    // A candidate one to three pieces longer than the search keyword gets a bonus.
                    int lenDif = keywordsplit.Length - originalKeyword.Length;
                    if (lenDif >= 1 && lenDif <= 3)
                    {
                        ky.nota += 4;
                    }
                }

                // Each keyword piece missing from the candidate costs 1 until a piece is found,
                // which adds 3 and stops. With pieces a, b and c where only c matches, that is
                // -1-1+3 = +1; with no match it is -3. The test uses the candidate as stored, so
                // it is case-sensitive.
                for (int i = 0; i < originalKeyword.Length; i++)
                {
                    if (ky.keyword.Contains(originalKeyword[i]))
                    {
                        ky.nota += 3;
                        break;
                    }
                    else
                    {
                        ky.nota -= 1;
                    }
                }

                // multiplicator foarte important
                ky.nota *= mlt;

                // Added after the multiplier, so phrase count only breaks ties between close
                // scores.
                ky.nota += ky.fraze.Count;


            }
        }

        /// <summary>
        /// For views, likes, comments and subscribers, averages the four smallest values after an
        /// ascending sort. Views of 5, 100, 20, 7 and 3000 sort to 5, 7, 20, 100 and give 33. With
        /// fewer than four competitors the index throws, the catch logs it, and that average keeps
        /// its earlier value.
        /// </summary>
        private void calculMedii()
        {

            try
            {
                List<int> listagg = (from yt in listaCompetitors
                                     orderby yt.views
                                     select yt.views).ToList();
                List<int> lista2 = new List<int>();
                lista2.Add(listagg[0]);
                lista2.Add(listagg[1]);
                lista2.Add(listagg[2]);
                lista2.Add(listagg[3]);



                medieViews = mediaAritmetica(lista2).ToString();
            }
            catch (Exception ex)
            {
                Win.wn.log(ex.ToString(), "calculmedii", Win.LogType.Error);
            }
            try
            {
                List<int> listagg = (from yt in listaCompetitors
                                     orderby yt.likes
                                     select yt.likes).ToList();
                List<int> lista2 = new List<int>();
                lista2.Add(listagg[0]);
                lista2.Add(listagg[1]);
                lista2.Add(listagg[2]);
                lista2.Add(listagg[3]);

                medieLikes = mediaAritmetica(lista2).ToString();
            }
            catch (Exception ex)
            {
                Win.wn.log(ex.ToString(), "calculmedii", Win.LogType.Error);
            }
            try
            {
                List<int> listagg = (from yt in listaCompetitors
                                     orderby yt.comments
                                     select yt.comments).ToList();
                List<int> lista2 = new List<int>();
                lista2.Add(listagg[0]);
                lista2.Add(listagg[1]);
                lista2.Add(listagg[2]);
                lista2.Add(listagg[3]);

                medieComments = mediaAritmetica(lista2).ToString();
            }
            catch (Exception ex)
            {
                Win.wn.log(ex.ToString(), "calculmedii", Win.LogType.Error);
            }
            try
            {
                List<int> listagg = (from yt in listaCompetitors
                                     orderby yt.channelSubscribers
                                     select yt.channelSubscribers).ToList();
                List<int> lista2 = new List<int>();
                lista2.Add(listagg[0]);
                lista2.Add(listagg[1]);
                lista2.Add(listagg[2]);
                lista2.Add(listagg[3]);


                medieSubscribers = mediaAritmetica(lista2).ToString();
            }
            catch (Exception ex)
            {
                Win.wn.log(ex.ToString(), "calculmedii", Win.LogType.Error);
            }


            try
            {
                List<int> listagg = (from yt in listaCompetitors
                                     select yt.duration).ToList();
                // Duration uses the geometric mean of all competitors instead of the four-value
                // average.
                medieDurata = medieGeometrica(listagg).ToString();
            }
            catch (Exception ex)
            {
                Win.wn.log(ex.ToString(), "calculmedii", Win.LogType.Error);
            }
        }

        #endregion

        /// <summary>
        /// Runs on a worker thread. The slot is freed only after the video is in the list, so once
        /// FinishedThreads returns true every video started for the page has been added.
        /// </summary>
        public void functieThread(string videoId, string keyword, int rank, int threadIndex)
        {
            ytVideo video = new ytVideo(videoId, keyword, rank);
            lock (listaCompetitors)
            {
                listaCompetitors.Add(video);
            }
            done[threadIndex] = true;
        }

        /// <summary>
        /// Index of the first free slot, or -1 when all are busy or the list is empty.
        /// </summary>
        public static int WhatThread(List<Boolean> done)
        {
            int freeSlot = -1;
            for (int i = 0; i < done.Count; i++)
                if (done[i])
                {
                    freeSlot = i;
                    break;
                }

            return freeSlot;
        }

        /// <summary>
        /// True when every slot is free; an empty list also counts as finished.
        /// </summary>
        public static Boolean FinishedThreads(List<Boolean> done)
        {

            for (int i = 0; i < done.Count; i++)
                if (!done[i])
                    return false;

            return true;
        }




        private void getRelated(Videos vid)
        {
        }

        /// <summary>
        /// Scrapes Google results for the keyword and turns snippets into candidate sentences.
        /// Results whose link contains "youtube" are skipped. Returns null when the scrape itself
        /// throws, and skips a single bad item after logging it.
        /// </summary>
        public List<melratorFraza> getGooglePhrases(string keyword, Download download)
        {
            try
            {
                List<melratorFraza> listaF = new List<melratorFraza>();

                string[] keywordSplit = keyword.ToLower().Split(' ');
                GoogleScrape.GoogleScraper googleWebScrapper = new GoogleScrape.GoogleScraper(download);
                List<GoogleScrape.ScrapedItems> list = googleWebScrapper.ScrapeItems(
                    keyword, Win.wn.set, 20, true, this);

                foreach (GoogleScrape.ScrapedItems item in list)
                {
                    try
                    {
                        if (!item.link.Contains("youtube"))
                        {
                            string descr = item.description;
                            // Marks each "..." with "<~" and splits on '~', so every fragment that
                            // ran into an ellipsis ends with "<". "Great dog food for puppies ...
                            // Buy now" becomes "Great dog food for puppies <" and " Buy now".
                            descr = descr.Replace("...", "<~");
                            string[] ellipsisSplit = descr.Split('~');


                            for (int i = 0; i < ellipsisSplit.Length; i++)
                            {
                                string[] punctSplit = ellipsisSplit[i].Split('.', '?', '!');
                                for (int z = 0; z < punctSplit.Length; z++)
                                {
                                    // Sentences must be over 30 characters, and any sentence
                                    // holding "<", meaning one cut short by an ellipsis, is
                                    // dropped.
                                    if (punctSplit[z].Length > 30 && !punctSplit[z].Contains("<"))
                                    {
                                        int maxNota = 0;

                                        // Only sentences that contain the whole keyword, ignoring
                                        // case, reach 10 and are kept; all others stay at 0 and
                                        // fail the check below.
                                        if (punctSplit[z].ToLower().Contains(keyword.ToLower()))
                                        {
                                            maxNota = 10;
                                        }


                                        if (maxNota > 1)
                                        {
                                            melratorFraza frz = new melratorFraza(punctSplit[z]);
                                            frz.notaGoogle = maxNota;
                                            listaF.Add(frz);
                                        }
                                    }

                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Win.wn.log(ex.ToString(), "getGooglePhrases", Win.LogType.Error);
                    }
                }

                return listaF;
            }
            catch (Exception ex)

            {
                Win.wn.log(ex.ToString(), "getGooglePhrases", Win.LogType.Error);
            }

            return null;
        }

        /// <summary>
        /// With exactmatch set, queries only the keyword. Otherwise it queries a growing prefix
        /// piece by piece: pieces a, b and c give " a", " a b" and " a b c", each with a leading
        /// space. A failed prefix is logged and the rest are still tried.
        /// </summary>
        public List<melratorKeyword> getYTSearchSuggestions(string keyword, bool exactmatch = false, bool recursiv=false)
        {
            List<melratorKeyword> sugList = new List<melratorKeyword>();
            if (exactmatch)
                sugList.AddRange(getYTSuggestions(keyword, recursiv));
            else
            {
                try
                {
                    string testKeyword = "";
                    string[] mySplitKeywords = keywordDistance.melratorSplit(keyword, 1);
                    for (int i = 0; i < mySplitKeywords.Length; i++)
                    {
                        try
                        {
                            testKeyword += " " + mySplitKeywords[i];
                            sugList.AddRange(getYTSuggestions(testKeyword, recursiv));
                        }
                        catch (Exception ex)
                        {
                            Win.wn.log(ex.ToString(), "getYTSearchSuggestions", Win.LogType.Error);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Win.wn.log(ex.ToString(), "getYTSearchSuggestions", Win.LogType.Error);
                }
            }

            return sugList;
        }

        /// <summary>
        /// Fetches autocomplete suggestions for the keyword. When recursiv is set it also fetches
        /// the keyword followed by each letter a-z; i == 96 stands for the bare keyword. Without
        /// recursiv only the bare keyword is queried.
        /// </summary>
        private List<melratorKeyword> getYTSuggestions(string keyword, bool recursiv = false)
        {
            List<melratorKeyword> sugList = new List<melratorKeyword>();
            
                Download appDownloader = new Download(15000);
                appDownloader.Proxy = Win.wn.set.GetProxy();
                appDownloader.Referer = @"https://www.youtube.com/";
                // Requested once with the same downloader before the suggestion queries; its
                // response is not read.
                appDownloader.download(@"https://clients1.google.com/generate_204");
                for (int i = 96; i <= 122; i++)
                {
                    string mchar = "";
                        if (!(i == 96))
                    mchar = " " + ((char)i).ToString();
                    try
                    { 
                        // The keyword and letter are URL-encoded into the query string.
                        string response = appDownloader.download("https://clients1.google.com/complete/search?client=youtube&hl=en&gl=en&gs_rn=23&gs_ri=youtube&ds=yt&cp=" + (keyword.Length + mchar.Length) + "&gs_id=n&q=" + HttpUtility.UrlEncode(keyword + mchar) + "&callback=google.sbox.p50");


                        // Keeps the text from the first "[[" up to the next "{", and every quoted
                        // string in it becomes a suggestion. A reply without those markers throws,
                        // and that query contributes nothing.
                        response = response.Remove(0, response.IndexOf("[["));
                        response = response.Substring(0, response.IndexOf(@"{"));

                        MatchCollection mc = Regex.Matches(response, "\"(.*?)\"");
                        foreach (Match m in mc)
                        {
                            melratorKeyword tmpVal = new melratorKeyword(m.Groups[1].Value);
                            tmpVal.addSource(melratorKeyword.SourceType.FromYouTubeSearchSuggestion);

                            sugList.Add(tmpVal);
                        }

                    }
                    catch (Exception ex) { }
                    // Without recursiv, the loop stops after its first pass, the bare keyword.
                    if (!recursiv)
                    {
                        break;
                    }
                }
          
            return sugList;
        }
       



        /// <summary>
        /// Sets each video's age in hours, then ranks it on eight measures: views, likes, comments,
        /// subscribers, title, description and tag matches, duration, and age. Each ranking sorts
        /// the competitors with the highest value first and counts along until the video's id is
        /// found. nr is raised before the compare, so the top video gets 2 and the next 3.
        /// calculareMedieNota then combines the ranks on the video.
        /// </summary>
        public void calculareNote()
        {

            foreach (ytVideo finalVid in listaCompetitors)
            {
                // Ages must all be set before ranking, because the last ranking sorts on them; a
                // date that cannot be parsed gives 9999999999 hours and ranks as the oldest.
                finalVid.hoursVechimeVideo = oreDateTime(finalVid.uploadDate);
            }

            foreach (ytVideo finalVid in listaCompetitors)
            {
                try
                {
                    // Every video sorts the whole list eight times, so the work grows with the
                    // square of the competitor count.
                    var sortedList = (from yt in listaCompetitors
                                      orderby yt.views
                                      select yt).ToList();
                    sortedList.Reverse();
                    int nr = 1;
                    foreach (ytVideo vid in sortedList)
                    {
                        nr++;
                        if (vid.VideoId == finalVid.VideoId)
                        {
                            finalVid.nota.notaViews = nr;
                            break;
                        }
                    }

                    sortedList = (from yt in listaCompetitors
                                  orderby yt.likes
                                  select yt).ToList();
                    sortedList.Reverse();
                    nr = 1;
                    foreach (ytVideo vid in sortedList)
                    {
                        nr++;
                        if (vid.VideoId == finalVid.VideoId)
                        {
                            finalVid.nota.notaLikes = nr;
                            break;
                        }
                    }

                    sortedList = (from yt in listaCompetitors
                                  orderby yt.comments
                                  select yt).ToList();
                    sortedList.Reverse();
                    nr = 1;
                    foreach (ytVideo vid in sortedList)
                    {
                        nr++;
                        if (vid.VideoId == finalVid.VideoId)
                        {
                            finalVid.nota.notaComments = nr;
                            break;
                        }
                    }
                    sortedList = (from yt in listaCompetitors
                                  orderby yt.channelSubscribers
                                  select yt).ToList();
                    sortedList.Reverse();
                    nr = 1;
                    foreach (ytVideo vid in sortedList)
                    {
                        nr++;
                        if (vid.VideoId == finalVid.VideoId)
                        {
                            finalVid.nota.notaCanal = nr;
                            break;
                        }
                    }

                    sortedList = (from yt in listaCompetitors
                                  orderby yt.partialMatchTitleNumar
                                  select yt).ToList();
                    sortedList.Reverse();
                    nr = 1;
                    foreach (ytVideo vid in sortedList)
                    {
                        nr++;
                        if (vid.VideoId == finalVid.VideoId)
                        {
                            finalVid.nota.notaTitlu = nr;
                            break;
                        }
                    }
                    sortedList = (from yt in listaCompetitors
                                  orderby yt.partialMatchDescNumar
                                  select yt).ToList();
                    sortedList.Reverse();
                    nr = 1;
                    foreach (ytVideo vid in sortedList)
                    {
                        nr++;
                        if (vid.VideoId == finalVid.VideoId)
                        {
                            finalVid.nota.notaDescriptie = nr;
                            break;
                        }
                    }
                    sortedList = (from yt in listaCompetitors
                                  orderby yt.partialMatchTagsNumar
                                  select yt).ToList();
                    sortedList.Reverse();
                    nr = 1;
                    foreach (ytVideo vid in sortedList)
                    {
                        nr++;
                        if (vid.VideoId == finalVid.VideoId)
                        {
                            finalVid.nota.notaTags = nr;
                            break;
                        }
                    }
                    sortedList = (from yt in listaCompetitors
                                  orderby yt.duration
                                  select yt).ToList();
                    sortedList.Reverse();
                    nr = 1;
                    foreach (ytVideo vid in sortedList)
                    {
                        nr++;
                        if (vid.VideoId == finalVid.VideoId)
                        {
                            finalVid.nota.notaVideoDurata = nr;
                            break;
                        }
                    }
                    sortedList = (from yt in listaCompetitors
                                  orderby yt.hoursVechimeVideo
                                  select yt).ToList();
                    sortedList.Reverse();
                    nr = 1;
                    foreach (ytVideo vid in sortedList)
                    {
                        nr++;
                        if (vid.VideoId == finalVid.VideoId)
                        {
                            finalVid.nota.notaVechime = nr;
                            break;
                        }
                    }
                    finalVid.calculareMedieNota();
                }
                catch (Exception ex)
                {
                    Win.wn.log(ex.ToString(), "calculareNote", Win.LogType.Error);
                }
            }
        }

        /// <summary>
        /// Geometric mean of the values via base-2 logs. Values of zero or below count as 1 so the
        /// logarithm stays defined. Example: 4 and 16 give logs 2 and 4, mean 3, 2^3 = 8.
        /// </summary>
        private int medieGeometrica(List<int> list)
        {
            double mean = -1;
            for (int pass = 0; pass < 2; pass++)
            {
                double logMean = 0.0;
                foreach (int nr in list)
                {
                    int number = nr;
                    if (number <= 0) number = 1;
                    double mlog2 = Math.Log(number, 2);
                    logMean += mlog2;
                }
                logMean *= (1.0 / list.Count);
                mean = Math.Pow(2, logMean);
            }
            // The cast truncates: 2 and 3 give about 2.449, returned as 2.
            return (int)mean;
        }

        /// <summary>
        /// The mean: with the four values passed from calculMedii, 10, 20, 30 and 40 give 25.
        /// </summary>
        private int mediaAritmetica(List<int> list)
        {

            double total = 0;
            foreach (int nr in list)
            {
                total += nr;
            }
            total /= list.Count;

            // The cast truncates: 1 and 2 average 1.5 and return 1.
            return (int)total;

        }


        /// <summary>
        /// Time from a date string to now, in hours or, with returnDays, in days. A string with '/'
        /// is read as "month/day/year hour:minute:"; any other string as
        /// "year-month-dayThour:minute:". Seconds and what follows are ignored, and 9999999999 is
        /// returned when parsing fails.
        /// </summary>
        public static double oreDateTime(string data, bool returnDays = false)
        {
            double nrOre = 9999999999;
            //  Data pentru youtube
            //2015-07-14T20:20:53.000Z
            // luna/ziua/an
            if (data.Contains("/"))
            {
                int an = 0;
                int luna = 0;
                int zi = 0;
                int ora = 0;
                int minut = 0;
                try
                {
                    // Needs a space between the date and the time and a colon after the minutes,
                    // or the groups come out empty and int.Parse throws into the catch.
                    Regex forDataP = new Regex(@"(.*?)\/(.*?)\/(.*?) (.*?)\:(.*?)\:");
                    luna = int.Parse(forDataP.Match(data).Groups[1].Value);
                    zi = int.Parse(forDataP.Match(data).Groups[2].Value);
                    an = int.Parse(forDataP.Match(data).Groups[3].Value);
                    ora = int.Parse(forDataP.Match(data).Groups[4].Value);
                    minut = int.Parse(forDataP.Match(data).Groups[5].Value);
                    
                    DateTime tp = new DateTime(an, luna, zi, ora, minut, 0, 0);
                    TimeSpan tspDate = DateTime.Now.Subtract(tp);

                    if (returnDays)
                    {
                        nrOre = tspDate.TotalDays;
                    }
                    else
                    {
                        nrOre = tspDate.TotalHours;
                    }
                }
                catch (Exception ex)
                {
                    // Logs the raw text and the parts parsed before the failure, to show which
                    // field broke.
                    Win.wn.log("data " + data, "", Win.LogType.Information);
                    Win.wn.log("data " + an + " " + luna + " " + zi + " " + ora + " " + minut, "", Win.LogType.Information);
                    Win.wn.log(ex.ToString(), "ytvideo in oredatetime", Win.LogType.Error);
                }
            }
            else
            {
                try
                {
                    Regex forData = new Regex(@"(.*?)\-(.*?)\-(.*?)T(.*?)\:(.*?)\:");
                    int an = int.Parse(forData.Match(data).Groups[1].Value);
                    int luna = int.Parse(forData.Match(data).Groups[2].Value);
                    int zi = int.Parse(forData.Match(data).Groups[3].Value);
                    int ora = int.Parse(forData.Match(data).Groups[4].Value);
                    int minut = int.Parse(forData.Match(data).Groups[5].Value);
                    DateTime tp = new DateTime(an, luna, zi, ora, minut, 0, 0);
                    TimeSpan tspDate = DateTime.Now.Subtract(tp);

                    if (returnDays)
                    {
                        nrOre = tspDate.TotalDays;
                    }
                    else
                    {
                        nrOre = tspDate.TotalHours;
                    }
                }
                catch (Exception ex)
                {
                    Win.wn.log(ex.ToString(), "ytvideo in oredatetime", Win.LogType.Error);
                }
            }
            return nrOre;
        }

        /// <summary>
        /// Serializes to the target path plus "b", then copies that over the target and deletes it.
        /// A failed serialization therefore leaves the previous file untouched. XmlSerializer
        /// writes only public members, so the private competitor list is not saved.
        /// </summary>
        public void Save(string where)
        {
            bool failed = false;
            try
            {
                XmlSerializer xsr = new XmlSerializer(this.GetType());
                using (System.IO.TextWriter tw = new System.IO.StreamWriter(Win.dir + @"data\" + Win.wn.SelectedCampaign + @"\" + where + "b", false, System.Text.Encoding.Unicode))
                {
                    xsr.Serialize(tw, this);
                }
            }
            catch (Exception ex)
            {
                failed = true;
                Win.wn.log(ex.ToString(), "Save YTAnalyze", Win.LogType.Error);
            }
            if (!failed)
            {
                try
                {
                    System.IO.File.Copy(Win.dir + @"data\" + Win.wn.SelectedCampaign + @"\" + where + "b", Win.dir + @"data\" + Win.wn.SelectedCampaign + @"\" + where, true);
                    System.IO.File.Delete(Win.dir + @"data\" + Win.wn.SelectedCampaign + @"\" + where + "b");
                }
                catch (Exception ex)
                {
                    Win.wn.log(ex.ToString(), "Save YTAnalyze", Win.LogType.Error);
                }
            }
        }

        /// <summary>
        /// Reads the file Save wrote for the same campaign and name; it returns null on any
        /// failure, a missing file included.
        /// </summary>
        public static ytAnalyze Load(string where)
        {
            try
            {
                XmlSerializer xsr = new XmlSerializer(typeof(ytAnalyze));
                using (System.IO.TextReader reader = new System.IO.StreamReader(Win.dir + @"data\" + Win.wn.SelectedCampaign + @"\" + where))
                {
                    return (ytAnalyze)xsr.Deserialize(reader);
                }
            }
            catch (Exception ex)
            {

            }

            return null;
        }

        /// <summary>
        /// Replaces only the first occurrence: search "a", replace "x" in "banana" gives "bxnana".
        /// Text without a match is returned as is.
        /// </summary>
        static string str_replace_first(string search, string replace, string text)
        {
            int pos = text.IndexOf(search);
            if (pos < 0)
            {
                return text;
            }

            return text.Substring(0, pos) + replace + text.Substring(pos + search.Length);
        }

        /// <summary>
        /// Resolves brace choice groups one at a time, picking a random option and recursing until
        /// none remain. "hi{ |\r\n}there" becomes "hi there" or "hi\r\nthere". For "{a {b|c} d}"
        /// the lazy match stops at the first closing brace, so the inner group is resolved first,
        /// giving "{a b d}" and then "a b d".
        /// </summary>
        public static string nested(string text, string openingConstruct = "{", string closingConstruct = "}", string separator = "|")
        {
            if (text.IndexOf(openingConstruct) == -1)
            {
                return text;
            }

            Match match = Regex.Match(text, openingConstruct + "(.+?)" + closingConstruct, RegexOptions.Singleline);

            string insideText = match.Groups[1].Value;

            // With a "{" but no matching closing part the group is empty and the text comes back
            // unchanged, braces included.
            if (insideText != "")
            {
                int openingConstructPosition = insideText.IndexOf(openingConstruct);

                // Keeps only what follows an inner opening brace, so the innermost group is
                // replaced before the one around it.
                if (openingConstructPosition != -1)
                {
                    insideText = insideText.Substring(openingConstructPosition + openingConstruct.Length);
                }

                string[] choices = insideText.Split(new string[] { separator }, System.StringSplitOptions.None);

                text = str_replace_first(openingConstruct + insideText + closingConstruct, choices[new CryptoRandom(DateTime.Now.Millisecond).Next(0, choices.Length)], text);

                return nested(text);
            }

            return text;
        }
    }
}
