using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Xunit;

namespace CH_BootLoader.Tests
{
    /// <summary>
    /// The control head is played by Debian's tftpd-hpa on 127.0.0.1 (the tests' App.config
    /// points ipServer there), or by a few lines of UDP in the test.
    /// </summary>
    public class ProgramTests
    {
        // Runs the test while tftpd-hpa serves the folder on 127.0.0.1.
        private static void WithTftpServer(string folder, bool create, Action test)
        {
            // --secure serves the folder as the server's root, and --create lets it write new
            // files. --foreground keeps the daemon in this process, so Kill stops it.
            using (Process server = Process.Start(new ProcessStartInfo("/usr/sbin/in.tftpd",
                "--foreground --listen --address 127.0.0.1:69 --user root " + (create ? "--create " : "") + "--secure " + folder)
            { UseShellExecute = false }))
            {
                try
                {
                    test();
                }
                finally
                {
                    // Killed in finally so that port 69 is free for the next test even when this
                    // one fails.
                    server.Kill();
                }
            }
        }

        // Browses to the image, presses Program and waits for the given number of boxes.
        private static void BrowseAndProgram(FormDriver driver, string image, int boxes)
        {
            driver.Choose("btnSelect", image);
            driver.Click("btnProgram");
            // Waits up to 30 seconds until the expected number of boxes has been recorded and
            // Program is enabled again, which marks the end of the upload whether it succeeded or
            // failed.
            driver.WaitFor(() => driver.Boxes.Count == boxes && driver.Get("btnProgram").Enabled, 30);
            Assert.True(driver.Get("btnSelect").Enabled);
        }

        [Fact]
        public void ProgramUploadsTheImageToTheControlHead()
        {
            // Six full 512-byte blocks plus 100 bytes is 3172 bytes, so the upload needs seven
            // data blocks, the last holding 100 bytes. The fixed seed gives the same bytes on
            // every run.
            byte[] content = new byte[512 * 6 + 100];
            new Random(1).NextBytes(content);
            string image = Folders.MakeFile("firmware.btl", content);
            string served = Folders.MakeEmpty();
            WithTftpServer(served, true, () => FormDriver.Run(driver =>
            {
                BrowseAndProgram(driver, image, 1);
                Assert.Equal("Cycle power to apply changes", driver.Boxes[0]);
                Assert.StartsWith("Programmed Complete: ", driver.StatusBesideBoxes[0]);
                // The time span must show exactly three decimal places.
                Assert.Matches(@"^Time Span: \d+\.\d{3} Sec\.$", driver.Get("lblTimeSpan").Text);
            }));
            // Read after the server has been killed, from the folder it served.
            Assert.Equal(content, File.ReadAllBytes(Path.Combine(served, "firmware.btl")));
        }

        [Fact]
        public void ProgramReportsARefusedRequest()
        {
            string image = Folders.MakeFile("firmware.btl", new byte[700]);
            // Without --create the server refuses to write a file it does not have.
            WithTftpServer(Folders.MakeEmpty(), false, () => FormDriver.Run(driver =>
            {
                BrowseAndProgram(driver, image, 1);
                Assert.Equal("Server Error", driver.Boxes[0]);
                // 124 is the code for an error packet sent by the server; the form shows it in the
                // status beside the box.
                Assert.Equal("Status : 124", driver.StatusBesideBoxes[0]);
            }));
        }

        [Fact]
        public async Task ProgramReportsAnErrorAfterTheStart()
        {
            string image = Folders.MakeFile("firmware.btl", new byte[2000]);
            Task server = Task.Run(() =>
            {
                using (UdpClient listen = new UdpClient(new IPEndPoint(IPAddress.Loopback, 69)))
                using (UdpClient transfer = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
                {
                    // The 20-second receive timeouts make the task fault instead of hanging if the
                    // form never sends.
                    listen.Client.ReceiveTimeout = transfer.Client.ReceiveTimeout = 20000;
                    IPEndPoint client = null;
                    listen.Receive(ref client);                                 // the write request
                    // The reply comes from a second socket, so its port becomes the transfer port,
                    // and block 1 has to arrive there.
                    transfer.Send(new byte[] { 0, 4, 0, 0 }, 4, client);        // accepted: ACK of block 0
                    transfer.Receive(ref client);                               // block 1
                    byte[] error = { 0, 5, 0, 3, (byte)'f', (byte)'u', (byte)'l', (byte)'l', 0 };
                    transfer.Send(error, error.Length, client);                 // ERROR 3, disk full
                }
            });
            FormDriver.Run(driver =>
            {
                BrowseAndProgram(driver, image, 2);
                // A failure after the transfer has started is expected to show a
                // dropped-connection box before the server error box. The status beside the second
                // box shows the error code.
                Assert.Equal(new[] { "Connection dropped to control head.", "Server Error" }, driver.Boxes);
                Assert.Equal("Status : 124", driver.StatusBesideBoxes[1]);
            });
            // Awaited last so that any failure inside the hand-made server, such as a receive
            // timeout, also fails the test.
            await server;
        }
    }
}
