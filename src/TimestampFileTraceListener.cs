using System;
using System.Diagnostics;

namespace CH_BootLoader
{
    /// <summary>
    /// Trace listener that appends every message to a log file, each line stamped with the
    /// date and time, and flushes after each write so the log is complete even if the program
    /// is killed.
    /// </summary>
    public class TimestampFileTraceListener : TextWriterTraceListener
    {
        // True when the next write begins a new line and so needs a time stamp.
        private bool lineStart = true;

        /// <summary>
        /// Opens (or creates) the log file for appending.
        /// </summary>
        public TimestampFileTraceListener(string fileName)
            : base(fileName)
        {
        }

        public override void Write(string message)
        {
            if (lineStart)
            {
                base.Write(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + "  ");
                lineStart = false;
            }
            base.Write(message);
            Flush();
        }

        public override void WriteLine(string message)
        {
            Write(message + Environment.NewLine);
            lineStart = true;
        }
    }
}
