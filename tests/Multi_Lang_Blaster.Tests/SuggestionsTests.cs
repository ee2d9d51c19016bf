/*
 * Checks that Win.Suggestions returns rows of phrase, source and a third field from YouTube,
 * Amazon and EBay, and that Translator translates word by word.
 */
using Multi_Lang_Blaster.surse;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Multi_Lang_Blaster.Tests
{
    public class SuggestionsTests
    {
        private readonly Win win = Fixture.Window;

        [Fact]
        public void SuggestionsComeFromTheThreeSourcesOnceEach()
        {
            win.set.also_generate_competitors = true;
            List<string[]> rows = win.Suggestions("guitar lessons");
            // The window is shared, so the flag is turned off before any assertion can fail and
            // leave it on.
            win.set.also_generate_competitors = false;

            // Distinct keeps first-seen order, so YouTube rows must come before Amazon rows and
            // Amazon rows before EBay rows.
            Assert.Equal(new[] { "YouTube", "Amazon", "EBay" }, rows.Select(r => r[1]).Distinct());
            Assert.Equal(rows.Count, rows.Select(r => r[0]).Distinct().Count());
            Assert.Equal(new[] { "guitar lessons for beginners", "YouTube", "4" }, rows.First(r => r[0] == "guitar lessons for beginners"));
            Assert.Contains(rows, r => r[0] == "guitar lessons book" && r[1] == "Amazon");
            Assert.Contains(rows, r => r[0] == "guitar strings" && r[1] == "EBay");
            Assert.Empty(win.Suggestions("g"));
            // With competitors off, the third field is empty in every row.
            Assert.All(win.Suggestions("guitar lessons"), r => Assert.Equal("", r[2]));
        }

        [Fact]
        public void TranslationIsWordByWord()
        {
            Translator translator = new Translator();
            Assert.Equal("guitarra lecciones", translator.GetTranslation("guitar lessons", "en", "es"));
            Assert.Equal("guitare leçons", translator.GetTranslation("guitar lessons", "en", "fr"));
        }
    }
}
