/*
 * Drives the Frontend window in-process. Private controls and fields are reached by reflection,
 * and protected event methods are invoked in place of real keys and clicks. Start is checked both
 * for its error windows and for a real run through PATH. Tests that change PATH prepend a folder
 * with WithPath and restore the old value in finally, because PATH belongs to the whole process.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Wyrm.Frontend;
using Xunit;

namespace WyrmTests
{
    /// <summary>
    /// The Frontend's window, shown under Xvfb, in the work folder.
    /// </summary>
    public class FrontendTests : WorkFolder
    {
        /// <summary>
        /// Reads a private instance field of the form by name; a misspelled name makes GetField
        /// return null and this line throw.
        /// </summary>
        private static T Get<T>(Frontend form, string field)
        {
            return (T)typeof(Frontend).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        /// <summary>
        /// Raises a control's event as the user's key or click does.
        /// </summary>
        private static void Raise(Control control, string on, EventArgs e)
        {
            // on names a protected Control method such as OnKeyDown or OnClick; invoking it runs
            // the form's handlers as the real event would.
            typeof(Control).GetMethod(on, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { e });
        }

        /// <summary>
        /// Clicks Start and returns the message of the one error window it opened.
        /// </summary>
        private static string StartError(Frontend form)
        {
            Get<Button>(form, "start").PerformClick();
            // Single throws unless exactly one error window is open, so each call disposes its
            // window before the next click.
            WyrmError error = Application.OpenForms.OfType<WyrmError>().Single();
            string message = error.Controls.OfType<Label>().Single().Text;
            error.Dispose();
            return message;
        }

        [Fact]
        public void ModeButtonsEnableTheirOptionGroups()
        {
            using (Frontend form = new Frontend())
            {
                form.Show();
                // Field names of the four option groups, in the order of the expected arrays. The
                // first assert checks the state right after Show, which matches map mode.
                string[] groups = { "map_split", "sta_new", "reg_custom", "bmp_path" };
                // The groups enabled by each mode: split, statics, region, bitmap.
                Assert.Equal(new[] { true, false, false, true }, groups.Select(c => Get<Control>(form, c).Enabled));
                // The list ends with cmd_map so that returning from the all-enabled state is
                // checked too.
                foreach (var mode in new[] {
                    Tuple.Create("cmd_statics", new[] { false, true, false, true }),
                    Tuple.Create("cmd_spawn", new[] { false, true, true, true }),
                    Tuple.Create("cmd_radarcol", new[] { false, false, false, false }),
                    Tuple.Create("cmd_all", new[] { true, true, true, true }),
                    Tuple.Create("cmd_map", new[] { true, false, false, true }) })
                {
                    Get<RadioButton>(form, mode.Item1).PerformClick();
                    Assert.Equal(mode.Item2, groups.Select(c => Get<Control>(form, c).Enabled));
                }
            }
        }

        [Fact]
        public void StartRefusesBadInputAndLaunchesNothing()
        {
            // A fake cmd that creates a file named launched is put first on PATH, so any launch
            // would show up after the wait below.
            Directory.CreateDirectory("fake");
            File.WriteAllText("fake/cmd", "#!/bin/sh\ntouch launched\n");
            Process.Start("chmod", "+x fake/cmd").WaitForExit();
            string path = WithPath(Path.Combine(dir, "fake"));
            try
            {
                using (Frontend form = new Frontend())
                {
                    form.Show();
                    TextBox bitmap = Get<TextBox>(form, "bmp_path");
                    bitmap.Text = "my map.bmp";
                    Assert.Equal("Spaces in Filepaths are not allowed (bitmap-path)", StartError(form));
                    bitmap.Text = "";
                    Assert.Equal("No bitmap-file given", StartError(form));
                    bitmap.Text = "t.bmp";
                    // wyrm.exe is deleted from the work folder so that Start fails on its own
                    // check for it.
                    File.Delete("wyrm.exe");
                    Assert.Equal("Wyrm.exe nicht gefunden", StartError(form));
                }
                // Gives any launched process time to create its file before the check.
                Thread.Sleep(1000);
                Assert.False(File.Exists("launched"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
            }
        }

        [Fact]
        public void EnterOrShowPreviewLoadsThePreview()
        {
            using (Frontend form = new Frontend())
            {
                form.Show();
                TextBox bitmap = Get<TextBox>(form, "bmp_path");
                bitmap.Text = Path.Combine(dir, "none.bmp");
                // Enter on a missing file replaces the path text with "File Not Found" and leaves
                // no preview.
                Raise(bitmap, "OnKeyDown", new KeyEventArgs(Keys.Enter));
                Assert.Equal("File Not Found", bitmap.Text);
                Assert.Null(Get<Image>(form, "bmp_preview"));

                bitmap.Text = Path.Combine(dir, "t.bmp");
                Raise(bitmap, "OnKeyDown", new KeyEventArgs(Keys.Enter));
                Assert.Equal(new Size(212, 142), Get<Image>(form, "bmp_preview").Size);

                // The preview is cleared so that only the checkbox's two clicks can load it again.
                typeof(Frontend).GetField("bmp_preview", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, null);
                CheckBox show = Get<CheckBox>(form, "bmp_showpreview");
                Raise(show, "OnClick", EventArgs.Empty);
                Raise(show, "OnClick", EventArgs.Empty);
                Assert.Equal(new Size(212, 142), Get<Image>(form, "bmp_preview").Size);

                bitmap.Text = Path.Combine(dir, "text.bmp");
                // A file that exists but is no image is reported the same way as a missing one.
                File.WriteAllText(bitmap.Text, "no image");
                Raise(show, "OnClick", EventArgs.Empty);
                Raise(show, "OnClick", EventArgs.Empty);
                Assert.Equal("File Not Found", bitmap.Text);
            }
        }

        [Fact]
        public void StartRunsWyrmThroughCmd()
        {
            // The stubs folder sits four levels above the test binaries; putting it first on PATH
            // lets the Frontend's launch reach it.
            string stubs = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs"));
            string path = WithPath(stubs);
            try
            {
                using (Frontend form = new Frontend())
                {
                    form.Show();
                    Get<TextBox>(form, "bmp_path").Text = "t.bmp";
                    Get<Button>(form, "start").PerformClick();
                }
                // Wyrm runs in another process, so the test polls for up to 60 seconds (600 x 100
                // ms) until map0.mul reaches 784 bytes, four blocks of 196. Waiting for the full
                // length avoids reading a file that is still being written.
                for (int wait = 0; wait < 600 && !(File.Exists("map0.mul") && new FileInfo("map0.mul").Length == 4 * 196); wait++)
                    Thread.Sleep(100);
                Assert.Equal(4 * 196, new FileInfo("map0.mul").Length);
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
            }
        }
    }
}
