using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;
using EVLAZA.Properties;


namespace EVLAZA.UI
{
    /// <summary>
    /// Borderless, topmost window showing one critical-notice page. The static members run the
    /// startup check that decides which notices to show.
    /// </summary>
    public class SplashForm : Form
    {
        private readonly string _relUrl;
        private readonly Uri _uri;
        /// <summary>
        /// Lazy `.+?` keeps several markers on one page as separate matches, and `.` never crosses
        /// a line break, so a marker must sit on one line. For example,
        /// "[critical]URL:/pdm-boot/page3.htm[EndCritical]" yields group 1 = "/pdm-boot/page3.htm".
        /// </summary>
        private static readonly Regex _critRx = new(
            @"\[CRITICAL\]URL:(.+?)\[ENDCRITICAL\]",
            RegexOptions.IgnoreCase | RegexOptions.Compiled);

        private IContainer? components = null;
        private WebView2 webView21;
        private Button btnClose;
        private Button btnResetNotifications;
        private bool _isCritical = true;
        private Label loadingLabel;

        public SplashForm(string relUrl, Uri uri)
        {
            InitializeComponent();
            _relUrl = relUrl;
            _uri = uri;

            // customize the form to look like a “native splash”
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            TopMost = true;  // always in front until dismissed

            // dismissive button
            btnClose.Text = "Close";
            btnClose.Click += BtnClose_Click;
            this.Shown += SplashForm_Shown;
            loadingLabel.Text = "Loading...";
        }

        private async void SplashForm_Shown(object? sender, EventArgs e)
        {
            // Center the loading label.
            loadingLabel.Location = new System.Drawing.Point(
                (this.ClientSize.Width - loadingLabel.Width) / 2,
                (this.ClientSize.Height - loadingLabel.Height) / 2
            );
            
            // Define a folder for WebView2 user data (e.g. in our local AppData folder)
            var userDataFolder = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "Northwind Instruments", "ApexPDM", "WebView2Data");

            // Create the directory if it doesn’t exist (WebView2 will create it as needed, but we ensure it)
            Directory.CreateDirectory(userDataFolder);

            // Create the CoreWebView2Environment with the specified user data folder
            var env = await CoreWebView2Environment.CreateAsync(null, userDataFolder);


            // initialize the WebView so it can navigate
            await webView21.EnsureCoreWebView2Async(env);
            // Hook the navigation event so we know when the page finishes loading.
            webView21.CoreWebView2.NavigationCompleted += CoreWebView2_NavigationCompleted;
            // The completion handler is attached before navigating so the event cannot fire
            // unobserved.
            webView21.CoreWebView2.Navigate(_uri.ToString());
        }
        
