using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;

namespace KeyTouchPlugInETS
{
    /// <summary>
    /// Texts of the plug-in's user interface, in the ETS language, from KeyTouch.csv beside the plug-in assembly.
    /// The file is UTF-8; its first line is "Label;1033;1036" (one column per language, named by its LCID),
    /// each other line "label;text;text"; "\n" is a line break.
    /// The first language column stands in for a missing language or text.
    /// </summary>
    internal class StartUp
    {
        private const string CSV_FILE_NAME = "KeyTouch.csv";
        private const char SEPARATOR = ';';
        private const int FIRST_LANGUAGE_COLUMN = 1;

        private readonly Dictionary<string, string> texts = new Dictionary<string, string>();

        /// <summary>Reads the texts of the language lcid.</summary>
        public void ReadCSV(uint lcid)
        {
            texts.Clear();
            string csvPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName), CSV_FILE_NAME);
            if (!File.Exists(csvPath)) return;
            string[] lines = File.ReadAllLines(csvPath, Encoding.UTF8);
            if (lines.Length == 0) return;
            int column = LanguageColumn(lines[0].Split(SEPARATOR), lcid);
            for (int i = 1; i < lines.Length; i++)
            {
                string[] fields = lines[i].Split(SEPARATOR);
                if (fields.Length <= FIRST_LANGUAGE_COLUMN || fields[0].Length == 0) continue;
                string text = column < fields.Length && fields[column].Length != 0 ? fields[column] : fields[FIRST_LANGUAGE_COLUMN];
                texts[fields[0]] = text.Replace(@"\n", Environment.NewLine);
            }
        }//ReadCSV

        /// <summary>
        /// Text of label; a label the file does not hold (such as a KNX object name of the library) is its own text.
        /// </summary>
        public string GetTextFromLabel(string label)
        {
            string text;
            if (label != null && texts.TryGetValue(label, out text)) return text;
            return label;
        }//GetTextFromLabel

        /// <summary>The column of lcid, else the first language.</summary>
        private static int LanguageColumn(string[] header, uint lcid)
        {
            for (int column = FIRST_LANGUAGE_COLUMN; column < header.Length; column++)
            {
                if (header[column].Trim() == lcid.ToString()) return column;
            }
            return FIRST_LANGUAGE_COLUMN;
        }//LanguageColumn
    }
}
