using Multi_Lang_Blaster.melratorYT;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace Multi_Lang_Blaster
{
    /// <summary>
    /// The main window: one tab a group of jobs, the log list below them. Work runs on background
    /// threads and comes back to the window through Invoke.
    /// </summary>
    public class Win : Form
    {
        public enum LogType
        {
            Error,
            Information,
            Warning
        }

        public static Win wn;

        /// <summary>
        /// The exe's folder, ending in a separator.
        /// </summary>
        public static string dir = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\') + Path.DirectorySeparatorChar;

        public static string GetPath(string path)
        {
            return dir + path;
        }

        public Settings set = new Settings();

        public string SelectedCampaign
        {
            get { return set.selected_campaign; }
        }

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

        public Win()
        {
            wn = this;
            Settings saved = set.Load();
            if (saved != null)
                set = saved;
            PrepareFolders();
            ytAPI.APIKEY = set.custom_api_key == "" ? ytAPI.def_api : set.custom_api_key;

            Text = "Multi Lang Blaster";
            Size = new Size(1200, 780);
            tabs.Dock = DockStyle.Fill;
            logList.Dock = DockStyle.Bottom;
            logList.Height = 140;
            logList.HorizontalScrollbar = true;
            Controls.Add(tabs);
            Controls.Add(logList);

            BuildSettingsTab();
        }

        /// <summary>
        /// Creates data\campaign\Images and logs beside the exe.
        /// </summary>
        private void PrepareFolders()
        {
            Directory.CreateDirectory(Path.Combine(dir, "data", SelectedCampaign, "Images"));
            Directory.CreateDirectory(Path.Combine(dir, "logs"));
        }

        /// <summary>
        /// Shows the line in the log list and appends it to logs/log.txt; callable from any thread.
        /// </summary>
        public void log(string text, string where = "", LogType type = LogType.Information)
        {
            string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + type + (where == "" ? "" : " [" + where + "]") + " " + text;
            lock (logLock)
            {
                try
                {
                    File.AppendAllText(Path.Combine(dir, "logs", "log.txt"), line + Environment.NewLine);
                }
                catch (Exception)
                {
                }
                if (InvokeRequired)
                    BeginInvoke(new Action(() => logList.Items.Add(line)));
                else
                    logList.Items.Add(line);
            }
        }

        #region layout helpers

        private TabPage AddTab(string title)
        {
            TabPage page = new TabPage(title);
            tabs.TabPages.Add(page);
            return page;
        }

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

        #endregion

        #region Settings

        private void BuildSettingsTab()
        {
            TabPage page = AddTab("Settings");
            int y = 10;
            foreach (var field in new KeyValuePair<string, Control>[] {
                new KeyValuePair<string, Control>("Campaign", campaignBox),
                new KeyValuePair<string, Control>("YouTube API key", apiKeyBox),
                new KeyValuePair<string, Control>("Proxy IP", proxyIpBox),
                new KeyValuePair<string, Control>("Proxy port", proxyPortBox),
                new KeyValuePair<string, Control>("Proxy user", proxyUserBox),
                new KeyValuePair<string, Control>("Proxy password", proxyPassBox) })
            {
                Put(page, new Label(), 10, y + 3, 130, field.Key);
                Put(page, field.Value, 150, y, 300);
                y += 30;
            }
            proxyPortBox.Maximum = 65535;
            proxyPassBox.UseSystemPasswordChar = true;
            foreach (var check in new KeyValuePair<string, CheckBox>[] {
                new KeyValuePair<string, CheckBox>("Use proxy", useProxyBox),
                new KeyValuePair<string, CheckBox>("Generate safe (fewer phrases and tags)", safeBox),
                new KeyValuePair<string, CheckBox>("Generate sentences from Google", googleSentencesBox),
                new KeyValuePair<string, CheckBox>("Add related videos to the description", relatedBox),
                new KeyValuePair<string, CheckBox>("Also generate keywords (a-y suggestions)", keywordsBox),
                new KeyValuePair<string, CheckBox>("Also count competitors for suggestions", competitorsBox) })
            {
                Put(page, check.Value, 150, y, 400, check.Key);
                y += 26;
            }
            PutButton(page, 150, y + 10, 100, "Save", SaveSettings);
            ShowSettings();
        }

        private void ShowSettings()
        {
            campaignBox.Text = set.selected_campaign;
            apiKeyBox.Text = set.custom_api_key;
            useProxyBox.Checked = set.use_proxy;
            proxyIpBox.Text = set.proxy_ip;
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
            ytAPI.APIKEY = set.custom_api_key == "" ? ytAPI.def_api : set.custom_api_key;
            PrepareFolders();
            log("Settings saved", "settings", LogType.Information);
        }

        #endregion
    }
}
