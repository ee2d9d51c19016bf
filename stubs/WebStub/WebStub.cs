// Local stand-in for the web services Multi_Lang_Blaster calls (YouTube Data API v3, YouTube pages
// and thumbnails, the gdata related feed, Google search and autocomplete, Google Translate, Amazon
// and eBay suggestions); answers from data.json.
//
// The program rewrites every URL scheme://host/path?query to <stub>/host/path?query, so the first
// path segment names the original host and the routing below switches on it.

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Xml.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WebStub
{
    public class StubServer
    {
        private const string Html = "text/html; charset=utf-8";
        private readonly List<JObject> videos, channels, pages;
        private readonly JObject suggestions, dictionary;
        private HttpListener listener;

        /// <summary>data.json beside the assembly. Test runners may shadow-copy assemblies, so the
        /// original location (CodeBase) is tried before the copy's Location.</summary>
        public static string DefaultDataFile
        {
            get
            {
                var asm = typeof(StubServer).Assembly;
                var dirs = new List<string> { AppDomain.CurrentDomain.BaseDirectory };
                try { dirs.Insert(0, Path.GetDirectoryName(asm.Location)); dirs.Insert(0, Path.GetDirectoryName(new Uri(asm.CodeBase).LocalPath)); }
                catch (Exception) { }
                string found = dirs.Select(d => Path.Combine(d, "data.json")).FirstOrDefault(File.Exists);
                return found ?? Path.Combine(dirs[0], "data.json");
            }
        }

        public StubServer(string dataFile)
        {
            // DateParseHandling.None keeps publishedAt exactly as written in the file.
            var settings = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };
            JObject data = JsonConvert.DeserializeObject<JObject>(File.ReadAllText(dataFile, Encoding.UTF8), settings);
            videos = data["videos"].Children<JObject>().ToList();
            channels = data["channels"].Children<JObject>().ToList();
            pages = data["pages"].Children<JObject>().ToList();
            suggestions = (JObject)data["suggestions"];
            dictionary = (JObject)data["dictionary"];
        }

        public static void Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:8089/";
            new StubServer(DefaultDataFile).Start(prefix);
            Console.WriteLine("WebStub listening on " + prefix);
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start(string prefix)
        {
            listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            new Thread(Loop) { IsBackground = true, Name = "WebStub" }.Start();
        }

        public void Stop()
        {
            if (listener == null) return;
            try { listener.Stop(); listener.Close(); } catch (Exception) { }
            listener = null;
        }

        private void Loop()
        {
            HttpListener l = listener;
            while (l != null && l.IsListening)
            {
                HttpListenerContext context;
                try { context = l.GetContext(); }
                catch (Exception) { break; }
                ThreadPool.QueueUserWorkItem(_ => Serve(context));
            }
        }

        // ---- plumbing ----

        private class Reply
        {
            public int Status = 200;
            public string Type = Html;
            public byte[] Body = new byte[0];
        }

        private static Reply Text(string body, string type = Html)
        {
            return new Reply { Type = type, Body = Encoding.UTF8.GetBytes(body) };
        }

        private static Reply Json(JToken json)
        {
            return Text(json.ToString(Formatting.None), "application/json; charset=utf-8");
        }

        private static Reply NotFound()
        {
            return new Reply { Status = 404, Type = "text/plain; charset=utf-8", Body = Encoding.UTF8.GetBytes("not found") };
        }

        private void Serve(HttpListenerContext context)
        {
            Reply reply;
            try { reply = Route(context.Request.RawUrl); }
            catch (Exception e) { reply = Text(e.ToString(), "text/plain; charset=utf-8"); reply.Status = 500; }
            try
            {
                HttpListenerResponse response = context.Response;
                response.StatusCode = reply.Status;
                response.ContentType = reply.Type;
                response.ContentLength64 = reply.Body.Length;
                response.OutputStream.Write(reply.Body, 0, reply.Body.Length);
                response.Close();
            }
            catch (Exception) { } // the client went away
        }

        private Reply Route(string rawUrl)
        {
            if (rawUrl.StartsWith("http", StringComparison.OrdinalIgnoreCase)) rawUrl = new Uri(rawUrl).PathAndQuery;
            int qm = rawUrl.IndexOf('?');
            string path = qm < 0 ? rawUrl : rawUrl.Substring(0, qm);
            NameValueCollection q = HttpUtility.ParseQueryString(qm < 0 ? "" : rawUrl.Substring(qm + 1), Encoding.UTF8);
            string[] seg = path.Trim('/').Split('/');
            string host = seg[0].ToLowerInvariant();
            if (host.StartsWith("www.")) host = host.Substring(4);
            string rest = "/" + string.Join("/", seg.Skip(1));

            switch (host + rest)
            {
                case "googleapis.com/youtube/v3/search": return ApiSearch(q);
                case "googleapis.com/youtube/v3/videos": return ApiVideos(q);
                case "googleapis.com/youtube/v3/channels": return ApiChannels(q);
                case "youtube.com/watch": return WatchPage(q["v"]);
                case "youtube.com/results": return ResultsPage(q["search_query"]);
                case "clients1.google.com/generate_204": return new Reply { Status = 204, Type = "text/plain" };
                case "clients1.google.com/complete/search": return Autocomplete(q);
                case "google.com/search": return GoogleSearch(q["q"], ToInt(q["start"], 0));
                case "completion.amazon.com/search/complete": return Amazon(q["q"]);
                case "ebay.com/sch/i.html": return Ebay(q["_nkw"]);
                case "translate.google.com/m": return Translate(q["q"], q["tl"]);
            }
            if (host == "i.ytimg.com" && seg.Length == 4 && seg[1] == "vi" && seg[3].EndsWith(".jpg"))
                return new Reply { Type = "image/jpeg", Body = BlankJpeg(320, 180) };
            if (host == "gdata.youtube.com" && seg.Length == 6 && rest.StartsWith("/feeds/api/videos/") && seg[5] == "related")
                return RelatedFeed(seg[4]);
            return NotFound();
        }

        // ---- data helpers ----

        private static int ToInt(string s, int fallback)
        {
            int n;
            return int.TryParse(s, out n) && n >= 0 ? n : fallback;
        }

        private static string S(JObject o, string key) { return (string)o[key] ?? ""; }

        /// <summary>Distinct lowercase words (letters and digits) of a text.</summary>
        private static List<string> Words(string text)
        {
            return Regex.Split((text ?? "").ToLowerInvariant(), @"[^\p{L}\p{N}]+").Where(w => w != "").Distinct().ToList();
        }

        /// <summary>How many of the given words occur as words in the text.</summary>
        private static int Score(List<string> words, string text)
        {
            var have = new HashSet<string>(Words(text));
            return words.Count(have.Contains);
        }

        private static string VideoText(JObject v) { return S(v, "title") + " " + S(v, "description") + " " + S(v, "tags"); }

        private static string FirstSentence(string text)
        {
            int end = text.IndexOf(". ");
            return end < 0 ? text : text.Substring(0, end + 1);
        }

        private JObject Video(string id) { return videos.FirstOrDefault(v => S(v, "id") == (id ?? "").Trim()); }

        private JObject Channel(string id) { return channels.FirstOrDefault(c => S(c, "id") == (id ?? "").Trim()); }

        private List<string> Phrases(string source) { return suggestions[source].Values<string>().ToList(); }

        // ---- YouTube Data API v3 ----

        private Reply ApiSearch(NameValueCollection q)
        {
            // This stub ignores part, key and every other parameter except q, maxResults and
            // pageToken, and ranks videos by how many query words appear in their title,
            // description and tags. The real search endpoint rejects requests that lack part.
            List<string> words = Words(q["q"]);
            List<JObject> ranked = videos
                .Select((v, i) => new { v, i, score = Score(words, VideoText(v)) })
                .Where(x => x.score > 0)
                .OrderByDescending(x => x.score).ThenBy(x => x.i)
                .Select(x => x.v).ToList();
            // Any maxResults of 1 or more is accepted here with no upper limit, while the real
            // endpoint allows at most 50.
            int max = Math.Max(1, ToInt(q["maxResults"], 5));
            int offset = ToInt(q["pageToken"], 0);
            var items = new JArray(ranked.Skip(offset).Take(max).Select(v => new JObject {
                ["kind"] = "youtube#searchResult",
                ["id"] = new JObject { ["kind"] = "youtube#video", ["videoId"] = S(v, "id") },
                ["snippet"] = new JObject { ["title"] = S(v, "title"), ["channelTitle"] = ChannelTitle(v) }
            }));
            var result = new JObject { ["kind"] = "youtube#searchListResponse" };
            // The page token here is a plain numeric offset written as text, whereas the real API
            // returns opaque tokens that cannot be computed.
            if (offset + max < ranked.Count) result["nextPageToken"] = (offset + max).ToString();
            result["pageInfo"] = new JObject { ["totalResults"] = ranked.Count, ["resultsPerPage"] = max };
            result["items"] = items;
            return Json(result);
        }

        private string ChannelTitle(JObject v)
        {
            JObject c = Channel(S(v, "channelId"));
            return c == null ? "" : S(c, "title");
        }

        private Reply ApiVideos(NameValueCollection q)
        {
            var items = new JArray();
            foreach (string id in (q["id"] ?? "").Split(','))
            {
                JObject v = Video(id);
                if (v == null) continue;
                items.Add(new JObject {
                    ["kind"] = "youtube#video",
                    ["id"] = S(v, "id"),
                    ["snippet"] = new JObject {
                        ["publishedAt"] = S(v, "publishedAt"),
                        ["channelId"] = S(v, "channelId"),
                        ["title"] = S(v, "title"),
                        ["description"] = S(v, "description"),
                        ["channelTitle"] = ChannelTitle(v),
                        ["tags"] = new JArray(S(v, "tags").Split(',').Select(t => t.Trim())),
                        ["categoryId"] = S(v, "categoryId")
                    },
                    ["statistics"] = new JObject {
                        ["viewCount"] = S(v, "views"),
                        ["likeCount"] = S(v, "likes"),
                        ["commentCount"] = S(v, "comments")
                    }
                });
            }
            return Json(new JObject { ["kind"] = "youtube#videoListResponse", ["items"] = items });
        }

        private Reply ApiChannels(NameValueCollection q)
        {
            var items = new JArray();
            // The whole id value is looked up as a single channel, while the real endpoint takes a
            // comma-separated list of ids, as ApiVideos does here.
            JObject c = Channel(q["id"]);
            if (c != null)
                items.Add(new JObject {
                    ["kind"] = "youtube#channel",
                    ["id"] = S(c, "id"),
                    ["statistics"] = new JObject {
                        ["subscriberCount"] = S(c, "subscribers"),
                        ["videoCount"] = videos.Count(v => S(v, "channelId") == S(c, "id")).ToString()
                    }
                });
            return Json(new JObject { ["kind"] = "youtube#channelListResponse", ["items"] = items });
        }

        // ---- YouTube pages, thumbnails, gdata feed ----

        private Reply WatchPage(string id)
        {
            JObject v = Video(id);
            if (v == null) return NotFound();
            string title = HttpUtility.HtmlEncode(S(v, "title"));
            return Text("<!DOCTYPE html><html><head><title>" + title + " - YouTube</title>\n" +
                "<meta name=\"title\" content=\"" + HttpUtility.HtmlAttributeEncode(S(v, "title")) + "\">\n" +
                "<meta name=\"keywords\" content=\"" + HttpUtility.HtmlAttributeEncode(S(v, "tags")) + "\">\n" +
                "</head><body><h1>" + title + "</h1><p>" + HttpUtility.HtmlEncode(S(v, "description")) + "</p></body></html>");
        }

        /// <summary>Results page whose only content is the count of videos containing the phrase.</summary>
        private Reply ResultsPage(string query)
        {
            string phrase = (query ?? "").Trim().Trim('"').Trim();
            int count = phrase == "" ? 0 : videos.Count(v =>
                VideoText(v).IndexOf(phrase, StringComparison.OrdinalIgnoreCase) >= 0);
            return Text("<!DOCTYPE html><html><head><title>" + HttpUtility.HtmlEncode(query) + " - YouTube</title></head><body>\n" +
                "<div id=\"results\"><p class=\"num-results first-focus\">About " + count + " results</p></div>\n</body></html>");
        }

        private Reply RelatedFeed(string id)
        {
            JObject video = Video(id);
            if (video == null) return NotFound();
            XNamespace atom = "http://www.w3.org/2005/Atom", yt = "http://gdata.youtube.com/schemas/2007";
            var feed = new XElement(atom + "feed", new XAttribute("xmlns", atom.NamespaceName), new XAttribute(XNamespace.Xmlns + "yt", yt),
                new XElement(atom + "id", "http://gdata.youtube.com/feeds/api/videos/" + id + "/related"),
                new XElement(atom + "title", "Videos related to '" + S(video, "title") + "'"));
            foreach (string rid in video["related"].Values<string>())
            {
                JObject r = Video(rid);
                if (r == null) continue;
                feed.Add(new XElement(atom + "entry",
                    new XElement(atom + "id", "http://gdata.youtube.com/feeds/api/videos/" + rid),
                    new XElement(atom + "published", S(r, "publishedAt")),
                    new XElement(atom + "title", S(r, "title")),
                    new XElement(atom + "author", new XElement(atom + "name", ChannelTitle(r))),
                    new XElement(yt + "statistics", new XAttribute("viewCount", S(r, "views")))));
            }
            return Text("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n" + feed.ToString(), "application/atom+xml; charset=utf-8");
        }

        /// <summary>A uniform mid-grey baseline JPEG: every 8x8 block is DC 0 and end-of-block.</summary>
        private static byte[] BlankJpeg(int width, int height)
        {
            var b = new List<byte>();
            Action<int[]> add = xs => b.AddRange(xs.Select(x => (byte)x));
            add(new[] { 0xFF, 0xD8 });                                        // SOI
            add(new[] { 0xFF, 0xDB, 0, 67, 0 });                              // DQT, table 0:
            add(Enumerable.Repeat(1, 64).ToArray());                          //   all ones
            add(new[] { 0xFF, 0xC0, 0, 11, 8, height >> 8, height & 255,     // SOF0, 8-bit,
                        width >> 8, width & 255, 1, 1, 0x11, 0 });            //   one grey component
            foreach (int tableClass in new[] { 0x00, 0x10 })                  // DHT, DC 0 and AC 0:
            {                                                                 //   one 1-bit code "0"
                add(new[] { 0xFF, 0xC4, 0, 20, tableClass, 1 });              //   for symbol 0
                add(new int[15]);
                add(new[] { 0 });
            }
            add(new[] { 0xFF, 0xDA, 0, 8, 1, 1, 0x00, 0, 63, 0 });            // SOS
            int bits = 2 * ((width + 7) / 8) * ((height + 7) / 8);            // "0" + "0" per block
            add(new int[bits / 8]);
            if (bits % 8 != 0) add(new[] { 0xFF >> (bits % 8) });             // pad with 1 bits
            add(new[] { 0xFF, 0xD9 });                                        // EOI
            return b.ToArray();
        }

        // ---- Google ----

        private Reply Autocomplete(NameValueCollection q)
        {
            string raw = q["q"] ?? "";
            string key = raw.Trim().ToLowerInvariant();
            string callback = q["callback"] ?? "google.sbox.p50";
            List<string> found = key == "" ? new List<string>() :
                Phrases("youtube").Where(s => s.ToLowerInvariant().StartsWith(key)).Take(10).ToList();
            string body = found.Count == 0
                ? "[" + JsonConvert.ToString(raw) + ",[],{\"k\":1}]"
                : "[" + JsonConvert.ToString(raw) + ",[" + string.Join(",", found.Select(s => "[" + JsonConvert.ToString(s) + ",0]")) + "],{\"k\":1,\"q\":\"x\"}]";
            return Text(callback + " && " + callback + "(" + body + ")", "text/javascript; charset=utf-8");
        }

        private Reply GoogleSearch(string query, int start)
        {
            List<string> words = Words(query);
            var all = pages.Select(p => new[] { S(p, "link"), S(p, "title"), S(p, "snippet") })
                .Concat(videos.Select(v => new[] { "https://www.youtube.com/watch?v=" + S(v, "id"), S(v, "title"), FirstSentence(S(v, "description")) }))
                .Select((r, i) => new { r, i, score = Score(words, r[1] + " " + r[2]) })
                .Where(x => x.score > 0)
                .OrderByDescending(x => x.score).ThenBy(x => x.i)
                .Skip(start).Take(10);
            var html = new StringBuilder("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>" +
                HttpUtility.HtmlEncode(query) + " - Google Search</title></head><body><div id=\"search\"><div id=\"ires\">\n");
            foreach (var x in all)
                html.Append("<div class=\"g\"><h3 class=\"r\"><a href=\"" + HttpUtility.HtmlAttributeEncode(x.r[0]) + "\">" +
                    HttpUtility.HtmlEncode(x.r[1]) + "</a></h3><div class=\"s\"><span class=\"st\">" +
                    HttpUtility.HtmlEncode(x.r[2]) + "</span></div></div>\n");
            html.Append("</div></div></body></html>");
            return Text(html.ToString());
        }

        private Reply Translate(string text, string to)
        {
            JObject words = dictionary[(to ?? "").Trim().ToLowerInvariant()] as JObject;
            // The text is translated word by word from the dictionary, unknown words are kept, and
            // the source language is ignored, unlike the real service, which translates whole
            // sentences.
            string result = string.Join(" ", (text ?? "").Split((char[])null, StringSplitOptions.RemoveEmptyEntries)
                .Select(w => words != null && words[w.ToLowerInvariant()] != null ? (string)words[w.ToLowerInvariant()] : w));
            // The program reads the text up to the next '<' and does not decode entities.
            result = result.Replace("<", "");
            return Text("<!DOCTYPE html><html><head><title>Google Translate</title></head><body>" +
                "<div class=\"top\"><form action=\"/m\"><input type=\"text\" name=\"q\"><input type=\"submit\" value=\"Translate\"></form></div>" +
                "<div class=\"result-container\">" + result + "</div></body></html>");
        }

        // ---- Amazon and eBay ----

        private Reply Amazon(string query)
        {
            string key = (query ?? "").Trim();
            List<string> found = key == "" ? new List<string>() :
                Phrases("amazon").Where(s => s.StartsWith(key, StringComparison.OrdinalIgnoreCase)).ToList();
            return Json(new JArray(query ?? "", new JArray(found), new JArray(new JObject()), new JArray()));
        }

        private Reply Ebay(string query)
        {
            string key = (query ?? "").Trim();
            List<string> words = Words(key);
            List<string> related = Phrases("ebay")
                .Where(s => !s.Equals(key, StringComparison.OrdinalIgnoreCase) && Score(words, s) > 0).ToList();
            var html = new StringBuilder("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>" + HttpUtility.HtmlEncode(key) +
                " | eBay</title></head><body><div id=\"mainContent\">\n<div id=\"s-answer-region-above-river\"><span>Related:</span>");
            foreach (string s in related)
                html.Append(" <a href=\"https://www.ebay.com/sch/i.html?_nkw=" + HttpUtility.UrlEncode(s) + "&amp;_sacat=0\">" + HttpUtility.HtmlEncode(s) + "</a>");
            html.Append("</div>\n<ul class=\"srp-results\"><li>" + related.Count + " related searches</li></ul>\n</div></body></html>");
            return Text(html.ToString());
        }
    }
}
