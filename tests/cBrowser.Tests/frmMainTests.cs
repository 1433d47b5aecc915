using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace cBrowser.Tests
{
    // Runs the built cBrowser.exe under mono from a copy in its own temporary folder,
    // against pages served here on 127.0.0.1.
    public class frmMainTests : IDisposable
    {
        /// <summary>
        /// Each test gets its own folder, so tm.cfg, logs and shortcuts never carry over between
        /// tests.
        /// </summary>
        private readonly string sRoot = Path.Combine(Path.GetTempPath(), "cBrowser-" + Guid.NewGuid().ToString("N"));
        private readonly HttpListener lServer = new HttpListener();
        private readonly string sPageUrl;
        private string sPage = "<html><body>\n<p>Update|2026-12-01</p>\n</body></html>\n";
        private Process pApp;

        public frmMainTests()
        {
            // The app is taken from the build folder named like the test output's parent, five
            // levels above.
            DirectoryInfo dBuild = new DirectoryInfo(AppContext.BaseDirectory).Parent;
            string sBuilt = Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "..", "..", "src", "browatch", "bin", dBuild.Name, "net48");
            Directory.CreateDirectory(Path.Combine(this.sRoot, "bin"));
            foreach (string sFile in Directory.GetFiles(sBuilt))
            {
                File.Copy(sFile, Path.Combine(this.sRoot, "bin", Path.GetFileName(sFile)));
            }

            // HttpListener cannot take port 0, so a free port is found by binding one and
            // releasing it.
            TcpListener lPort = new TcpListener(IPAddress.Loopback, 0);
            lPort.Start();
            int iPort = ((IPEndPoint)lPort.LocalEndpoint).Port;
            lPort.Stop();
            this.sPageUrl = String.Format("http://127.0.0.1:{0}/news.html", iPort);
            this.lServer.Prefixes.Add(String.Format("http://127.0.0.1:{0}/", iPort));
            this.lServer.Start();
            // A background thread, so a blocked GetContext does not keep the test host alive.
            new Thread(this.Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            while (this.lServer.IsListening)
            {
                HttpListenerContext cRequest;
                try
                {
                    cRequest = this.lServer.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                // The page is read per request, so a test may change sPage before calling Run.
                byte[] bBody = Encoding.UTF8.GetBytes(this.sPage);
                cRequest.Response.StatusCode = cRequest.Request.Url.AbsolutePath == "/news.html" ? 200 : 404;
                cRequest.Response.OutputStream.Write(bBody, 0, bBody.Length);
                cRequest.Response.Close();
            }
        }

        // The exit code, or null when the program is still running (its window shown) after 10 s.
        private int? Run(params string[] args)
        {
            ProcessStartInfo iStart = new ProcessStartInfo("mono") { UseShellExecute = false };
            iStart.ArgumentList.Add(Path.Combine(this.sRoot, "bin", "cBrowser.exe"));
            foreach (string sArg in args)
            {
                iStart.ArgumentList.Add(sArg);
            }
            this.pApp = Process.Start(iStart);
            // Null means the window is showing, which these tests treat as the news being
            // displayed.
            return this.pApp.WaitForExit(10000) ? this.pApp.ExitCode : null;
        }

        private string TimeStamp
        {
            get { return Path.Combine(this.sRoot, "bin", "tm.cfg"); }
        }

        private string Log()
        {
            return File.ReadAllText(Path.Combine(this.sRoot, "bin", "cBrowser.log.cfg"));
        }

        private void WriteShortcut(string sUrlLine)
        {
            Directory.CreateDirectory(Path.Combine(this.sRoot, "resource", "help"));
            // Put in resource/help beside bin, where the app finds its URL when given no argument.
            File.WriteAllText(Path.Combine(this.sRoot, "resource", "help", "newsletter.url"), "[InternetShortcut]\r\n" + sUrlLine + "\r\n");
        }

        public void Dispose()
        {
            // A run that returned null leaves the app open; it must end before its folder can be
            // deleted.
            if (this.pApp != null && !this.pApp.HasExited)
            {
                this.pApp.Kill();
                this.pApp.WaitForExit();
            }
            this.lServer.Close();
            Directory.Delete(this.sRoot, true);
        }

        [Fact]
        public void NoArgumentAndNoShortcutExitsMinusOne()
        {
            // An exit code of -1 is seen as 255 because a Unix exit status keeps only its low 8
            // bits.
            Assert.Equal(255, this.Run());
            Assert.Contains("Launched Application", this.Log());
            Assert.Contains("Exiting application with exit code -1", this.Log());
        }

        [Fact]
        public void FirstStampIsStoredAndShown()
        {
            Assert.Null(this.Run(this.sPageUrl));
            // The app stores the matched line upper-cased.
            Assert.Equal("<P>UPDATE|2026-12-01</P>", File.ReadAllText(this.TimeStamp).Trim());
        }

        [Fact]
        public void SameStampExitsMinusOneAndKeepsTimeStamp()
        {
            File.WriteAllText(this.TimeStamp, "<P>UPDATE|2026-12-01</P>\n");
            Assert.Equal(255, this.Run(this.sPageUrl));
            // The exact contents, trailing newline included, show that the file was not rewritten.
            Assert.Equal("<P>UPDATE|2026-12-01</P>\n", File.ReadAllText(this.TimeStamp));
        }

        [Fact]
        public void NewStampIsStoredAndShown()
        {
            File.WriteAllText(this.TimeStamp, "<P>UPDATE|2026-12-01</P>\n");
            this.sPage = "<p>Update|2026-12-08</p>\n";
            Assert.Null(this.Run(this.sPageUrl));
            Assert.Equal("<P>UPDATE|2026-12-08</P>", File.ReadAllText(this.TimeStamp).Trim());
        }

        [Fact]
        public void UnwritableTimeStampExitsMinusOne()
        {
            // A folder at the tm.cfg path makes writing the stamp fail.
            Directory.CreateDirectory(this.TimeStamp);
            Assert.Equal(255, this.Run(this.sPageUrl));
            Assert.Contains("Exiting application with exit code -1", this.Log());
        }

        [Fact]
        public void UnwritableLogStillShowsTheNews()
        {
            // A folder at the log path makes logging fail, yet the news must still be shown.
            Directory.CreateDirectory(Path.Combine(this.sRoot, "bin", "cBrowser.log.cfg"));
            Assert.Null(this.Run(this.sPageUrl));
            Assert.Equal("<P>UPDATE|2026-12-01</P>", File.ReadAllText(this.TimeStamp).Trim());
        }

        [Fact]
        public void PageWithoutStampExitsMinusOne()
        {
            this.sPage = "<p>No news</p>\n";
            Assert.Equal(255, this.Run(this.sPageUrl));
            Assert.False(File.Exists(this.TimeStamp));
        }

        [Fact]
        public void MissingPageExitsMinusOneAsInvalidUrl()
        {
            // The server answers any other path with 404.
            Assert.Equal(255, this.Run(this.sPageUrl.Replace("news", "gone")));
            Assert.Contains("Invalid url", this.Log());
        }

        [Fact]
        public void ShortcutUrlIsUsedWithoutArgument()
        {
            this.WriteShortcut("URL=" + this.sPageUrl);
            Assert.Null(this.Run());
            Assert.Equal("<P>UPDATE|2026-12-01</P>", File.ReadAllText(this.TimeStamp).Trim());
        }

        [Fact]
        public void ShortcutWithoutUrlExitsMinusOneAsInvalidUrl()
        {
            this.WriteShortcut("IconIndex=0");
            Assert.Equal(255, this.Run());
            Assert.Contains("Invalid url", this.Log());
        }
    }
}
