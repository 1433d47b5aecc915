using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;

namespace cBrowser
{
    public partial class frmMain : Form
    {
        /// <summary>
        /// Holds the last marker line seen, so the same newsletter is not shown twice.
        /// </summary>
        private string sTimeStamp = System.IO.Path.Combine(Application.StartupPath, @"tm.cfg");
        
        private bool bTested;
        private string sUrl;
        

        public frmMain()
        {
            InitializeComponent();
        }

        private void frmMain_Load(object sender, EventArgs e)
        {
            try
            {
                WriteLog("******************************************** Launched Application  ********************************************");
                string[] args = System.Environment.GetCommandLineArgs();

                // Makes relative paths resolve against the executable's folder, whatever the
                // launch directory.
                System.IO.Directory.SetCurrentDirectory(System.Windows.Forms.Application.StartupPath);
                WriteLog(String.Format("Working directory set to {0}", System.IO.Directory.GetCurrentDirectory()));

                if (args.Length > 1)
                {
                    WriteLog(String.Format("{0} args present", (args.Length - 1).ToString()));
                }

                // The form stays invisible until the page's marker has been checked, so a repeated
                // newsletter never appears on screen.
                this.Opacity = 0;
                this.TopMost = true;
                // tmLoad fires once after 30000 ms (30 s) and drops TopMost if no user action has
                // done so already.
                this.tmLoad.Start();
                Application.DoEvents();
                this.Refresh();
                Application.DoEvents();

                // Exactly one argument is used as the address. No arguments, or more than one,
                // fall back to the shortcut file.
                if (args.Length == 2)
                {

                    WriteLog(String.Format("Command line argument - {0}", args[1]));
                    this.sUrl = args[1];

                    this.wbMain.Navigate(sUrl);

                }
                else
                {
                    if (GetUrl())
                    {
                        this.wbMain.Navigate(this.sUrl);
                    }
                    else
                    {
                        Environment.ExitCode = -1;
                        WriteLog(String.Format("Invalid url\nExiting application with exit code {0}", Environment.ExitCode.ToString()));
                        Environment.Exit(-1);
                    }
                }

            }

            catch (Exception err)
            {
                WriteLog(err.Message);
                Environment.ExitCode = -1;
                WriteLog(String.Format("Invalid url\nExiting application with exit code {0}", Environment.ExitCode.ToString()));
                Environment.Exit(-1);
            }
        }

        private void WriteLog(string sLogLine)
        {
            try
            {
                string sLog = Path.Combine(Application.StartupPath, "cBrowser.log.cfg");

                // Opened in append mode for every line, so the log is created if missing and never
                // truncated.
                StreamWriter w = new StreamWriter(sLog, true);
                string sTimeSpan;
                // The prefix is day\month\year|hh:mm:ss:mmm|, with each field zero-padded.
                sTimeSpan = String.Format("{0}{1}{2}{3}{4}|{5}{6}{7}{8}{9}{10}{11}|",
                    (DateTime.Now.Day.ToString()).PadLeft(2, '0'),
                    '\\',
                    (DateTime.Now.Month.ToString()).PadLeft(2, '0'),
                    '\\',
                    DateTime.Now.Year.ToString(),
                    (DateTime.Now.TimeOfDay.Hours.ToString()).PadLeft(2, '0'),
                    ':',
                    (DateTime.Now.TimeOfDay.Minutes.ToString()).PadLeft(2, '0'),
                    ':',
                    (DateTime.Now.TimeOfDay.Seconds.ToString()).PadLeft(2, '0'),
                    ':',
                    (DateTime.Now.TimeOfDay.Milliseconds.ToString()).PadLeft(3, '0'));

                w.WriteLine(String.Format("{0}{1}", sTimeSpan, sLogLine));
                w.Dispose();

            }

            catch (Exception err)
            {
                // Logging failures go to stderr and only set the exit code; they never stop the
                // caller.
                Console.Error.WriteLine(String.Format("{0} - WriteLog", err.Message));
                Console.Error.WriteLine("******************************  Exception  *******************************");
                Environment.ExitCode = -1;
                Console.Error.WriteLine(String.Format("Invalid url\nExiting application with exit code {0}", Environment.ExitCode.ToString()));
            }
        }

        private bool GetUrl()
        {
            string sShortCutFile = Path.Combine(Application.StartupPath, "..", "resource", "help", "newsletter.url");
            

            FileInfo fShortcutFile = new FileInfo(sShortCutFile);

            WriteLog(String.Format("Url shortcut location {0}", fShortcutFile.FullName));

            bool bUrl = false;

            try
            {
                if (File.Exists(sShortCutFile))
                {
                    StreamReader rShortCut = new StreamReader(sShortCutFile);

                    while (!rShortCut.EndOfStream)
                    {
                        string sShortCutLine = rShortCut.ReadLine();
                        if (sShortCutLine.ToUpper().Contains("URL=HTTP"))
                        {
                            // Splits at the first '=' only, so any '=' inside the address's query
                            // string is kept. If several lines match, the last one wins.
                            this.sUrl = sShortCutLine.Split(new char[] { '=' }, 2)[1];
                            WriteLog(String.Format("Url in '{0}' is '{1}'", fShortcutFile.FullName, sUrl));
                            bUrl = true;
                        }
                    }
                    rShortCut.Dispose();
                }

                else
                {
                    throw new FileNotFoundException();
                }
            }

            catch (Exception err)
            {
                WriteLog(err.Message);
                Environment.ExitCode = -1;
                WriteLog(String.Format("Invalid url\nExiting application with exit code {0}", Environment.ExitCode.ToString()));
                Environment.Exit(-1);
            }

            // Returns false only when the shortcut exists but has no "URL=HTTP" line. A missing
            // file or a read error ends the process before this point.
            return bUrl;

        }

