/*
 * Covers the form's network scan and its two help menu items. The scan test adds a trace listener
 * that writes to a StringWriter for the whole form run, then looks for the host name in both the
 * text box and the trace output. The other tests click a menu item and compare the boxes
 * FormDriver recorded.
 */
using System.Diagnostics;
using System.IO;
using System.Net.NetworkInformation;
using Xunit;

namespace CH_BootLoader.Tests
{
    public class HelpAndScanTests
    {
        [Fact]
        public void NetworkScanShowsTheHostName()
        {
            string host = IPGlobalProperties.GetIPGlobalProperties().HostName;
            StringWriter trace = new StringWriter();
            TextWriterTraceListener listener = new TextWriterTraceListener(trace);
            Trace.Listeners.Add(listener);
            try
            {
                // Pumps the form's messages for up to 10 seconds until txtInfo holds the host
                // name. The listener is removed in finally so that later tests do not write into
                // this StringWriter.
                FormDriver.Run(driver => driver.WaitFor(() => driver.Get("txtInfo").Text.Contains(host), 10));
            }
            finally
            {
                Trace.Listeners.Remove(listener);
            }
            Assert.Contains("Computer Name : " + host, trace.ToString());
        }

        [Fact]
        public void AboutShowsTheSoftwareVersion()
        {
            FormDriver.Run(driver =>
            {
                driver.Click("aboutToolStripMenuItem1");
                // Run sets Form.Version from the program assembly's version, so this string must
                // match the version the program is built with.
                Assert.Equal(new[] { "Software version 1.0.0.1" }, driver.Boxes);
            });
        }

        [Fact]
        public void InstructionsWithoutAdobeReaderSaySo()
        {
            FormDriver.Run(driver =>
            {
                driver.Click("instructionsToolStripMenuItem1");
                Assert.Equal(new[] { "Adobe Reader is not installed!" }, driver.Boxes);
            });
            // The box is expected even though the PDF is present beside the program, so the
            // message reflects the missing reader and not a missing file.
            Assert.True(File.Exists(Path.Combine(Folders.Program, "instructions.pdf")));
        }
    }
}
