/*
 * Checks how the main form takes a firmware image chosen with its browse button or the
 * openToolStripMenuItem menu item. FormDriver types the given path into the file dialog, and each
 * test then reads the labels, the path text box, the Program button and the message boxes
 * FormDriver recorded. A 700-byte .btl file is accepted, an empty one is refused with a box, and a
 * file with another extension clears an earlier selection without any box.
 */
using Xunit;

namespace CH_BootLoader.Tests
{
    public class FileSelectionTests
    {
        /// <summary>
        /// Shared check for a selected image.btl of 700 bytes: the labels show its name and size,
        /// the text box shows the full path, and Program is enabled. Callers must create the file
        /// with exactly that name and length.
        /// </summary>
        private static void AssertSelected(FormDriver driver, string path)
        {
            Assert.Equal("File : image.btl", driver.Get("lblSelect").Text);
            Assert.Equal("Size : 700 Bytes", driver.Get("lblFileSize").Text);
            Assert.Equal(path, driver.Get("txtBrowse").Text);
            Assert.True(driver.Get("btnProgram").Enabled);
        }

        [Fact]
        public void BrowseSelectsABtlFile()
        {
            string path = Folders.MakeFile("image.btl", new byte[700]);
            FormDriver.Run(driver =>
            {
                driver.Choose("btnSelect", path);
                AssertSelected(driver, path);
                // A valid file is expected to open no message box at all.
                Assert.Empty(driver.Boxes);
            });
        }

        [Fact]
        public void BrowseRefusesAnEmptyFile()
        {
            string path = Folders.MakeFile("empty.btl", new byte[0]);
            FormDriver.Run(driver =>
            {
                driver.Choose("btnSelect", path);
                // The box text is compared exactly, character for character, so the expected
                // string must match what the form shows.
                Assert.Equal(new[] { "Your file selected in invalid" }, driver.Boxes);
                Assert.False(driver.Get("btnProgram").Enabled);
            });
        }

        [Fact]
        public void BrowseClearsTheSelectionForAnotherExtension()
        {
            string btl = Folders.MakeFile("image.btl", new byte[700]);
            string other = Folders.MakeFile("image.bin", new byte[700]);
            FormDriver.Run(driver =>
            {
                driver.Choose("btnSelect", btl);
                // Choosing a second file after a valid one shows that the form clears the fields,
                // not just that it leaves them unfilled.
                driver.Choose("btnSelect", other);
                Assert.Equal("", driver.Get("lblSelect").Text);
                Assert.Equal("", driver.Get("lblFileSize").Text);
                Assert.Equal("", driver.Get("txtBrowse").Text);
                Assert.False(driver.Get("btnProgram").Enabled);
                Assert.Empty(driver.Boxes);
            });
        }

        [Fact]
        public void FileOpenSelectsABtlFile()
        {
            string path = Folders.MakeFile("image.btl", new byte[700]);
            FormDriver.Run(driver =>
            {
                driver.Choose("openToolStripMenuItem", path);
                AssertSelected(driver, path);
            });
        }
    }
}
