/*
 * Checks YouTube search and video details, Google scraping and file downloads against fixed
 * expected data for "guitar lessons" and the video gtrLesson01. xUnit builds a new ServiceTests
 * for each test, so the constructor confirms the shared window exists before any call runs.
 */
using GoogleScrape;
using Multi_Lang_Blaster.melratorYT;
using Multi_Lang_Blaster.Misc;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace Multi_Lang_Blaster.Tests
{
    public class ServiceTests
    {
        public ServiceTests()
        {
            Assert.NotNull(Fixture.Window);
        }

        [Fact]
        public void SearchDetailsAndGoogleComeThroughTheServiceUrl()
        {
            ytAPI api = new ytAPI();
            string next;
            // The first call gets no page token and sets next. Passing it back gives the following
            // page, here 3 items, and an empty next marks the last page.
            List<string> first = api.searchQuery("guitar lessons", out next, 10);
            List<string> second = api.searchQuery("guitar lessons", out next, 10, next);
            Assert.Equal(10, first.Count);
            Assert.Equal("gtrLesson01", first[0]);
            Assert.Equal(3, second.Count);
            Assert.Empty(first.Intersect(second));
            Assert.Equal("", next);

            // The getters take no id, so start selects the video they report on.
            api.start("gtrLesson01");
            Assert.Equal("Guitar Lessons for Beginners - Your First 5 Chords", api.getTitle());
            Assert.Equal(1843250, api.getViews());
            Assert.Equal(41200, api.getLikes());
            Assert.Equal(2310, api.getCommentsCount());
            Assert.Equal("Guitar Hub", api.getChannelName());
            Assert.Equal(184000, api.getSubscribersCount());
            Assert.Contains("easy guitar chords", api.getTags());

            List<ScrapedItems> results = new GoogleScraper(new Download(15000)).ScrapeItems("guitar lessons", new Settings(), 20, false, null);
            Assert.Equal(20, results.Count);
            // With 20 results asked for, the fifth one links to the video that search found.
            Assert.Contains("gtrLesson01", results[4].link);
            Assert.All(results, r => Assert.NotEqual("", r.description));
        }

        [Fact]
        public void DownloadFileReplacesAnOlderFileAndTakesAnEmptyBody()
        {
            string file = Path.Combine(Win.dir, "logs", "download.jpg");
            // Filling the target with 100000 zero bytes first shows whether the download truncates
            // it rather than writing over its start.
            File.WriteAllBytes(file, new byte[100000]);
            Assert.Equal("good", new Download(15000).download_file("http://i.ytimg.com/vi/gtrLesson01/mqdefault.jpg", "", false, file));
            byte[] jpeg = File.ReadAllBytes(file);
            // A JPEG ends with FF D9, with nothing of the older file after it.
            Assert.Equal(new byte[] { 0xFF, 0xD9 }, jpeg.Skip(jpeg.Length - 2));

            // This endpoint answers 204 with no body, so the file must end up empty rather than
            // keep the JPEG.
            Assert.Equal("good", new Download(15000).download_file("https://clients1.google.com/generate_204", "", false, file));
            Assert.Empty(File.ReadAllBytes(file));
        }
    }
}
