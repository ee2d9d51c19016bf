/*
 * Unit tests for the text rules behind keyword research: fuzzy keyword matching and phrase
 * counting in keywordDistance, long-tail detection, brace choice groups in nested, CryptoRandom's
 * range, age parsing in both oreDateTime methods, and the relative LastCheck text. None of them
 * call the stub server. The constructor only makes sure the shared main window exists, because the
 * code under test logs to it.
 */
using Multi_Lang_Blaster.melratorYT;
using Multi_Lang_Blaster.Misc;
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Multi_Lang_Blaster.Tests
{
    public class RulesTests
    {
        public RulesTests()
        {
            // The assertion fails each test early if the shared window could not be created.
            Assert.NotNull(Fixture.Window);
        }

        [Fact]
        public void CalculateMatchesCloseWordsAboveTheLimitOnly()
        {
            keywordDistance kd = new keywordDistance();
            // "printing" is de-suffixed to "print" against "print".
            Assert.True(kd.calculate("printing", "print", 0.99));
            // With no limit given, the default accepts a two-word keyword that sits inside a
            // three-word phrase.
            Assert.True(kd.calculate("easy guitar chords", "guitar chords"));
            Assert.False(kd.calculate("piano", "guitar chords"));
            // An empty side never matches.
            Assert.False(kd.calculate("", "guitar"));
            // The score must be strictly above the limit.
            Assert.False(kd.calculate("guitar", "guitar", 1.0));
        }

        [Fact]
        public void ContainsFindsPhrasesAndTheirSentences()
        {
            keywordDistance kd = new keywordDistance();
            List<melratorKeyword> found = new List<melratorKeyword>();
            int count;
            // The keyword is given in capitals, yet the matches and the found phrase are
            // lowercase, so matching ignores case.
            string matches = kd.Contains("Learn easy guitar chords today. Play guitar chords for beginners tonight.", "Guitar Chords", found, out count);

            // The phrase occurs in both sentences, so the count is at least two.
            Assert.True(count >= 2);
            Assert.StartsWith("guitar chords", matches);
            melratorKeyword phrase = found.Single(k => k.keyword == "guitar chords");
            // source is a collection of SourceType values, and phrases found in this text are
            // marked FromCompetitors.
            Assert.Contains(melratorKeyword.SourceType.FromCompetitors, phrase.source);
            // The last sentence holding the phrase is kept.
            Assert.Contains(phrase.fraze, f => f.Fraza.Contains("play guitar chords for beginners tonight"));
            // melratorFraza compares equal by its sentence, so two identical sentences collapse to
            // one under Distinct.
            Assert.Single(new[] { new melratorFraza("Play guitar."), new melratorFraza("Play guitar.") }.Distinct());

            // Each of the six offset passes finds the phrase, then the word-by-word pass each word.
            kd.Contains("one two three four five six seven guitar chords end", "guitar chords", new List<melratorKeyword>(), out count);
            // Six phrase hits plus the two words "guitar" and "chords" make 8.
            Assert.Equal(8, count);
        }

        [Fact]
        public void LongTailsAreFoundFromTheTextsStartToItsEnd()
        {
            keywordDistance kd = new keywordDistance();
            List<melratorKeyword> found = new List<melratorKeyword>();
            // The second pass, from the keyword's second word, matches the text's first word.
            string text = "guitar chords for beginners";
            // "easy" is absent from the text, so only the pass that starts from "guitar" matches,
            // giving "guitar chords".
            kd.longTailKeyword(text.Split(' '), new[] { "easy", "guitar", "chords" }, text, found);
            // The keyword's first word comes after more than three other words.
            text = "play many songs every night with guitar easy chords";
            // "guitar" sits at index 6, and "easy" between it and "chords" gives "guitar easy
            // chords"; this text also gives "easy chords".
            kd.longTailKeyword(text.Split(' '), new[] { "guitar", "chords" }, text, found);

            // found is appended to in discovery order across both calls.
            Assert.Equal(new[] { "guitar chords", "guitar easy chords", "easy chords" }, found.Select(k => k.keyword));
        }

        [Fact]
        public void ContainsComparesWholeTagsThenTheirWords()
        {
            keywordDistance kd = new keywordDistance();
            int count;
            // The trailing true makes the text be read as comma-separated tags.
            string matches = kd.Contains("easy guitar chords,piano songs,guitar chords", "guitar chords", new List<melratorKeyword>(), out count, true);

            // "guitar chords" is already listed inside "easy guitar chords", so only the first
            // whole tag counts, then the two keyword words in each of the two tags.
            Assert.Equal("easy guitar chords", matches);
            // One whole tag plus two words in each of the two tags: 1 + 2 + 2 = 5.
            Assert.Equal(5, count);
        }

        [Fact]
        public void NestedPicksOneChoiceOfEachGroup()
        {
            // Choices are random, so the call is repeated, and every result must be one of the
            // four combinations.
            for (int i = 0; i < 20; i++)
            {
                string text = ytAnalyze.nested("a {b|c} d {e|f}");
                Assert.Contains(text, new[] { "a b d e", "a b d f", "a c d e", "a c d f" });
            }
            // An empty group is left as written.
            Assert.Equal("x {} y", ytAnalyze.nested("x {} y"));
            // Groups inside groups are resolved too, leaving no brace behind.
            Assert.DoesNotContain("{", ytAnalyze.nested("{one|{two|three}} end"));
        }

        [Fact]
        public void CryptoRandomSpansTheWholeInt32Range()
        {
            CryptoRandom random = new CryptoRandom();
            // Bounds at both Int32 extremes must not throw, and more than one distinct value in
            // twenty draws shows the result is not fixed.
            Assert.True(Enumerable.Range(0, 20).Select(i => random.Next(int.MinValue, int.MaxValue)).Distinct().Count() > 1);
        }

        [Fact]
        public void OreDateTimeReadsBothFormsAndMarksTheRestVeryOld()
        {
            DateTime then = DateTime.Now.AddDays(-10);
            // A local time written with a literal T and Z.
            string iso = then.ToString("yyyy-MM-dd'T'HH:mm:ss.000'Z'");
            string slashes = then.ToString("M/d/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);

            // With true, ytVideo.oreDateTime gives days, so ten days back is about 10.
            Assert.InRange(ytVideo.oreDateTime(iso, true), 9.99, 10.01);
            Assert.InRange(ytVideo.oreDateTime(slashes, true), 9.99, 10.01);
            // ytAnalyze.oreDateTime gives hours: 10 days is 10 * 24 = 240.
            Assert.InRange(ytAnalyze.oreDateTime(iso), 239.9, 240.1);
            Assert.InRange(ytAnalyze.oreDateTime(slashes), 239.9, 240.1);
            // Text in neither form gives 9999999999, which marks the video as very old.
            Assert.Equal(9999999999, ytVideo.oreDateTime("yesterday"));
            Assert.Equal(9999999999, ytAnalyze.oreDateTime("1/2/x 3:4:"));
        }

        [Fact]
        public void LastCheckTellsHowLongAgo()
        {
            Videos vid = new Videos();
            // An unset lastChecked reads as "never".
            Assert.Equal("never", vid.LastCheck);
            // Up to 60 minutes shows only minutes; 90 and 185 show hours and minutes; 30 hours
            // shows whole hours; then days; and 70 days shows as 2 months.
            var cases = new Dictionary<double, string>
            {
                { 45, "45 minutes ago" },
                { 60, "60 minutes ago" },
                { 90, "1 hour and 30 minutes ago" },
                { 185, "3 hours and 5 minutes ago" },
                { 30 * 60, "30 hours ago" },
                { 5 * 24 * 60, "5 days ago" },
                { 70 * 24 * 60, "2 months ago" },
            };
            foreach (var c in cases)
            {
                // The extra five seconds keep the elapsed time just past each whole minute, so it
                // is not cut one minute short while the test runs.
                vid.lastChecked = DateTime.Now.AddMinutes(-c.Key).AddSeconds(-5);
                Assert.Equal(c.Value, vid.LastCheck);
            }
        }
    }
}
