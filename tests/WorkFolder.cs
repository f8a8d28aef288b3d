using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Xunit;

// The tests change the working folder, which is the whole process's.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WyrmTests
{
    /// <summary>
    /// A temporary working folder with wyrm.exe, wyrm.ico and basescripts/ as the build ships
    /// them, and t.bmp: 16x16, its blocks in map order grass (0,0), water (0,1), forest (1,0)
    /// and forest (1,1).
    /// </summary>
    public abstract class WorkFolder : IDisposable
    {
        protected static readonly Color Forest = Color.FromArgb(0, 128, 0);
        protected readonly string dir = Path.Combine(Path.GetTempPath(), "wyrm-" + Guid.NewGuid().ToString("N"));
        private readonly string home = Environment.CurrentDirectory;

        protected WorkFolder()
        {
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            Directory.CreateDirectory(Path.Combine(dir, "basescripts"));
            foreach (string file in new[] { "wyrm.exe", "wyrm.ico", "basescripts/terrain.txt", "basescripts/region_default.txt" })
                File.Copy(Path.Combine(bin, file), Path.Combine(dir, file));
            Environment.CurrentDirectory = dir;
            Draw("t.bmp", 16, Forest);
        }

        /// <summary>
        /// Draws t.bmp's pattern at the given size, its last pixel in the given colour.
        /// </summary>
        protected static void Draw(string file, int size, Color last)
        {
            using (Bitmap bmp = new Bitmap(size, size))
            {
                for (int x = 0; x < size; x++)
                    for (int y = 0; y < size; y++)
                        bmp.SetPixel(x, y, x >= 8 ? Forest : y < 8 ? Color.FromArgb(0, 255, 0) : Color.FromArgb(0, 0, 255));
                bmp.SetPixel(size - 1, size - 1, last);
                bmp.Save(file, ImageFormat.Bmp);
            }
        }

        protected static string WithPath(string folder)
        {
            string path = Environment.GetEnvironmentVariable("PATH");
            Environment.SetEnvironmentVariable("PATH", folder + Path.PathSeparator + path);
            return path;
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = home;
            Directory.Delete(dir, true);
        }
    }
}
