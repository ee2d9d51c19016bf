/*
 * Collects keyword ideas from Amazon autocomplete and eBay related searches, and translates a
 * keyword through the Google Translate mobile page. Each method makes its own Download, scrapes or
 * parses the response, and on failure logs it and returns an empty result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;

namespace Multi_Lang_Blaster.surse
{
    public class Translator
    {
        /// <summary>
        /// Keywords of length 0 or 1 return an empty list without any request.
        /// </summary>
        public List<Module0.Itemz> GetSuggestions(string main_keyword)
        {
            

            List<Module0.Itemz> items = new List<Module0.Itemz>();
            if (main_keyword.Length <= 1) return items;
            Misc.Download dd = new Misc.Download(15000);
            
            try {
                string response = dd.download("http://completion.amazon.com/search/complete?search-alias=aps&client=amazon-search-ui&mkt=1&q="+HttpUtility.UrlEncode(main_keyword),"");
                dynamic json=Newtonsoft.Json.JsonConvert.DeserializeObject(response);
                // The completion response is a JSON array whose second element is the list of
                // suggested phrases.
                foreach (var k in json[1]){
                    string text = Multi_Lang_Blaster.Misc.StripHtml.StripHTML(k.ToString());

                    Module0.Itemz itm = new Module0.Itemz(text,"Amazon" );
                            // Duplicates are filtered only as far as Itemz equality recognises
                            // them.
                            if (!items.Contains(itm))
                                items.Add(itm);
                    

                }
            } catch (Exception e) {
                Win.wn.log(e.ToString(), "GetSuggestions2", Win.LogType.Warning);
            }
            
            return items;
        }

        public List<Module0.Itemz> GetSuggestions2(string main_keyword)
        {
            
            List<Module0.Itemz> items = new List<Module0.Itemz>();
            if (main_keyword.Length<=1) return items;
            Misc.Download dd = new Misc.Download(15000);
            
            try {
                 string response = dd.download("https://www.ebay.com/sch/i.html?_nkw=" + HttpUtility.UrlEncode(main_keyword));
               
                // Cuts the page from the related-searches marker to the next closing div. If the
                // marker is missing, IndexOf gives -1, Substring throws, and the list comes back
                // empty after logging.
                response = response.Substring(response.IndexOf("s-answer-region-above-river"));
                response = response.Substring(0, response.IndexOf("</div>"));
                // Captures each phrase between "?_nkw=" and the following escaped ampersand in the
                // links of that block.
                MatchCollection phrasesList = Regex.Matches(response, @"\?_nkw\=(.*?)\&amp\;", RegexOptions.Singleline);
                foreach (Match phraseMatch in phrasesList) {
                    string text = Multi_Lang_Blaster.Misc.StripHtml.StripHTML(phraseMatch.Groups[1].Value);
                    // The phrase is URL-encoded inside an HTML attribute, so entities are undone
                    // first and query escaping second.
                    text = HttpUtility.HtmlDecode(text);
                    text = HttpUtility.UrlDecode(text);
                    Module0.Itemz itm = new Module0.Itemz(text, "EBay");
                    if (!items.Contains(itm))
                        items.Add(itm);
                    
                }
            } catch (Exception e) {
                Win.wn.log(e.ToString(), "GetSuggestions2", Win.LogType.Warning);
            }
            
            return items;
        }

        public string GetTranslation(string keyword, string original_language, string to_language) {
            string result = "";
            Misc.Download dd = new Misc.Download(15000);
            
            
                // The download sits outside any try, so a failure here reaches the caller instead
                // of being logged.
                string response = dd.download("https://translate.google.com/m?sl=" + original_language + "&tl="+to_language+"&ie=UTF-8&q=" + HttpUtility.UrlEncode(keyword));
                try {
                    // If either marker is missing, Substring throws; the error is logged and the
                    // translation comes back empty.
                    response = response.Substring(response.IndexOf("</form>"));
                    response = response.Substring(response.IndexOf("</div>"));
                } catch (Exception e) {
                    Win.wn.log(e.ToString(), "GetTranslation", Win.LogType.Warning);
                    return result;
                }

                // Captures the text of the first div opened right after a closing tag. With no
                // match the result is "".
                result = System.Text.RegularExpressions.Regex.Match(response, @">\<div.*?\>(.*?)\<").Groups[1].Value;
            
            return result;
        }
    }
}
