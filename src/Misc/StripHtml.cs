using System.Text.RegularExpressions;

namespace Multi_Lang_Blaster.Misc
{
    public static class StripHtml
    {
        /// <summary>
        /// Returns the text with every HTML tag removed; entities are left as they are.
        /// </summary>
        public static string StripHTML(string source)
        {
            return Regex.Replace(source, "<.*?>", "", RegexOptions.Singleline);
        }
    }
}
