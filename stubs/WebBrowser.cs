// Stand-in for the WebBrowser control's browser engine, which Mono lacks off Windows.
// It is not a renderer: Navigate fetches the document with WebClient, keeps its bytes
// for DocumentStream, shows the page's text and raises Navigated as the real control does.
// cBrowser.csproj compiles it only off Windows; on Windows the real control stays.
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Text;

namespace System.Windows.Forms
{
    public class WebBrowser : TextBox
    {
        private byte[] bDocument;

        public WebBrowser()
        {
            this.Multiline = true;
            this.ReadOnly = true;
            this.ScrollBars = ScrollBars.Both;
        }

        public event WebBrowserNavigatedEventHandler Navigated;

        public event CancelEventHandler NewWindow;

        public bool IsWebBrowserContextMenuEnabled { get; set; }

        public Uri Url { get; private set; }

        public Stream DocumentStream
        {
            get { return new MemoryStream(this.bDocument); }
        }

        public void Navigate(string sUrl)
        {
            Uri uUrl = new Uri(sUrl);
            using (WebClient wClient = new WebClient())
            {
                // Blocks until downloaded and throws on HTTP errors, unlike the real control,
                // which navigates asynchronously.
                this.bDocument = wClient.DownloadData(uUrl);
            }
            this.Url = uUrl;
            this.Text = Encoding.UTF8.GetString(this.bDocument);
            this.BeginInvoke(new MethodInvoker(delegate
            {
                if (this.Navigated != null)
                {
                    this.Navigated(this, new WebBrowserNavigatedEventArgs(uUrl));
                }
            }));
        }
    }
}
