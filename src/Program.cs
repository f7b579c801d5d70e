using System;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using System.Diagnostics;
using System.Management;

namespace CH_BootLoader
{
    /// <summary>
    /// This is the application entry point.
    /// </summary>
    static class Program
    {
        #region Fields

        /// <summary>
        /// 1048576 * 5 = 5,242,880 bytes; the log is rotated when it reaches this size at startup.
        /// </summary>
        const int MaxLogBytesAllowed = 1048576 * 5;     // 5 megabytes

        // Common paths of interest during execution.
        static string logPath;
        static string loadPath;

        // State
        static  mainForm  mainForm;

        #endregion Fields

        #region Properties

        /// <summary>
        /// Gets the version number to be displayed in the GUI.
        /// </summary>
        public static string Version
        {
            get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
        }


        /// <summary>
        /// Gets the absolute path to the default load directory.
        /// </summary>
        public static string DefaultLoadDirectory
        {
            get { return loadPath; }
        }

        #endregion Properties

        #region Main Method

        /// <summary>
        /// Program entry point.
        /// </summary>
        [STAThread]
        static void Main()
        {
            InitializeDirectories();
            // The default listener is removed so that trace output goes only to the console and
            // the log file.
            Trace.Listeners.Clear();
            Trace.Listeners.Add(new ConsoleTraceListener());
            // InitializeDirectories must run first, because GetLoggingFileName builds its path
            // from logPath.
            Trace.Listeners.Add(new TimestampFileTraceListener(GetLoggingFileName()));
            Trace.WriteLine(string.Format("\n\n\nPROGRAM START (version {0})\n==============================================", Version));

            Application.ApplicationExit += new EventHandler(HandleApplicationExit);
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            mainForm = new mainForm();
            mainForm.Version = Version;
            Application.Run(mainForm);
        }

        #endregion Main Method

        #region Private Methods


        /// <summary>
        /// Find our working directories and create them if they don't already exist.
        /// </summary>
        private static void InitializeDirectories()
        {
            try
            {
                // This assignment cannot throw, so the null test that follows never changes
                // loadPath.
                loadPath = @"C:\Messages";
            }
            catch (Exception e) { }

            if (loadPath == null)
                loadPath = @"C:\Messages";

            try
            {
                logPath = @"C:\Messages\Logs";
            }
            catch (Exception f) { }

            if (logPath == null)
                logPath = loadPath + @"\Logs";

            try
            {
                // If creation fails, the error is only printed to the console and startup goes on,
                // so the log listener may later fail to open its file.
                if (Directory.Exists(loadPath) == false)
                {
                    Directory.CreateDirectory(loadPath);
                }
                if (Directory.Exists(logPath) == false)
                {
                    Directory.CreateDirectory(logPath);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("ERROR: Failed to create initial directory.\n{0}", ex.ToString());
            }
        }

       
        /// <summary>
        /// Returns the full path to the file to be used by the
        /// TimestampFileTraceListener.
        /// </summary>
        /// <returns>Qualified path to appropriate trace.log file.</returns>
        private static string GetLoggingFileName()
        {
            string traceFilePath = Program.logPath + "\\" + "ALDEFENBootLoad.txt";
            string oldTraceFilePath = Program.logPath + "\\" + "ALDEFENBootLoad_old.txt";
            if (File.Exists(traceFilePath) == true)
            {
                FileInfo info = new FileInfo(traceFilePath);
                // During the initial build up of the control head, it is expected the
                // very low number of logged activities will not result in a very large
                // log file...5Mb of log information is a lot of information.
                if (info.Length >= MaxLogBytesAllowed)
                {
                    try
                    {
                        // The old log is deleted first because File.Move fails when the target
                        // already exists; File.Delete does not throw when the file is missing.
                        File.Delete(oldTraceFilePath);
                        // Exceptions from the rotation are ignored, in which case logging simply
                        // continues in the oversized file.
                        File.Move(traceFilePath, oldTraceFilePath);
                    }
                    catch (Exception ex) { }
                }
            }
            return traceFilePath;
        }


        /// <summary>
        /// Event handler for Form closing.
        /// </summary>
        private static void HandleApplicationExit(object sender, EventArgs e)
        {
            Trace.WriteLine("PROGRAM EXIT\n\n");
        }       

        #endregion Private Methods
    }
}
