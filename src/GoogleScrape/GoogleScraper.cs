using Multi_Lang_Blaster;
using Multi_Lang_Blaster.Misc;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Web;

namespace GoogleScrape
{
    /// <summary>
    /// One Google result: where it links, its title and its snippet.
    /// </summary>
    public class ScrapedItems
    {
        public string link = "";
        public string title = "";
        public string description = "";
    }

    /// <summary>
    /// Reads Google's classic results pages, ten results a page, through the given Download.
    /// </summary>
    public class GoogleScraper
    {
        private Download download;

        public GoogleScraper(Download download)
        {
            this.download = download;
        }

        /// <summary>
        /// Returns up to maxResults results in page order, with the settings' proxy applied. A
        /// given analysis ends the scrape once its stop is set. askCaptcha is not read: there is
        /// no captcha handling here, so a page without results ends the scrape.
        /// </summary>
        public List<ScrapedItems> ScrapeItems(string keyword, Settings settings, int maxResults, bool askCaptcha, ytAnalyze analyze)
        {
            List<ScrapedItems> items = new List<ScrapedItems>();
            download.Proxy = settings.GetProxy();
            Regex result = new Regex("<h3 class=\"r\"><a href=\"(.*?)\".*?>(.*?)</a></h3>.*?<span class=\"st\">(.*?)</span>", RegexOptions.Singleline);
            for (int start = 0; items.Count < maxResults; start += 10)
            {
                if (analyze != null && analyze.stop)
                    break;
                string page = download.download("https://www.google.com/search?q=" + HttpUtility.UrlEncode(keyword) + "&start=" + start);
                MatchCollection matches = result.Matches(page);
                if (matches.Count == 0)
                    break;
                foreach (Match m in matches)
                {
                    if (items.Count >= maxResults)
                        break;
                    ScrapedItems item = new ScrapedItems();
                    item.link = HttpUtility.HtmlDecode(m.Groups[1].Value);
                    item.title = HttpUtility.HtmlDecode(StripHtml.StripHTML(m.Groups[2].Value));
                    item.description = HttpUtility.HtmlDecode(StripHtml.StripHTML(m.Groups[3].Value));
                    items.Add(item);
                }
            }
            return items;
        }
    }
}
