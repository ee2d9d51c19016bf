using System;
using System.IO;
using System.Windows.Forms;

namespace Multi_Lang_Blaster
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            // The code writes logs\... relative to the working folder, which is the exe's.
            Directory.SetCurrentDirectory(Win.dir);
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Win());
        }
    }
}
