/*
 * Starts the built program under mono in a fresh working folder that already holds a 5 MiB log,
 * then polls the log for up to 30 seconds for the start line. It expects the full log to have
 * moved to the _old name at unchanged size, a new log to hold the start line, and the program to
 * still be running. The program is killed at the end.
 */
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace CH_BootLoader.Tests
{
    public class StartTests
    {
        // Under Mono on Linux the program's C:\Messages\Logs paths are plain names in the working folder.
        private const string LogFile = @"C:\Messages\Logs\ALDEFENBootLoad.txt";
        private const string OldLogFile = @"C:\Messages\Logs\ALDEFENBootLoad_old.txt";

        [Fact]
        public void StartRotatesAFullLogAndLogsTheStart()
        {
            string folder = Folders.MakeEmpty();
            // 5 * 1048576 bytes is 5 MiB, a size the test expects the program to rotate when it
            // starts.
            File.WriteAllBytes(Path.Combine(folder, LogFile), new byte[5 * 1048576]);

            ProcessStartInfo start = new ProcessStartInfo("mono", Path.Combine(Folders.Program, "CH_BootLoader.exe"));
            start.WorkingDirectory = folder;
            start.UseShellExecute = false;
            using (Process program = Process.Start(start))
            {
                try
                {
                    string log = Path.Combine(folder, LogFile);
                    // 300 tries of 100 ms give the program up to 30 seconds. File.Exists is
                    // checked first because the new log may not have been written yet.
                    for (int i = 0; i < 300 && !(File.Exists(log) && File.ReadAllText(log).Contains("PROGRAM START (version")); i++)
                    {
                        Thread.Sleep(100);
                    }
                    Assert.Contains("PROGRAM START (version", File.ReadAllText(log));
                    Assert.Equal(5 * 1048576, new FileInfo(Path.Combine(folder, OldLogFile)).Length);
                    // The program must still be running after logging its start, not exit right
                    // away.
                    Assert.False(program.HasExited);
                }
                finally
                {
                    program.Kill();
                }
            }
        }
    }
}
