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
    /// each other line "label;text;text". A field holding ';' is quoted ("..", "" for a quote); "\n" is a line break.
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
            int column = LanguageColumn(SplitLine(lines[0]), lcid);
            for (int i = 1; i < lines.Length; i++)
            {
                List<string> fields = SplitLine(lines[i]);
                if (fields.Count <= FIRST_LANGUAGE_COLUMN || fields[0].Length == 0) continue;
                string text = column < fields.Count && fields[column].Length != 0 ? fields[column] : fields[FIRST_LANGUAGE_COLUMN];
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

        /// <summary>The column of lcid, else of its language in another country, else the first language.</summary>
        private static int LanguageColumn(List<string> header, uint lcid)
        {
            const uint PRIMARY_LANGUAGE_MASK = 0x3FF;
            int sameLanguage = -1;
            for (int column = FIRST_LANGUAGE_COLUMN; column < header.Count; column++)
            {
                uint columnLcid;
                if (!uint.TryParse(header[column].Trim(), out columnLcid)) continue;
                if (columnLcid == lcid) return column;
                if (sameLanguage < 0 && (columnLcid & PRIMARY_LANGUAGE_MASK) == (lcid & PRIMARY_LANGUAGE_MASK)) sameLanguage = column;
            }
            return sameLanguage < 0 ? FIRST_LANGUAGE_COLUMN : sameLanguage;
        }//LanguageColumn

        private static List<string> SplitLine(string line)
        {
            List<string> fields = new List<string>();
            StringBuilder field = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < line.Length; i++)
            {
                char c = line[i];
                if (quoted)
                {
                    if (c != '"') field.Append(c);
                    else if (i + 1 < line.Length && line[i + 1] == '"') { field.Append('"'); i++; }
                    else quoted = false;
                }
                else if (c == '"') quoted = true;
                else if (c == SEPARATOR) { fields.Add(field.ToString()); field.Length = 0; }
                else field.Append(c);
            }
            fields.Add(field.ToString());
            return fields;
        }//SplitLine
    }
}
