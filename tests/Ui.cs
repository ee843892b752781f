using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace PTAnalyzer.Tests
{
    /// <summary>Runs the window as the host does and reaches into it as a user would.</summary>
    static class Ui
    {
        /// <summary>Pumps the message loop until the condition holds.</summary>
        public static void PumpUntil(Func<bool> condition, int timeoutMs = 20000)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                Application.DoEvents();
                if (watch.ElapsedMilliseconds > timeoutMs)
                    throw new TimeoutException("Condition not met in time");
                Thread.Sleep(10);
            }
        }

        /// <summary>A private field of the program's own classes, as a designer field is reached.</summary>
        public static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);
        }

        public static object Call(object owner, string name, params object[] args)
        {
            return owner.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(owner, args);
        }

        /// <summary>Copies the stand-ins' sample data into the test's data folder, keeping the files that the test wrote.</summary>
        public static void CopySampleData(TestData data)
        {
            string sample = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
            foreach (string file in Directory.GetFiles(sample))
            {
                string copy = Path.Combine(data.Folder, Path.GetFileName(file));
                if (!File.Exists(copy))
                    File.Copy(file, copy);
            }
        }

        /// <summary>Starts the plug-in as the host does, with its program folder under the test's data folder.</summary>
        public static GraphAnalyzer Start(TestData data)
        {
            CopySampleData(data);
            string program = Path.Combine(data.Folder, "Bin");
            Directory.CreateDirectory(program);
            var analyzer = new GraphAnalyzer();
            analyzer.Show(IntPtr.Zero, program);
            return analyzer;
        }
    }
}
