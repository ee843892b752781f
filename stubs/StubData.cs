// The stand-ins' data folder: PTA_STUBS_DATA, else "data" beside the stubs assembly.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Stubs
{
    public static class StubData
    {
        public static string Folder
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable("PTA_STUBS_DATA");
                return String.IsNullOrEmpty(folder)
                    ? Path.Combine(Path.GetDirectoryName(typeof(StubData).Assembly.Location), "data")
                    : folder;
            }
        }

        public static string PathOf(string fileName)
        {
            return Path.Combine(Folder, fileName);
        }

        /// <summary>Rows of a CSV file with a header line, as column name to value; none when the file is missing.</summary>
        public static List<Dictionary<string, string>> ReadCsv(string fileName)
        {
            var rows = new List<Dictionary<string, string>>();
            string path = PathOf(fileName);
            if (!File.Exists(path))
                return rows;
            string[] lines = File.ReadAllLines(path).Where(l => l.Trim().Length > 0).ToArray();
            if (lines.Length == 0)
                return rows;
            string[] header = lines[0].Split(',').Select(h => h.Trim()).ToArray();
            foreach (string line in lines.Skip(1))
            {
                string[] cells = line.Split(',');
                var row = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                for (int i = 0; i < header.Length; i++)
                    row[header[i]] = i < cells.Length ? cells[i].Trim() : "";
                rows.Add(row);
            }
            return rows;
        }
    }
}
