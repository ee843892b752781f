/*
 * Gives each test its own empty folder under the temp path and points the PTA_STUBS_DATA
 * environment variable at it, so code started by the test reads and writes files there. Dispose
 * clears the variable and deletes the folder. The variable is process-wide, so test
 * parallelization is turned off for the assembly and two tests never point it at different folders
 * at once.
 */
using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PTAnalyzer.Tests
{
    /// <summary>A temporary stand-ins' data folder (PTA_STUBS_DATA) that a test writes its files into.</summary>
    public sealed class TestData : IDisposable
    {
        public TestData()
        {
            // The "N" format gives 32 hex digits without hyphens, so each instance gets a new
            // folder name.
            Folder = Path.Combine(Path.GetTempPath(), "pta-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            Environment.SetEnvironmentVariable("PTA_STUBS_DATA", Folder);
        }

        public string Folder { get; private set; }

        public void Write(string fileName, params string[] lines)
        {
            // Replaces the file if it already exists.
            File.WriteAllLines(Path.Combine(Folder, fileName), lines);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("PTA_STUBS_DATA", null);
            // An IOException, such as a file still open, leaves the folder behind instead of
            // failing the test; other exceptions still propagate.
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }
}