        /// <summary>
        /// This fires whether or not navigation succeeded, so the label also disappears on a failed
        /// load.
        /// </summary>
        private void CoreWebView2_NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            // Once navigation is complete, hide the "Loading..." label.
            loadingLabel.Visible = false;
        }

        private void BtnClose_Click(object? sender, EventArgs e) 
        {
            Close();
        }

        
        /// <summary>Return true when at least one interface is up, then do a
        /// *very short* HEAD to confirm the boot site is actually reachable.</summary>
        private static bool IsInternetAvailable()
        {
            // This cheap local check runs first, so a machine with no interface up skips the
            // 5-second HEAD wait.
            if (!NetworkInterface.GetIsNetworkAvailable())
                return false;

            try
            {
                // latency‑friendly endpoint (your own boot folder)
                using var client = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };
                var head = new HttpRequestMessage(
                    HttpMethod.Head,
                    Settings.Default.SplashBootPageUrl);

                // Blocks the caller for at most the 5-second timeout. Any non-2xx status counts as
                // offline.
                using var resp = client.SendAsync(head).GetAwaiter().GetResult();
                return resp.IsSuccessStatusCode;
            }
            catch
            {
                // DNS‑failure, socket refused, etc → treat as offline
                return false;
            }
        }

        /// <summary>Main boot‑window entrypoint – call once at app start.</summary>
        public static void ShowIfNeeded()
        {
            // 1) first gate – no network or boot site unreachable
            if (!IsInternetAvailable())
            {
                MessageBox.Show(
                    "No internet connection detected. Please connect to receive updates.",
                    "Offline",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                // Offline means no notices are shown and the acknowledged list is left unchanged.
                return;
            }

            // normal critical‑update path (network assumed up)
            string html;
            try
            {
                html = FetchHtmlAsync().GetAwaiter().GetResult();
            }
            catch (Exception ex) when (ex is HttpRequestException || ex is OperationCanceledException)
            {
                // Boot page could not be fetched – no notices are shown, as when offline.
                return;
            }
            HandleCriticals(html);
        }


        /// <summary>Looks for “… [CRITICAL]URL:/pdm-boot/pageXX.htm[ENDCRITICAL] …” 
        /// and pops a modal, fully‑sized WebView for each new URL.</summary>
        private static void HandleCriticals(string html)
        {
            var matches = _critRx.Matches(html);
            if (matches.Count == 0) return;          // nothing to do

            // A null stored collection is replaced and assigned back, so Contains and Add below
            // always have a target.
            var acknowledged = Settings.Default.AcknowledgedCriticalUpdates ??
                               (Settings.Default.AcknowledgedCriticalUpdates = new System.Collections.Specialized.StringCollection());

            bool changedSettings = false;
            foreach (Match m in matches)
            {
                // The trimmed path is both the "seen" key and the suffix of the absolute URI.
                string relPath = m.Groups[1].Value.Trim();     // "/pdm-boot/pageX.htm"

                // already shown once?
                if (acknowledged.Contains(relPath)) continue;

                // build absolute URI
                var uri = new Uri(Settings.Default.SplashSiteUrl + relPath);

                // blocking modal √
                using var dlg = new SplashForm(relPath, uri);
                dlg.ShowDialog();                           // waits until closed

                // A path is recorded only after its dialog closes. A path repeated on the same
                // page is therefore shown once, because Contains now finds it.
                acknowledged.Add(relPath);
                changedSettings = true;
            }

            // Settings are written only when something new was shown, so an ordinary startup saves
            // nothing.
            if (changedSettings)
            {
                Settings.Default.AcknowledgedCriticalUpdates = acknowledged;
                Settings.Default.Save();
            }
        }

        /// <summary>Downloads the boot‑page HTML so we can parse for critical tags.</summary>
        private static async System.Threading.Tasks.Task<string> FetchHtmlAsync()
        {
            using var client = new HttpClient();
            return await client.GetStringAsync(Settings.Default.SplashBootPageUrl);
        }

        /// <summary>
        /// Clearing takes effect at the next call to ShowIfNeeded. Notices already shown in this
        /// session are not re-shown.
        /// </summary>
        private void btnResetNotifications_Click(object sender, EventArgs e)
        {
            // Clear the StringCollection that stores acknowledged critical-page URLs
            var acknowledged = Settings.Default.AcknowledgedCriticalUpdates
                               ?? (Settings.Default.AcknowledgedCriticalUpdates = new System.Collections.Specialized.StringCollection());
            acknowledged.Clear();

            // Assign it back (in case Default was null) and save
            Settings.Default.AcknowledgedCriticalUpdates = acknowledged;
            Settings.Default.Save();

            MessageBox.Show(
                "All critical‐update acknowledgements have been reset.\n" +
                "You will see every critical splash again on next startup.",
                "Reset Complete",
                MessageBoxButtons.OK,
                MessageBoxIcon.Information);
        }

        private void SplashForm_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.webView21 = new WebView2();
            this.btnClose = new Button();
            this.btnResetNotifications = new Button();
            this.loadingLabel = new Label();
            ((System.ComponentModel.ISupportInitialize)(this.webView21)).BeginInit();
            this.SuspendLayout();
            // 
            // webView21
            // 
            this.webView21.AllowExternalDrop = true;
            this.webView21.CreationProperties = null;
            this.webView21.DefaultBackgroundColor = Color.White;
            this.webView21.Location = new System.Drawing.Point(0, 0);
            this.webView21.Name = "webView21";
            this.webView21.Size = new System.Drawing.Size(788, 429);
            this.webView21.TabIndex = 0;
            this.webView21.ZoomFactor = 1D;
            // 
            // btnClose
            // 
            this.btnClose.Location = new System.Drawing.Point(658, 435);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(130, 33);
            this.btnClose.TabIndex = 1;
            this.btnClose.Text = "button1";
            this.btnClose.UseVisualStyleBackColor = true;
            // 
            // btnResetNotifications
            // 
            this.btnResetNotifications.Location = new System.Drawing.Point(12, 435);
            this.btnResetNotifications.Name = "btnResetNotifications";
            this.btnResetNotifications.Size = new System.Drawing.Size(146, 33);
            this.btnResetNotifications.TabIndex = 2;
            this.btnResetNotifications.Text = "Reset Notifications";
            this.btnResetNotifications.UseVisualStyleBackColor = true;
            this.btnResetNotifications.Click += new System.EventHandler(this.btnResetNotifications_Click);
            // 
            // loadingLabel
            // 
            this.loadingLabel.AutoSize = true;
            this.loadingLabel.BackColor = SystemColors.Window;
            this.loadingLabel.Font = new System.Drawing.Font("Segoe UI", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.loadingLabel.Location = new System.Drawing.Point(375, 184);
            this.loadingLabel.Name = "loadingLabel";
            this.loadingLabel.Size = new System.Drawing.Size(83, 32);
            this.loadingLabel.TabIndex = 3;
            this.loadingLabel.Text = "label1";
            // 
            // SplashForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 479);
            this.Controls.Add(this.loadingLabel);
            this.Controls.Add(this.btnResetNotifications);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.webView21);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "SplashForm";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "SplashForm";
            this.Load += new EventHandler(this.SplashForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.webView21)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
