/*
 * Counts how many YouTube results an exact-phrase search for a keyword reports, by scraping the
 * results page.
 */
using System;
using System.Text.RegularExpressions;
using System.Web;

namespace Multi_Lang_Blaster.surse
{
    public class YouTube
    {
        public Int32 getCompetitiorsForKeyword(string keyword) {
            
            Misc.Download dd = new Misc.Download(15000);
            string res = dd.download("https://www.youtube.com/results?search_query=%22"+HttpUtility.UrlEncode(keyword)+"%22");
            int info_result = -1;
            try {
                // Takes the text after the num-results marker up to the next tag and drops
                // thousands separators.
                string str = System.Text.RegularExpressions.Regex.Match(res, @"num\-results.*?\>(.*?)\<", RegexOptions.Singleline).Groups[1].Value.Replace(",", "").Replace(".", "");
                string nr = "";
                // Keeps only digits: "About 1,234 results" gives "1234".
                for (int i = 0; i < str.Length; i++) { if (char.IsDigit(str[i])) nr += str[i].ToString(); }

                // A failed TryParse sets info_result to 0. So 0 means no count was found, and -1
                // is returned only when an exception is thrown before this line.
                Int32.TryParse(nr, out info_result);
            } catch (Exception e) {

            }
            
            
            
            return info_result;
        }
    }
}
