/*
 * Starts a Windows Forms application. It first upgrades saved settings, makes sure the app-data
 * folders exist, sets the diagnostic log path and fills in WowInstallDirectory if it is empty. It
 * then turns command-line switches into static flags and runs MainForm. A shared in-memory buffer
 * collects timestamped log lines from any thread. LogDbg appends to it under a lock and calls
 * FlushLog once the buffer passes 10000 characters, and FlushLog writes it to disk only when
 * diagnostic logging is on.
 */
using System;
using System.Deployment.Application;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace PelriRex
{
    static class Program
    {
        static StringBuilder _log = new StringBuilder();
        internal static StringBuilder Log
        {
            get { return _log; }
            set { _log = value; }
        }
        internal static string TimeStamp
        {
            get { return DateTime.Now.ToString(); }
        }
        /// <summary>
        /// Empties the buffer whether or not the DiagnosticLogging setting lets it be written. If
        /// the file already exceeds 10000000 bytes, it is overwritten with just the current buffer
        /// rather than appended to, which caps its size. Exceptions are swallowed, and then the
        /// clearing step is skipped, so the buffer survives. This happens, for example, when
        /// DIAGNOSTIC_LOG is still null because CheckEnvironment has not run.
        /// </summary>
        internal static void FlushLog()
        {
            lock (_log)
            {
                try
                {
                    if (Properties.Settings.Default.DiagnosticLogging)
                    {
                        // Refresh updates the cached Exists and Length values so the size check
                        // sees the file as it is now.
                        DIAGNOSTIC_LOG.Refresh();
                        if (DIAGNOSTIC_LOG.Exists && DIAGNOSTIC_LOG.Length > 10000000)
                        {
                            File.WriteAllText(DIAGNOSTIC_LOG.FullName, Log.ToString());
                        }
                        else
                        {
                            File.AppendAllText(DIAGNOSTIC_LOG.FullName, Log.ToString());
                        }
                    }
                    Log.Length = 0;
                }
                catch { }
            }
        }
        /// <summary>
        /// Each line has the form "[timestamp] id message", with the managed thread id padded to
        /// two digits, so thread 7 shows as "07".
        /// </summary>
        internal static void LogDbg(string s)
        {
            lock (_log)
            {
                _log.AppendLine(
                    string.Format("[{0}] {1:00} {2}", TimeStamp, Thread.CurrentThread.ManagedThreadId, s)
                );
                if (_log.Length > 10000)
                {
                    // Monitor locks are reentrant, so FlushLog taking the same lock on this thread
                    // does not block.
                    FlushLog();
                }
            }
        }

        public static bool bAutoExit = false;
        public static bool bDeps = false;
        public static bool bNoPrompts = false;
        public static bool bNoVersionCheck = false;
        public static bool bRefresh = false;
        public static bool bUpdate = false;
        /// <summary>
        /// The false argument ignores user overrides, so formatting with this culture is the same
        /// on every machine.
        /// </summary>
        public static CultureInfo ciNeutral = new CultureInfo("en-US", false);
        public const string LOG_FILE_NAME = "waudbg.txt";
        public static FileInfo DIAGNOSTIC_LOG = null;

        private static void CheckEnvironment()
        {
            // Check for settings upgrade
            if (Properties.Settings.Default.UpgradeSettings)
            {
                Properties.Settings.Default.Upgrade();
                Properties.Settings.Default.UpgradeSettings = false;
                Properties.Settings.Default.Save();
            }
            FileSystem.EnsureDirExists(Application.CommonAppDataPath);
            FileSystem.EnsureDirExists(Application.LocalUserAppDataPath);
            // The log path is built only after the common app-data folder is known to exist.
            DIAGNOSTIC_LOG = new FileInfo(Path.Combine(Application.CommonAppDataPath, LOG_FILE_NAME));
            // The install folder is looked up only when the setting is empty. It is saved only
            // when the lookup returns non-null, so a failed lookup is tried again on the next
            // start.
            if (String.IsNullOrEmpty(Properties.Settings.Default.WowInstallDirectory))
            {
                string sWowPath = WowEnvironment.GetInstallFolder();
                if (sWowPath != null)
                {
                    Properties.Settings.Default.WowInstallDirectory = sWowPath;
                    Properties.Settings.Default.Save();
                }
            }
        }

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            try
            {
                CheckEnvironment();
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                // Listen for untrapped exceptions
                Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(Application_ThreadException);

                // The first element is the executable path, which matches none of the cases below.
                string[] cmdLineArgs = Environment.GetCommandLineArgs();
                foreach (string arg in cmdLineArgs)
                {
                    // Dropping the first character removes the switch prefix, so "/update" and
                    // "-update" both give "update".
                    string sLower = arg.Substring(1).ToLowerInvariant();
                    switch (sLower)
                    {
                        case "update":
                            // The update switch also turns on noprompts.
                            bUpdate = bNoPrompts = true;
                            break;
                        case "refresh":
                            bRefresh = true;
                            break;
                        case "noprompts":
                            bNoPrompts = true;
                            break;
                        case "autoexit":
                            bAutoExit = true;
                            break;
                        case "deps":
                            bDeps = true;
                            break;
                        case "nvc":
                            bNoVersionCheck = true;
                            break;
                        case "reset":
                            Properties.Settings.Default.Reset();
                            // Switches are read after the first CheckEnvironment, so after a reset
                            // it must run again to re-save the install folder and log path.
                            CheckEnvironment();
                            break;
                    }
                }
                LogDbg(""); LogDbg("-----------------------------------------------------------------------"); LogDbg("");
                LogDbg(string.Format("   STARTUP: {0} {1} ({2})",
                    Application.ProductName, Application.ProductVersion, Assembly.GetExecutingAssembly().GetName().Version.ToString(4)));
                LogDbg(""); LogDbg("-----------------------------------------------------------------------"); LogDbg("");
                LogDbg(string.Format("Local settings at {0}", Application.LocalUserAppDataPath));
                LogDbg(string.Format("Roaming settings at {0}", Application.UserAppDataPath));
                Application.Run(new MainForm());
                // LogDbg flushes only past 10000 characters, so whatever is left is written once
                // the main form closes.
                FlushLog();
            }
            catch (Exception ex)
            {
                MessageBox.Show
                    (
                        "An unexpected error occurred. Please make sure you are connected to the internet and restart the application.\n\n" 
                        + ex.Message
                    );
                // The error is rethrown after the message box, so the process still ends with the
                // exception.
                throw;
            }
        }

        /// <summary>
        /// Only logs the exception. With this handler attached, Windows Forms shows no default
        /// error dialog and the message loop keeps running.
        /// </summary>
        static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            if (e.Exception != null)
            {
                LogDbg(string.Format("Unhandled Exception\r\n{0}", e.Exception.ToString()));
            }
        }
    }
}
