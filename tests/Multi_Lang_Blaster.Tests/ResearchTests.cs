/*
 * Exercises keyword research against the web stub server. ytAnalyze.start gathers competitor
 * videos for a keyword, and the same object then gives suggested keywords, tags and averages, a
 * generated title, description and tags, captions, and an XML save. Three tests share one cached
 * analysis through Analyzed(). The caption and paging tests each build their own ytAnalyze, so
 * state such as stop and lista_fraze is not shared.
 */
using Multi_Lang_Blaster.melratorYT;
using Multi_Lang_Blaster.Misc;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace Multi_Lang_Blaster.Tests
{
    public class ResearchTests
    {
        private readonly Win win = Fixture.Window;
        /// <summary>
        /// Static so the analysis runs once for the whole class, since xUnit makes a new instance
        /// for each test; competitors holds what that start call returned.
        /// </summary>
        private static ytAnalyze analyzed;
        private static List<ytVideo> competitors;

        /// <summary>
        /// One analysis of "guitar lessons" with 20 results, shared by the tests that read it.
        /// </summary>
        private ytAnalyze Analyzed()
        {
            // No lock is needed, because the assembly's CollectionBehavior setting runs tests one
            // at a time.
            if (analyzed == null)
            {
                analyzed = new ytAnalyze();
                competitors = analyzed.start("guitar lessons", "", 20);
            }
            return analyzed;
        }

        [Fact]
        public void AnalysisGivesCompetitorsKeywordsAndAverages()
        {
            ytAnalyze an = Analyzed();

            // Asking for 20 results gives 13 competitors from the stub data.
            Assert.Equal(13, competitors.Count);
            Assert.All(competitors, v => Assert.NotEqual("", v.channelName));
            Assert.Contains(an.posibleKeywords, k => k.keyword == "guitar lessons for beginners" && k.nota > 0);
            Assert.Contains("easy guitar chords", an.suggestedTags);
            // The most popular tags come first.
            Dictionary<string, int> tagCounts = competitors.SelectMany(v => v.tags.Split(',')).GroupBy(t => t.Trim()).ToDictionary(g => g.Key, g => g.Count());
            // suggestedTags is joined with ", "; each tag maps to how many competitors use it, so
            // a non-rising sequence shows that tags are ordered by popularity.
            List<int> byTag = an.suggestedTags.Split(new[] { ", " }, System.StringSplitOptions.RemoveEmptyEntries).Select(t => tagCounts[t]).ToList();
            Assert.Equal(byTag.OrderByDescending(n => n), byTag);
            // A keyword typed with capitals still finds itself in the (lowercased) title.
            Assert.Equal(1, new ytVideo("gtrLesson01", "Guitar Lessons", 1).keywordInTitle);
            // Analysis also stores each competitor's thumbnail under the Default data folder,
            // named by video ID.
            Assert.True(File.Exists(Path.Combine(Win.dir, "data", "Default", "Images", "gtrLesson01.jpg")));
            // The mean of the four lowest view counts.
            Assert.Equal(((int)competitors.Select(v => (double)v.views).OrderBy(x => x).Take(4).Average()).ToString(), an.medieViews);
            // Age ranks go from the oldest video, tag ranks from the most partial matches in tags.
            Assert.Equal(Enumerable.Range(2, 13), competitors.OrderByDescending(v => v.hoursVechimeVideo).Select(v => v.nota.notaVechime));
            // Sorted by tag rank, the partial-match counts must never rise; ties in notaTags keep
            // their order because OrderBy is stable.
            List<int> byTagRank = competitors.OrderBy(v => v.nota.notaTags).Select(v => v.partialMatchTagsNumar).ToList();
            Assert.Equal(byTagRank.OrderByDescending(n => n), byTagRank);
        }

        [Fact]
        public void GenerateStartsTitleAndTagsWithTheKeywordAndAddsRelatedVideos()
        {
            ytAnalyze an = Analyzed();
            // Generation reads the shared analysis's competitors, so the related videos in the
            // description come from its three channels.
            an.generateTitleDescriptionTags("guitar lessons", true, false);

            Assert.StartsWith("guitar lessons - ", an.title);
            Assert.StartsWith("guitar lessons, ", an.tags);
            Assert.StartsWith("guitar lessons - ", an.description);
            // Each related video is written as its channel name followed by its video ID.
            Assert.Matches(@" by (Guitar Hub|Strum Lab|Six String Academy) gtrLesson\d\d", an.description);
        }

        [Fact]
        public void CaptionsAreNumberedBlocksFromStartToEnd()
        {
            ytAnalyze an = new ytAnalyze();
            // getDescriptionList runs first because generateCaptions makes one numbered block for
            // each entry in lista_fraze.
            an.start("guitar lessons", "", 20);
            an.getDescriptionList();
            string file = Path.Combine(Win.dir, "data", "Default", "guitar lessons.srt");

            // The captions span seconds 10 to 100, and the same text is written to file.
            string captions = an.generateCaptions(10, 100, file);

            int blocks = an.lista_fraze.Count;
            Assert.True(blocks > 1);
            Assert.Equal(captions, File.ReadAllText(file));
            Assert.StartsWith("1\r\n00:00:10 --> ", captions);
            Assert.Contains(blocks + "\r\n", captions);
            // The 90 seconds are split evenly with integer division; for example, 7 blocks get 12
            // seconds each and the last ends at 10 + 84 = 94, shown as 00:01:34.
            int end = 10 + blocks * (90 / blocks);
            // Keeping the end between 61 and 100 makes the minutes field 01 and the seconds end -
            // 60.
            Assert.InRange(end, 61, 100);
            // Blocks use CRLF line ends and a blank line after the text, in SRT form.
            Assert.EndsWith(" --> 00:01:" + (end - 60).ToString("00") + "\r\n" + an.lista_fraze.Last().Fraza + "\r\n\r\n", captions);
        }

        [Fact]
        public void ASavedAnalysisLoadsBackWithItsKeywords()
        {
            ytAnalyze an = Analyzed();
            // Save and Load take a bare file name; loading a name that was never saved gives null.
            an.Save("guitar lessons.xml");

            ytAnalyze loaded = ytAnalyze.Load("guitar lessons.xml");

            Assert.Equal(an.posibleKeywords.Select(k => k.keyword), loaded.posibleKeywords.Select(k => k.keyword));
            Assert.Equal(an.medieLikes, loaded.medieLikes);
            Assert.Null(ytAnalyze.Load("never saved.xml"));
        }

        [Fact]
        public void MostUsedWordsCountsWordsAndTheirShare()
        {
            keywordDistance kd = new keywordDistance();
            // The expected list keeps "Red" and "red" apart while the comma and full stop are
            // dropped from both "mug" words.
            List<melratorKeyword> words = kd.mostUsedWords("Red mug, red mug. Blue", 1);
            Assert.Equal(new[] { "mug", "Blue", "red", "Red" }.OrderBy(w => w), words.Select(w => w.keyword).OrderBy(w => w));
            Assert.Equal(2, words.Single(w => w.keyword == "mug").occurance);
            // "mug" occurs twice among five words, so its share is 2 / 5 = 40 percent.
            Assert.Equal(40, words.Single(w => w.keyword == "mug").percent);
            // The most frequent word comes first.
            Assert.Equal("mug", words[0].keyword);
        }

        [Fact]
        public void GatheringPagesWithoutRepeatsAndStopsWhenAsked()
        {
            // The stub holds 25 distinct videos for this keyword, so a limit of 40 stops at what
            // exists and repeated videos across pages are dropped.
            List<ytVideo> all = new ytAnalyze().start("guitar breakfast", "", 40);
            Assert.Equal(25, all.Count);
            Assert.Equal(25, all.Select(v => v.VideoId).Distinct().Count());

            ytAnalyze stopped = new ytAnalyze();
            // With stop set before start, only the first page of 20 is gathered.
            stopped.stop = true;
            Assert.Equal(20, stopped.start("guitar breakfast", "", 40).Count);
        }
    }
}
