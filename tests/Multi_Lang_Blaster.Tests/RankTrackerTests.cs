/*
 * Checks rank tracking through the shared main window from Fixture. Videos are saved and then
 * reloaded with their timelines, and a check against the web stub server fills in ranks,
 * statistics and one timeline entry. Each test builds its own Videos. The round-trip test empties
 * win.videos before and after it runs, so the saved list stays empty for the other tests.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace Multi_Lang_Blaster.Tests
{
    public class RankTrackerTests
    {
        /// <summary>
        /// Reading Fixture.Window starts the stub server and sets BLASTER_SERVICE_URL on first use,
        /// so this must happen before any checkVideo call.
        /// </summary>
        private readonly Win win = Fixture.Window;

        [Fact]
        public void AddedVideosAndTheirTimelinesComeBackAtTheNextStart()
        {
            // Starting from an empty list means the reload must give back exactly the one video
            // added here, which Single() checks.
            win.videos.Clear();
            Videos vid = new Videos("https://youtu.be/gtrLesson08", "guitar lessons", true, true, "mine");
            // The ID is read from the short youtu.be path, and the link is rebuilt in watch?v=
            // form.
            Assert.Equal("gtrLesson08", vid.ytID);
            Assert.Equal("https://www.youtube.com/watch?v=gtrLesson08", vid.videoLink);
            // The ID is the v value wherever it stands, and a link without one gives none.
            Assert.Equal("gtrLesson08", new Videos("https://www.youtube.com/watch?feature=share&v=gtrLesson08", "guitar lessons", true, true).ytID);
            Assert.Equal("", new Videos("https://www.youtube.com/gtrLesson08", "guitar lessons", true, true).ytID);
            // A timeline entry with ranks, a chart date and 1200 views, whose fields must survive
            // the save and load.
            vid.listaTimeline.Add(new ytTimeline("7", "8", new System.DateTime(2026, 3, 7), 1200));
            win.videos.Add(vid);
            win.SaveVideos();

            // The test expects loading to leave only the saved video in win.videos, with its note,
            // keyword and timeline rebuilt.
            win.LoadVideos();

            Videos loaded = win.videos.Single();
            Assert.Equal("mine", loaded.note);
            Assert.Equal("guitar lessons", loaded.keyword);
            // The chart date comes back in month/day/year form without leading zeros.
            Assert.Equal("3/7/2026", loaded.listaTimeline.Single().getChartDate());
            Assert.Equal(1200, loaded.listaTimeline.Single().views);
            // Saving the emptied list keeps later tests from loading this video.
            win.videos.Clear();
            win.SaveVideos();
        }

        [Fact]
        public void CheckGivesRanksStatisticsAndATimelineEntry()
        {
            Videos vid = new Videos("https://youtu.be/gtrLesson08", "guitar lessons", true, true);
            // The expected rank, title and Google rank below come from the stub server's data for
            // this video and keyword.
            new ytFunctions().checkVideo(vid);

            Assert.Equal("7", vid.rank);
            Assert.Equal("7", vid.topRank);
            Assert.Equal("8", vid.googleRank);
            Assert.Equal("Acoustic Guitar Lessons: Your First Song", vid.title);
            Assert.True(vid.views > 0 && vid.likes > 0 && vid.comments > 0);
            Assert.True(vid.keywordHasVideoOnGoogle);
            // One check appends exactly one timeline entry, and that entry carries the same rank
            // and views as the video.
            ytTimeline entry = vid.listaTimeline.Single();
            Assert.Equal("7", entry.ytRank);
            Assert.Equal(vid.views, entry.views);
        }

        [Fact]
        public void AVideoAbsentFromTheResultsIsNotInTheTop()
        {
            Videos vid = new Videos("https://www.youtube.com/watch?v=healthyBf01", "guitar lessons", true, true);
            // As left by an earlier check that found it on Google.
            vid.googleRank = "3";
            // The video is missing from the results, so each rank turns into its not-in-top text
            // and the earlier Google rank moves to oldGoogleRank.
            new ytFunctions().checkVideo(vid);
            Assert.Equal("Not In Top 200", vid.rank);
            Assert.Equal("Not in top", vid.topRank);
            Assert.Equal("Not in top 20", vid.googleRank);
            Assert.Equal("3", vid.oldGoogleRank);
            Assert.Equal("Not in top 20", vid.listaTimeline.Single().googleRank);
        }
    }
}
