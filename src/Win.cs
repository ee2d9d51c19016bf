/*
 * Builds and runs the application's single window: tabs for tracking video ranks, researching a
 * keyword, collecting suggestions and a translation, and editing settings, above a shared log
 * list. The constructor loads settings before anything else, because the campaign folder, the API
 * key and the saved videos all depend on them. Slow jobs go through Background, which runs them on
 * a worker thread, logs any exception and then posts a completion step back to the window's
 * thread. Tracked videos and their timelines are kept as XML files under data\<campaign>, and
 * adding, reloading and saving the video list all lock the list itself.
 */
using Multi_Lang_Blaster.melratorYT;
using Multi_Lang_Blaster.Misc;
using Multi_Lang_Blaster.surse;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace Multi_Lang_Blaster
{
    /// <summary>
    /// The main window: one tab a group of jobs, the log list below them. Work runs on background
    /// threads and comes back to the window through Invoke.
    /// </summary>
    public class Win : Form
    {
        /// <summary>
        /// Each log line holds the member's name as text, so renaming a member changes what the log
        /// shows.
        /// </summary>
        public enum LogType
        {
            Error,
            Information,
            Warning
        }

        /// <summary>
        /// The constructor sets this to the window it is building, so it points at the main form.
        /// </summary>
        public static Win wn;

        /// <summary>
        /// The exe's folder, ending in a separator.
        /// </summary>
        public static string dir = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\') + Path.DirectorySeparatorChar;

        /// <summary>
        /// This is plain concatenation with no separator added, so it relies on dir ending in one
        /// and needs a relative argument: GetPath("data\\x.srt") gives the exe folder followed by
        /// data\x.srt.
        /// </summary>
        public static string GetPath(string path)
        {
            return dir + path;
        }

        /// <summary>
        /// This holds the defaults until the constructor swaps in the saved settings, and
        /// SaveSettings later edits this same instance in place.
        /// </summary>
        public Settings set = new Settings();

        /// <summary>
        /// It is read again on every use, so campaign file paths switch as soon as SaveSettings
        /// stores a new name.
        /// </summary>
        public string SelectedCampaign
        {
            get { return set.selected_campaign; }
        }

        /// <summary>
        /// Serializes log calls from all threads, so the order of lines in the file matches the
        /// order in which they are posted to the list.
        /// </summary>
        private readonly object logLock = new object();
        private ListBox logList = new ListBox();
        private TabControl tabs = new TabControl();

        private TextBox campaignBox = new TextBox();
        private TextBox apiKeyBox = new TextBox();
        private CheckBox useProxyBox = new CheckBox();
        private TextBox proxyIpBox = new TextBox();
        private NumericUpDown proxyPortBox = new NumericUpDown();
        private TextBox proxyUserBox = new TextBox();
        private TextBox proxyPassBox = new TextBox();
        private CheckBox safeBox = new CheckBox();
        private CheckBox googleSentencesBox = new CheckBox();
        private CheckBox relatedBox = new CheckBox();
        private CheckBox keywordsBox = new CheckBox();
        private CheckBox competitorsBox = new CheckBox();

        /// <summary>
        /// Background checks and saves share this list, and code that adds to it, clears it or
        /// serializes it locks the list object.
        /// </summary>
        internal List<Videos> videos = new List<Videos>();
        private TextBox linkBox = new TextBox();
        private TextBox videoKeywordBox = new TextBox();
        private TextBox noteBox = new TextBox();
        private Button checkButton;
        private ListView videoList;
        private ListView timelineList;

        /// <summary>
        /// Analyze and Load replace this object, so Stop, Save, Generate, Captions and Density act
        /// on the latest one.
        /// </summary>
        private ytAnalyze analyze = new ytAnalyze();
        /// <summary>
        /// The StartAnalysis worker replaces this list, and ShowAnalysis reads it on the window's
        /// thread only after that worker has finished.
        /// </summary>
        private List<ytVideo> competitors = new List<ytVideo>();
        private TextBox researchKeywordBox = new TextBox();
        private NumericUpDown maxResultsBox = new NumericUpDown();
        private Label statusLabel = new Label();
        private ListView competitorList;
        private Label averagesLabel = new Label();
        private ListView keywordList;
        private TextBox suggestedTagsBox = new TextBox();
        private TextBox titleBox = new TextBox();
        private TextBox descriptionBox = new TextBox();
        private TextBox tagsBox = new TextBox();
        private NumericUpDown captionStartBox = new NumericUpDown();
        private NumericUpDown captionEndBox = new NumericUpDown();
        private ListBox phraseList = new ListBox();
        private ListView densityList;

        private TextBox suggestKeywordBox = new TextBox();
        private ListView suggestionList;
        private TextBox translateKeywordBox = new TextBox();
        private TextBox fromLanguageBox = new TextBox();
        private TextBox toLanguageBox = new TextBox();
        private TextBox translationBox = new TextBox();

        public Win()
        {
            wn = this;
            // When Load returns null, the defaults built with the field stay in use.
            Settings saved = set.Load();
            if (saved != null)
                set = saved;
            // This runs before LoadVideos, so the campaign folder exists and the API key is set
            // before any saved data is read or any job starts.
            ApplySettings();

            Text = "Multi Lang Blaster";
            Size = new Size(1200, 780);
            tabs.Dock = DockStyle.Fill;
            logList.Dock = DockStyle.Bottom;
            logList.Height = 140;
            logList.HorizontalScrollbar = true;
            Controls.Add(tabs);
            Controls.Add(logList);

            BuildRankTrackerTab();
            BuildResearchTab();
            BuildSuggestionsTab();
            BuildSettingsTab();
            // This comes last because ShowVideos fills videoList and timelineList, which exist
            // only once the Rank Tracker tab is built.
            LoadVideos();
        }

        /// <summary>
        /// Creates data\campaign\Images and logs beside the exe, and sets the API key: the custom
        /// one, or the default when that is empty.
        /// </summary>
        private void ApplySettings()
        {
            ytAPI.APIKEY = set.custom_api_key == "" ? ytAPI.def_api : set.custom_api_key;
            // CreateDirectory also creates missing parent folders and does nothing when a folder
            // already exists, so SaveSettings can call this again.
            Directory.CreateDirectory(Path.Combine(dir, "data", SelectedCampaign, "Images"));
            Directory.CreateDirectory(Path.Combine(dir, "logs"));
        }

        /// <summary>
        /// Shows the line in the log list and appends it to logs/log.txt; callable from any thread.
        /// </summary>
        public void log(string text, string where = "", LogType type = LogType.Information)
        {
            // Each line is a timestamp, the type's name, an optional [where] tag and then the
            // text, for example the timestamp followed by "Warning [load analysis] No saved
            // analysis for cats".
            string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + type + (where == "" ? "" : " [" + where + "]") + " " + text;
            lock (logLock)
            {
                try
                {
                    // A failed write is dropped, so logging never throws because of the disk, and
                    // the line still reaches the list below.
                    File.AppendAllText(Path.Combine(dir, "logs", "log.txt"), line + Environment.NewLine);
                }
                catch (Exception)
                {
                }
                // Calls from worker threads are posted to the window's thread, and posting inside
                // the lock keeps the list in the same order as the file.
                if (InvokeRequired)
                    BeginInvoke(new Action(() => ShowLogLine(line)));
                else
                    ShowLogLine(line);
            }
        }

        private void ShowLogLine(string line)
        {
            logList.Items.Add(line);
            // Scrolls the list so the newest line is in view.
            logList.TopIndex = logList.Items.Count - 1;
        }

        #region layout helpers

        private TabPage AddTab(string title)
        {
            TabPage page = new TabPage(title);
            tabs.TabPages.Add(page);
            return page;
        }

        /// <summary>
        /// Returns the control it was given, so callers can go on setting properties, as with
        /// phraseList's Height. A null text leaves the control's existing text, such as the "en"
        /// and "es" defaults set elsewhere.
        /// </summary>
        private T Put<T>(Control parent, T control, int x, int y, int width, string text = null) where T : Control
        {
            control.Location = new Point(x, y);
            control.Width = width;
            if (text != null)
                control.Text = text;
            parent.Controls.Add(control);
            return control;
        }

        private Button PutButton(Control parent, int x, int y, int width, string text, EventHandler click)
        {
            Button button = Put(parent, new Button(), x, y, width, text);
            button.Click += click;
            return button;
        }

        private ListView PutList(Control parent, int x, int y, int width, int height, params string[] columns)
        {
            ListView list = Put(parent, new ListView(), x, y, width);
            list.Height = height;
            list.View = View.Details;
            list.FullRowSelect = true;
            list.HideSelection = false;
            foreach (string column in columns)
                list.Columns.Add(column, Math.Max(60, (width - 25) / columns.Length));
            return list;
        }

        private void Fill<T>(ListView list, IEnumerable<T> items, Func<T, object[]> row)
        {
            // BeginUpdate holds off repainting until EndUpdate, so a full rebuild is drawn only
            // once.
            list.BeginUpdate();
            list.Items.Clear();
            foreach (T item in items)
                list.Items.Add(new ListViewItem(row(item).Select(o => Convert.ToString(o)).ToArray()));
            list.EndUpdate();
        }

        /// <summary>
        /// Runs work on a background thread, logging its errors, then done on the window's thread.
        /// </summary>
        private void Background(string what, Action work, Action done)
        {
            Thread thread = new Thread(() =>
            {
                try
                {
                    work();
                }
                catch (Exception ex)
                {
                    log(ex.ToString(), what, LogType.Error);
                }
                // The done step runs even after work has thrown, so it must cope with partial
                // results. CheckVideos relies on this to re-enable its button.
                BeginInvoke(done);
            });
            // A background thread does not keep the process alive once the window closes.
            thread.IsBackground = true;
            thread.Start();
        }

        #endregion

        #region Rank Tracker

        private void BuildRankTrackerTab()
        {
            TabPage page = AddTab("Rank Tracker");
            Put(page, new Label(), 8, 11, 40, "Link");
            Put(page, linkBox, 50, 8, 300);
            Put(page, new Label(), 360, 11, 60, "Keyword");
            Put(page, videoKeywordBox, 420, 8, 200);
            Put(page, new Label(), 630, 11, 40, "Note");
            Put(page, noteBox, 670, 8, 200);
            PutButton(page, 880, 6, 80, "Add", AddVideo);
            checkButton = PutButton(page, 970, 6, 120, "Check all", CheckVideos);
            videoList = PutList(page, 8, 38, 1160, 300, "Title", "Keyword", "Rank", "Old rank", "Top rank", "Google rank", "Views", "Likes", "Comments", "Last check", "Note");
            // Selecting a row shows that video's timeline. The row index works as a list index
            // because ShowVideos adds rows in list order.
            videoList.SelectedIndexChanged += (sender, e) => ShowTimeline();
            timelineList = PutList(page, 8, 345, 600, 200, "Date", "YouTube rank", "Google rank", "Views");
        }

        private void AddVideo(object sender, EventArgs e)
        {
            // The lock is taken because a running check may be saving this list on a worker
            // thread. The link and keyword are trimmed, but the note is kept exactly as typed.
            lock (videos)
                videos.Add(new Videos(linkBox.Text.Trim(), videoKeywordBox.Text.Trim(), true, true, noteBox.Text));
            SaveVideos();
            ShowVideos();
        }

        private void CheckVideos(object sender, EventArgs e)
        {
            // The button stays disabled until the done step runs, so two checks never overlap.
            checkButton.Enabled = false;
            // This is a snapshot, so videos added during a check are not enumerated and wait for
            // the next check.
            List<Videos> toCheck = videos.ToList();
            Background("check videos", () =>
            {
                foreach (Videos vid in toCheck)
                    new ytFunctions().checkVideo(vid);
                // The save runs on the worker thread and takes the list lock itself.
                SaveVideos();
            }, () =>
            {
                ShowVideos();
                checkButton.Enabled = true;
            });
        }

        private void ShowVideos()
        {
            // Filled from a copy, so a concurrent addition cannot change the list while its rows
            // are being built.
            Fill(videoList, videos.ToList(), v => new object[] { v.title, v.keyword, v.rank, v.oldRank, v.topRank, v.googleRank, v.views, v.likes, v.comments, v.LastCheck, v.note });
            // Refilling clears the selection, so this normally empties the timeline until a row is
            // picked again.
            ShowTimeline();
        }

        private void ShowTimeline()
        {
            List<ytTimeline> timeline = new List<ytTimeline>();
            // With no row selected, the empty list is shown.
            if (videoList.SelectedIndices.Count > 0)
                timeline = videos[videoList.SelectedIndices[0]].listaTimeline;
            Fill(timelineList, timeline.ToList(), t => new object[] { t.getChartDate(), t.ytRank, t.googleRank, t.views });
        }

        private string CampaignFile(string name)
        {
            // For example, the name "videos" in campaign c gives data\c\videos.xml under the exe
            // folder. Timelines use the video's ytID as the name.
            return Path.Combine(dir, "data", SelectedCampaign, name + ".xml");
        }

        /// <summary>
        /// Saves the tracked videos to videos.xml in the campaign folder, and each one's timeline,
        /// which Videos leaves out of its XML, to a file named by its ytID.
        /// </summary>
        internal void SaveVideos()
        {
            try
            {
                // Holding the lock through both writes makes videos.xml and the timeline files
                // come from the same state of the list.
                lock (videos)
                {
                    // StreamWriter replaces any file that is already there.
                    using (StreamWriter w = new StreamWriter(CampaignFile("videos")))
                        new XmlSerializer(typeof(List<Videos>)).Serialize(w, videos);
                    foreach (Videos vid in videos)
                        using (StreamWriter w = new StreamWriter(CampaignFile(vid.ytID)))
                            new XmlSerializer(typeof(List<ytTimeline>)).Serialize(w, vid.listaTimeline);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged instead of thrown, so callers on either thread carry on.
                log(ex.ToString(), "save videos", LogType.Error);
            }
        }

        internal void LoadVideos()
        {
            try
            {
                lock (videos)
                {
                    // The list is cleared first, so a campaign with no videos.xml loads as empty
                    // instead of keeping the previous campaign's videos.
                    videos.Clear();
                    if (File.Exists(CampaignFile("videos")))
                        using (StreamReader r = new StreamReader(CampaignFile("videos")))
                            videos.AddRange((List<Videos>)new XmlSerializer(typeof(List<Videos>)).Deserialize(r));
                    // A video whose timeline file is missing keeps whatever timeline its
                    // deserialized object already holds. An unreadable timeline file stops the
                    // loop here, so later timelines are not read.
                    foreach (Videos vid in videos)
                        if (File.Exists(CampaignFile(vid.ytID)))
                            using (StreamReader r = new StreamReader(CampaignFile(vid.ytID)))
                                vid.listaTimeline = (List<ytTimeline>)new XmlSerializer(typeof(List<ytTimeline>)).Deserialize(r);
                }
            }
            catch (Exception ex)
            {
                log(ex.ToString(), "load videos", LogType.Error);
            }
            // This sits outside the try, so the lists are refreshed even when loading failed.
            ShowVideos();
        }

        #endregion

        #region Research

        private void BuildResearchTab()
        {
            TabPage page = AddTab("Research");
            Put(page, new Label(), 8, 11, 60, "Keyword");
            Put(page, researchKeywordBox, 70, 8, 200);
            Put(page, new Label(), 280, 11, 55, "Results");
            Put(page, maxResultsBox, 335, 8, 60);
            // Raising Minimum above the box's default value of 0 lifts that value to 20, so an
            // untouched box asks for 20 results.
            maxResultsBox.Minimum = 20;
            maxResultsBox.Maximum = 200;
            maxResultsBox.Increment = 20;
            PutButton(page, 405, 6, 70, "Analyze", StartAnalysis);
            // The flag is set on whichever analysis the field holds at the moment of the click.
            PutButton(page, 480, 6, 55, "Stop", (sender, e) => analyze.stop = true);
            // Save and Load both take the file name from the keyword box, so loading needs the
            // same keyword typed in.
            PutButton(page, 540, 6, 55, "Save", (sender, e) => analyze.Save(researchKeywordBox.Text.Trim() + ".xml"));
            PutButton(page, 600, 6, 55, "Load", LoadAnalysis);
            Put(page, statusLabel, 665, 11, 500);
            competitorList = PutList(page, 8, 38, 680, 180, "Title", "Channel", "Views", "Likes", "Comments", "Subscribers", "Views a day", "Rank", "Score");
            Put(page, averagesLabel, 8, 223, 680);
            keywordList = PutList(page, 8, 245, 440, 300, "Keyword", "Score", "Source", "Occurance");
            Put(page, suggestedTagsBox, 455, 245, 233);
            suggestedTagsBox.Multiline = true;
            suggestedTagsBox.Height = 300;
            suggestedTagsBox.ScrollBars = ScrollBars.Vertical;

            PutButton(page, 700, 36, 80, "Generate", Generate);
            PutButton(page, 785, 36, 80, "Density", ShowDensity);
            Put(page, new Label(), 872, 41, 35, "From");
            Put(page, captionStartBox, 907, 38, 55);
            Put(page, new Label(), 967, 41, 20, "to");
            Put(page, captionEndBox, 987, 38, 55);
            // The chained assignment gives both boxes the same maximum.
            captionStartBox.Maximum = captionEndBox.Maximum = 36000;
            captionEndBox.Value = 60;
            PutButton(page, 1047, 36, 120, "Captions", MakeCaptions);
            Put(page, titleBox, 700, 66, 467);
            Put(page, descriptionBox, 700, 92, 467);
            descriptionBox.Multiline = true;
            descriptionBox.Height = 180;
            descriptionBox.ScrollBars = ScrollBars.Vertical;
            Put(page, tagsBox, 700, 278, 467);
            // Put returns the ListBox itself, so its Height can be set on the same line.
            Put(page, phraseList, 700, 305, 230).Height = 240;
            phraseList.HorizontalScrollbar = true;
            densityList = PutList(page, 937, 305, 230, 240, "Words", "Occurance", "Percent");
        }

        private void StartAnalysis(object sender, EventArgs e)
        {
            string keyword = researchKeywordBox.Text.Trim();
            // The inputs are read here on the window's thread, because the worker must not touch
            // controls.
            int maxResults = (int)maxResultsBox.Value;
            ytAnalyze run = new ytAnalyze();
            // The new run is stored before the worker starts, so Stop reaches it, and the local
            // variable keeps the status report tied to this run.
            analyze = run;
            // Status events may come from the worker thread, so the label update is posted to the
            // window's thread.
            run.eChangeStatus += status => BeginInvoke(new Action(() => statusLabel.Text = status));
            Background("analyze", () => competitors = run.start(keyword, "", maxResults), () =>
            {
                ShowAnalysis();
                // An empty error means success and gives text such as "Done: 12 competitors";
                // otherwise the status shows the error text.
                statusLabel.Text = run.error == "" ? "Done: " + competitors.Count + " competitors" : run.error;
            });
        }

        private void ShowAnalysis()
        {
            Fill(competitorList, competitors.ToList(), v => new object[] { v.title, v.channelName, v.views, v.likes, v.comments, v.channelSubscribers, v.viewsEachDay, v.rankPosition, v.medieNota });
            averagesLabel.Text = "Average views " + analyze.medieViews + ", likes " + analyze.medieLikes + ", comments " + analyze.medieComments + ", subscribers " + analyze.medieSubscribers + ", duration " + analyze.medieDurata;
            Fill(keywordList, analyze.posibleKeywords.ToList(), k => new object[] { k.keyword, k.nota, k.Source, k.occurance });
            suggestedTagsBox.Text = analyze.suggestedTags;
        }

        private void LoadAnalysis(object sender, EventArgs e)
        {
            // Load returns null when nothing was saved under that keyword, and the current
            // analysis then stays.
            ytAnalyze loaded = ytAnalyze.Load(researchKeywordBox.Text.Trim() + ".xml");
            if (loaded == null)
            {
                log("No saved analysis for " + researchKeywordBox.Text.Trim(), "load analysis", LogType.Warning);
                return;
            }
            analyze = loaded;
            // The competitor list is kept apart from the analysis object, so it is reset here to
            // stop the view from showing the previous run's videos.
            competitors = new List<ytVideo>();
            ShowAnalysis();
            titleBox.Text = analyze.title;
            descriptionBox.Text = analyze.description;
            tagsBox.Text = analyze.tags;
        }

        private void Generate(object sender, EventArgs e)
        {
            string keyword = researchKeywordBox.Text.Trim();
            // The analysis is captured at the click, so the worker fills in and reports on that
            // object even if another analysis replaces the field in the meantime.
            ytAnalyze run = analyze;
            Background("generate", () => run.generateTitleDescriptionTags(keyword, set.target_related, set.generate_google_sentences), () =>
            {
                titleBox.Text = run.title;
                descriptionBox.Text = run.description;
                tagsBox.Text = run.tags;
            });
        }

        private void MakeCaptions(object sender, EventArgs e)
        {
            try
            {
                // Unlike the other research actions, this runs on the window's thread, so the
                // window waits until the captions are written.
                analyze.getDescriptionList();
                phraseList.Items.Clear();
                foreach (frazeDescriptie fraza in analyze.lista_fraze)
                    phraseList.Items.Add(fraza.DisplayFraza);
                // For example, campaign c and keyword cats give data\c\cats.srt under the exe
                // folder.
                string file = GetPath("data\\" + SelectedCampaign + "\\" + researchKeywordBox.Text.Trim() + ".srt");
                // The box values are decimals and are cast to int here. The end box starts at 60.
                analyze.generateCaptions((int)captionStartBox.Value, (int)captionEndBox.Value, file);
                log("Captions written to " + file, "captions", LogType.Information);
            }
            catch (Exception ex)
            {
                log(ex.ToString(), "captions", LogType.Error);
            }
        }

        private void ShowDensity(object sender, EventArgs e)
        {
            keywordDistance kd = new keywordDistance();
            List<melratorKeyword> words = new List<melratorKeyword>();
            // The results for n = 1, 2 and 3 are collected into one list, in that order.
            for (int n = 1; n <= 3; n++)
                words.AddRange(kd.mostUsedWords(descriptionBox.Text, n));
            // Percent is shown with two decimals, so 4.5 appears as 4.50%.
            Fill(densityList, words, k => new object[] { k.keyword, k.occurance, k.percent.ToString("0.00") + "%" });
        }

        #endregion

        #region Suggestions

        private void BuildSuggestionsTab()
        {
            TabPage page = AddTab("Suggestions");
            Put(page, new Label(), 8, 11, 60, "Keyword");
            Put(page, suggestKeywordBox, 70, 8, 250);
            // A null handler adds nothing, so the lambda attached below is the only click handler.
            Button suggest = PutButton(page, 330, 6, 100, "Suggestions", null);
            suggestionList = PutList(page, 8, 38, 700, 505, "Suggestion", "Source", "Competition");
            suggest.Click += (sender, e) =>
            {
                string keyword = suggestKeywordBox.Text.Trim();
                // The worker assigns this list, and the done step reads it only after the worker
                // has ended.
                List<string[]> rows = new List<string[]>();
                Background("suggestions", () => rows = Suggestions(keyword), () => Fill(suggestionList, rows, r => r));
            };

            Put(page, new Label(), 720, 11, 60, "Keyword");
            Put(page, translateKeywordBox, 780, 8, 250);
            Put(page, new Label(), 720, 41, 60, "From");
            Put(page, fromLanguageBox, 780, 38, 50, "en");
            Put(page, new Label(), 840, 41, 25, "to");
            Put(page, toLanguageBox, 865, 38, 50, "es");
            Button translate = PutButton(page, 925, 36, 105, "Translate", null);
            Put(page, translationBox, 720, 68, 310);
            translate.Click += (sender, e) =>
            {
                // The inputs are read on the window's thread before the worker starts, and the
                // default languages come from the boxes' initial texts.
                string keyword = translateKeywordBox.Text.Trim(), from = fromLanguageBox.Text.Trim(), to = toLanguageBox.Text.Trim();
                string translation = "";
                Background("translate", () => translation = new Translator().GetTranslation(keyword, from, to), () => translationBox.Text = translation);
            };
        }

        /// <summary>
        /// YouTube, Amazon and eBay suggestions for the keyword, each once, as rows of text,
        /// source and, with also_generate_competitors, the YouTube result count.
        /// </summary>
        internal List<string[]> Suggestions(string keyword)
        {
            List<string[]> rows = new List<string[]>();
            // A keyword of one character or fewer returns no rows and makes no requests.
            if (keyword.Length <= 1)
                return rows;
            List<melratorKeyword> youtube = new List<melratorKeyword>();
            foreach (melratorKeyword k in new ytAnalyze().getYTSearchSuggestions(keyword, false, set.also_generate_keywords))
                if (!youtube.Contains(k))
                    youtube.Add(k);
            // The YouTube entries come first and in the same order as youtube, so index i below
            // refers to the same suggestion in both lists.
            List<Module0.Itemz> items = youtube.Select(k => new Module0.Itemz(k.keyword, "YouTube")).ToList();
            Translator translator = new Translator();
            foreach (Module0.Itemz item in translator.GetSuggestions(keyword).Concat(translator.GetSuggestions2(keyword)))
                if (!items.Contains(item))
                    items.Add(item);
            for (int i = 0; i < items.Count; i++)
            {
                string competition = "";
                if (set.also_generate_competitors)
                {
                    // This makes one request per row, so 30 suggestions mean 30 requests. Only
                    // rows below youtube.Count also write the count back onto their keyword.
                    int count = new YouTube().getCompetitiorsForKeyword(items[i].text);
                    if (i < youtube.Count)
                        youtube[i].competiton = count;
                    competition = count.ToString();
                }
                rows.Add(new[] { items[i].text, items[i].source, competition });
            }
            return rows;
        }

        #endregion

        #region Settings

        private void BuildSettingsTab()
        {
            TabPage page = AddTab("Settings");
            int y = 10;
            string[] labels = { "Campaign", "YouTube API key", "Proxy IP", "Proxy port", "Proxy user", "Proxy password" };
            // Labels and fields pair up by index, with one row every 30 pixels.
            Control[] fields = { campaignBox, apiKeyBox, proxyIpBox, proxyPortBox, proxyUserBox, proxyPassBox };
            for (int i = 0; i < fields.Length; i++, y += 30)
            {
                Put(page, new Label(), 10, y + 3, 130, labels[i]);
                Put(page, fields[i], 150, y, 300);
            }
            // This must be set before ShowSettings, because assigning a port above the default
            // maximum of 100 would throw.
            proxyPortBox.Maximum = 65535;
            proxyPassBox.UseSystemPasswordChar = true;
            string[] texts = { "Use proxy", "Generate safe (fewer phrases and tags)", "Generate sentences from Google",
                "Add related videos to the description", "Also generate keywords (a-y suggestions)", "Also count competitors for suggestions" };
            CheckBox[] checks = { useProxyBox, safeBox, googleSentencesBox, relatedBox, keywordsBox, competitorsBox };
            // The six field rows move y from 10 to 190, and the six check boxes take 26 pixels
            // each, which puts the Save button at 356.
            for (int i = 0; i < checks.Length; i++, y += 26)
                Put(page, checks[i], 150, y, 400, texts[i]);
            PutButton(page, 150, y + 10, 100, "Save", SaveSettings);
            ShowSettings();
        }

        private void ShowSettings()
        {
            campaignBox.Text = set.selected_campaign;
            apiKeyBox.Text = set.custom_api_key;
            useProxyBox.Checked = set.use_proxy;
            proxyIpBox.Text = set.proxy_ip;
            // The value is clamped because NumericUpDown.Value throws for anything outside the
            // box's range.
            proxyPortBox.Value = Math.Max(0, Math.Min(65535, set.proxy_port));
            proxyUserBox.Text = set.proxy_user;
            proxyPassBox.Text = set.proxy_pass;
            safeBox.Checked = set.generate_safe;
            googleSentencesBox.Checked = set.generate_google_sentences;
            relatedBox.Checked = set.target_related;
            keywordsBox.Checked = set.also_generate_keywords;
            competitorsBox.Checked = set.also_generate_competitors;
        }

        private void SaveSettings(object sender, EventArgs e)
        {
            // Text fields are trimmed, except the proxy user and password, which are stored as
            // typed.
            set.selected_campaign = campaignBox.Text.Trim();
            set.custom_api_key = apiKeyBox.Text.Trim();
            set.use_proxy = useProxyBox.Checked;
            set.proxy_ip = proxyIpBox.Text.Trim();
            set.proxy_port = (int)proxyPortBox.Value;
            set.proxy_user = proxyUserBox.Text;
            set.proxy_pass = proxyPassBox.Text;
            set.generate_safe = safeBox.Checked;
            set.generate_google_sentences = googleSentencesBox.Checked;
            set.target_related = relatedBox.Checked;
            set.also_generate_keywords = keywordsBox.Checked;
            set.also_generate_competitors = competitorsBox.Checked;
            set.Save();
            // Settings are applied after saving so a new campaign gets its folders and a new key
            // takes effect, and LoadVideos then shows that campaign's videos.
            ApplySettings();
            LoadVideos();
            log("Settings saved", "settings", LogType.Information);
        }

        #endregion
    }
}
