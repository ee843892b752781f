using System;
using System.IO;
using System.Windows.Forms;
using PTAnalyzer;

namespace Host
{
    /// <summary>
    /// Does the host platform's part: creates the plug-in, shows its window without an owner, hands
    /// it the link groups and runs the message loop until the window closes.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            var analyzer = new GraphAnalyzer();
            analyzer.Show(IntPtr.Zero, Path.GetDirectoryName(typeof(Program).Assembly.Location));
            // Link groups as "name-r,g,b-type" (type 1 links symbols, 2 listens to every group).
            analyzer.SetGroups("Red-255,0,0-1;Blue-0,0,255-1;Listener-255,165,0-2");
            Application.Run(analyzer.Form);
        }
    }
}
