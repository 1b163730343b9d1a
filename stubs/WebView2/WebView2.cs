// Stand-in for the Microsoft.Web.WebView2 package (the Edge browser control), whose browser does not
// run on Linux: a plain control that "navigates" by reading the page or file and showing its text
// (or the file path, for documents such as PDF) in a label, then raises NavigationCompleted.
using System.ComponentModel;
using System.Drawing;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Microsoft.Web.WebView2.Core;

namespace Microsoft.Web.WebView2.WinForms
{
    /// <summary>Options for creating the browser; the stand-in has none.</summary>
    public class CoreWebView2CreationProperties
    {
    }

    public class WebView2 : Control, ISupportInitialize
    {
        private readonly Label _label = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.TopLeft, Padding = new Padding(8) };

        public WebView2()
        {
            Controls.Add(_label);
        }

        public bool AllowExternalDrop { get; set; }
        public CoreWebView2CreationProperties CreationProperties { get; set; }
        public double ZoomFactor { get; set; } = 1d;

        public Color DefaultBackgroundColor
        {
            get => BackColor;
            set { BackColor = value; _label.BackColor = value; }
        }

        /// <summary>Null until EnsureCoreWebView2Async has completed.</summary>
        public CoreWebView2 CoreWebView2 { get; private set; }

        public Task EnsureCoreWebView2Async(CoreWebView2Environment environment)
        {
            if (CoreWebView2 == null)
                CoreWebView2 = new CoreWebView2(this);
            return Task.CompletedTask;
        }

        internal void ShowContent(string text)
        {
            _label.Text = text;
        }

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }
}

namespace Microsoft.Web.WebView2.Core
{
    using Microsoft.Web.WebView2.WinForms;

    public class CoreWebView2Environment
    {
        private CoreWebView2Environment() { }

        public static Task<CoreWebView2Environment> CreateAsync(string browserExecutableFolder, string userDataFolder)
        {
            return Task.FromResult(new CoreWebView2Environment());
        }
    }

    public class CoreWebView2NavigationCompletedEventArgs : EventArgs
    {
    }

    public class CoreWebView2
    {
        private readonly WebView2 _view;

        internal CoreWebView2(WebView2 view)
        {
            _view = view;
        }

        public event EventHandler<CoreWebView2NavigationCompletedEventArgs> NavigationCompleted;

        /// <summary>
        /// Loads the address (http(s) URL, file URL or plain file path) and shows it; the event is
        /// raised on the caller's thread once loading has ended, whether or not it succeeded.
        /// </summary>
        public async void Navigate(string uri)
        {
            string shown;
            try
            {
                shown = await LoadAsync(uri);
            }
            catch (Exception ex)
            {
                shown = uri + "\n\n" + ex.Message;
            }
            _view.ShowContent(shown);
            NavigationCompleted?.Invoke(this, new CoreWebView2NavigationCompletedEventArgs());
        }

        private static async Task<string> LoadAsync(string uri)
        {
            Uri address = Uri.TryCreate(uri, UriKind.Absolute, out var u) ? u : new Uri(Path.GetFullPath(uri));
            if (!address.IsFile)
            {
                using var client = new HttpClient();
                return uri + "\n\n" + PageText(await client.GetStringAsync(address));
            }
            string path = address.LocalPath;
            string ext = Path.GetExtension(path).ToLowerInvariant();
            if (ext == ".htm" || ext == ".html" || ext == ".txt")
                return path + "\n\n" + PageText(File.ReadAllText(path));
            // Other documents (PDF, ...) can't be rendered here: show where the file is.
            return File.Exists(path) ? path : throw new FileNotFoundException("File not found", path);
        }

        /// <summary>The readable text of an HTML page: scripts, styles and tags removed.</summary>
        private static string PageText(string html)
        {
            string text = Regex.Replace(html, @"<(script|style)\b.*?</\1\s*>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"<br\s*/?>|</(p|div|h\d|li|tr)>", "\n", RegexOptions.IgnoreCase);
            text = WebUtility.HtmlDecode(Regex.Replace(text, "<[^>]*>", ""));
            return string.Join("\n", text.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0));
        }
    }
}