        private void wbMain_Navigated(object sender, WebBrowserNavigatedEventArgs e)
        {
            bool bOpen = false;
            try
            {
                // The marker check runs only on the first completed navigation, since bTested is
                // set only once the window has been shown.
                if (!this.bTested) //we test after a successful navigate
                {
                    //IF the newsletter is older, or more recent, than the previous tested versions, we model
                    bOpen = false;

                    StreamReader rTest = new StreamReader(this.wbMain.DocumentStream);
                    string sLine;

                    while (!rTest.EndOfStream)
                    {
                        sLine = rTest.ReadLine();
                        // Only lines containing "UPDATE|" count, compared trimmed and upper-cased.
                        // Each matching line is checked against and written to tm.cfg in turn.
                        if (sLine.Trim().ToUpper().Contains("UPDATE|"))
                        {
                            sLine = sLine.Trim().ToUpper();

                            if (System.IO.File.Exists(sTimeStamp))
                            {
                                StreamReader rTimeStamp = new StreamReader(this.sTimeStamp);
                                string sTimeStampLine = rTimeStamp.ReadLine();
                                rTimeStamp.Dispose();
                                // An empty tm.cfg makes ReadLine return null, so Trim throws and
                                // the catch below exits with -1.
                                sTimeStampLine = sTimeStampLine.Trim().ToUpper();

                                // A marker equal to the stored one means this newsletter was
                                // already shown, so the process ends with -1 without ever becoming
                                // visible.
                                if (sTimeStampLine != sLine)
                                {
                                    //time changed, model
                                    bOpen = true;
                                    StreamWriter wTimeStamp = new StreamWriter(sTimeStamp);
                                    wTimeStamp.WriteLine(sLine);
                                    wTimeStamp.Close();
                                    wTimeStamp.Dispose();
                                }
                                else
                                {
                                    //not changed, close all      
                                    bOpen = false;
                                    Environment.ExitCode = -1;
                                    Environment.Exit(-1);
                                    Application.Exit();

                                }

                            }
                            else
                            {
                                //create and open
                                bOpen = true;
                                StreamWriter wTimeStamp = new StreamWriter(this.sTimeStamp);
                                wTimeStamp.WriteLine(sLine);
                                wTimeStamp.Close();
                                wTimeStamp.Dispose();
                            }
                        }
                    }

                    rTest.Close();
                    rTest.Dispose();

                    // A page with no "UPDATE|" line also ends the process with -1.
                    if (!bOpen)
                    {
                        System.Environment.Exit(-1);
                    }
                    else
                    {
                        
                        // Opacity is a 0–1 fraction; values above 1 give full opacity.
                        this.Opacity = 100;
                        this.bTested = true;

                        this.Refresh();
                        this.TopMost = true;
                        Application.DoEvents();
                    }
                }

                // After the first check, following a link or any later navigation away from the
                // start address (compared trimmed and case-insensitively) releases the
                // always-on-top state.
                if (this.wbMain.Url.ToString().Trim().ToUpper() != this.sUrl.Trim().ToUpper())
                {
                    this.TopMost = false;
                }
            }

            catch (Exception err)
            {
                WriteLog(err.Message);
                Environment.ExitCode = -1;
                WriteLog(String.Format("Invalid url\nExiting application with exit code {0}", Environment.ExitCode.ToString()));
                Environment.Exit(-1);
            }
        }

        private void wbMain_NewWindow(object sender, CancelEventArgs e)
        {
            this.TopMost = false;
        }

        private void wbMain_LocationChanged(object sender, EventArgs e)
        {
            this.TopMost = false;
        }

        /// <summary>
        /// Any click on the form releases the always-on-top state.
        /// </summary>
        private void frmMain_MouseDown(object sender, MouseEventArgs e)
        {
            this.TopMost = false;
        }

        private void frmMain_MouseClick(object sender, MouseEventArgs e)
        {
            this.TopMost = false;
        }

        private void tmLoad_Tick(object sender, EventArgs e)
        {
            this.TopMost = false;
            tmLoad.Stop();
        }

        private void wbMain_ContextMenuStripChanged(object sender, EventArgs e)
        {
            this.TopMost = false;
        }

        private void frmMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            WriteLog("Exiting with exit code 0");
            WriteLog("********************************************************************************************************************");
            // Ends the process at once with exit code 0 when the user closes the window.
            System.Environment.Exit(0);
        }

    }
}
