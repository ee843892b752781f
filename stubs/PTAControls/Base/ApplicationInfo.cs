// Stand-in for the control library's application info and the host window handle it keeps.
using System;
using System.Diagnostics;
using System.Reflection;

namespace PTAControls.Controls
{
    /// <summary>Version and file of the running application (the host program).</summary>
    public static class ApplicationInfo
    {
        private static Assembly App
        {
            get { return Assembly.GetEntryAssembly() ?? typeof(ApplicationInfo).Assembly; }
        }

        public static string Version
        {
            get { return App.GetName().Version.ToString(); }
        }

        public static string FileVersion
        {
            get { return FileVersionInfo.GetVersionInfo(App.Location).FileVersion; }
        }

        public static string FileName
        {
            get { return App.Location; }
        }
    }

    /// <summary>The host's main window, for controls that post to it.</summary>
    public static class AppWindowHandles
    {
        public static IntPtr MainWindowHandle { get; set; }
    }
}
