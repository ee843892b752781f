using System;
using System.IO;
using System.Windows.Forms;
using PTAnalyzer;

namespace Host
{
    /// <summary>
    /// Does the host platform's part: creates the plug-in, shows its window without an owner and
    /// runs the message loop until the window closes.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            var analyzer = new GraphAnalyzer();
            analyzer.Show(IntPtr.Zero, Path.GetDirectoryName(typeof(Program).Assembly.Location));
            Application.Run(analyzer.Form);
        }
    }
}
