using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// The tests share one display and the TFTP port.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CH_BootLoader.Tests
{
    /// <summary>
    /// Drives a mainForm, made as Program.Main makes it, on a UI thread of its own. A timer
    /// answers the modal boxes it opens: a message box is recorded, with the status shown beside
    /// it, and closed with OK; a file dialog gets the file that Choose names in its "File name" box and Open.
    /// </summary>
    sealed class FormDriver
    {
        public readonly mainForm Form = new mainForm();
        public readonly List<string> Boxes = new List<string>();
        public readonly List<string> StatusBesideBoxes = new List<string>();

        private readonly HashSet<Form> answered = new HashSet<Form>();
        private string fileToOpen;

        public static void Run(Action<FormDriver> test)
        {
            Exception error = null;
            Thread thread = new Thread(() =>
            {
                FormDriver driver = new FormDriver();
                driver.Form.Version = typeof(mainForm).Assembly.GetName().Version.ToString();
                driver.Form.Show();
                using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 })
                {
                    timer.Tick += (sender, e) => driver.AnswerBoxes();
                    timer.Start();
                    try
                    {
                        test(driver);
                    }
                    catch (Exception e)
                    {
                        error = e;
                    }
                    driver.Form.Close();
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            if (error != null)
            {
                ExceptionDispatchInfo.Capture(error).Throw();
            }
        }

        public Control Get(string name)
        {
            return Form.Controls.Find(name, true).Single();
        }

        /// <summary>Clicks the button or menu item of that name.</summary>
        public void Click(string name)
        {
            Control[] buttons = Form.Controls.Find(name, true);
            if (buttons.Length > 0)
            {
                ((Button)buttons[0]).PerformClick();
            }
            else
            {
                Form.MainMenuStrip.Items.Cast<ToolStripMenuItem>()
                    .SelectMany(menu => menu.DropDownItems.Cast<ToolStripItem>())
                    .Single(item => item.Name == name).PerformClick();
            }
        }

        /// <summary>Clicks the button or menu item of that name, and chooses the file in the dialog it opens.</summary>
        public void Choose(string name, string file)
        {
            fileToOpen = file;
            Click(name);
        }

        /// <summary>Runs the form's message loop until done holds, for at most the given seconds.</summary>
        public void WaitFor(Func<bool> done, int seconds)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(watch.Elapsed.TotalSeconds < seconds, "Timed out; boxes shown: " + string.Join(" / ", Boxes));
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        private void AnswerBoxes()
        {
            foreach (Form box in Application.OpenForms.Cast<Form>().ToList())
            {
                if (box == Form || !answered.Add(box))
                {
                    continue;
                }
                FieldInfo text = box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                if (text != null)
                {
                    Boxes.Add((string)text.GetValue(box));
                    StatusBesideBoxes.Add(Get("lblStatus").Text);
                    box.DialogResult = DialogResult.OK;
                }
                else
                {
                    List<Control> controls = AllControls(box).ToList();
                    controls.OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = fileToOpen;
                    controls.OfType<Button>().First(b => b.Text.Replace("&", "") == "Open").PerformClick();
                }
            }
        }

        private static IEnumerable<Control> AllControls(Control parent)
        {
            return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(AllControls(c)));
        }
    }

    static class Folders
    {
        // Where the build put the program; the test assembly itself may run from a shadow copy.
        public static readonly string Program = AppDomain.CurrentDomain.BaseDirectory;

        public static string MakeEmpty()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            return folder;
        }

        public static string MakeFile(string name, byte[] content)
        {
            string path = Path.Combine(MakeEmpty(), name);
            File.WriteAllBytes(path, content);
            return path;
        }
    }
}
