/*
 * Saves and restores PlotterSettings by reflection. SaveOptions writes each public static field as
 * a name=value line, and LoadOptions sets each named field from its line. Both go through
 * ReadLines and WriteLines, which use one file in the user's isolated storage for this assembly.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
using BarModelUI;

namespace BarModelMaker
{
    /// <summary>
    /// Keeps the PlotterSettings values across runs, one "name=value" line each, in the user's
    /// isolated storage.
    /// </summary>
    public static class ApplicationOptions
    {
        private const string OPTIONS_FILE = "Options.txt";

        public static void SaveOptions()
        {
            var lines = new List<string>();
            // Only public static fields take part; instance fields and properties are never saved.
            foreach (FieldInfo field in typeof(PlotterSettings).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                object value = field.GetValue(null);
                var array = value as double[];
                // A double array is written as its numbers joined by spaces, e.g. {1, 2.5} becomes
                // "1 2.5". Other values go through Convert.ToString, and both use invariant
                // culture so the file reads the same in any locale.
                string text = array != null
                    ? string.Join(" ", array.Select(d => d.ToString(CultureInfo.InvariantCulture)))
                    : Convert.ToString(value, CultureInfo.InvariantCulture);
                lines.Add(field.Name + "=" + text);
            }

            WriteLines(OPTIONS_FILE, lines);
        }

        public static void LoadOptions()
        {
            foreach (string line in ReadLines(OPTIONS_FILE))
            {
                // The name ends at the first '=', so a value may itself contain '='. Each line
                // must hold one and name a field of PlotterSettings, as SaveOptions writes them.
                int equal = line.IndexOf('=');
                FieldInfo field = typeof(PlotterSettings).GetField(line.Substring(0, equal));
                string text = line.Substring(equal + 1);
                if (field.FieldType == typeof(double[]))
                {
                    field.SetValue(null, text.Split(' ').Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray());
                }
                else
                {
                    // Other fields are converted from text to the field's type, e.g. "0.5" for a
                    // double field.
                    field.SetValue(null, Convert.ChangeType(text, field.FieldType, CultureInfo.InvariantCulture));
                }
            }
        }

        /// <summary>
        /// The lines of a file in the user's isolated storage; none when it does not exist.
        /// </summary>
        internal static List<string> ReadLines(string fileName)
        {
            var lines = new List<string>();
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForAssembly())
            {
                if (store.FileExists(fileName))
                {
                    using (var reader = new StreamReader(new IsolatedStorageFileStream(fileName, FileMode.Open, store)))
                    {
                        string line;
                        while ((line = reader.ReadLine()) != null)
                        {
                            lines.Add(line);
                        }
                    }
                }
            }

            return lines;
        }

        /// <summary>
        /// FileMode.Create replaces an existing file, so the saved file holds exactly these lines.
        /// </summary>
        internal static void WriteLines(string fileName, IEnumerable<string> lines)
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForAssembly())
            using (var writer = new StreamWriter(new IsolatedStorageFileStream(fileName, FileMode.Create, store)))
            {
                foreach (string line in lines)
                {
                    writer.WriteLine(line);
                }
            }
        }
    }
}
