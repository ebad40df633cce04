using System.Collections.Generic;
using System.Text;

namespace MyClasses
{
    /// <summary>
    /// Comma-separated tables. A field may be quoted ("a, b"), a quote inside quotes is doubled
    /// ("say ""hi""") and a quoted field may span lines.
    /// </summary>
    public static class MyCSV
    {
        /// <summary>
        /// Keys each row by its first cell (trimmed) and keeps the cells after it, so
        /// "FAQ,https://a,https://b" gives dict["FAQ"] = { "https://a", "https://b" }. With
        /// isHaveHeader the first row is a header and is skipped. Empty lines and rows with an
        /// empty first cell are skipped; a repeated row name keeps the last row.
        /// </summary>
        public static Dictionary<string, string[]> DeserializeByRowAndRowName(string text, bool isHaveHeader)
        {
            Dictionary<string, string[]> result = new Dictionary<string, string[]>();
            List<List<string>> rows = _Parse(text);
            for (int i = isHaveHeader ? 1 : 0; i < rows.Count; i++)
            {
                List<string> row = rows[i];
                string name = row[0].Trim();
                if (name.Length == 0)
                    continue;
                result[name] = row.GetRange(1, row.Count - 1).ToArray();
            }
            return result;
        }

        private static List<List<string>> _Parse(string text)
        {
            List<List<string>> rows = new List<List<string>>();
            List<string> row = new List<string>();
            StringBuilder field = new StringBuilder();
            bool isQuoted = false;
            text = text ?? string.Empty;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (isQuoted)
                {
                    if (c != '"')
                        field.Append(c);
                    else if (i + 1 < text.Length && text[i + 1] == '"')
                        field.Append(text[++i]);
                    else
                        isQuoted = false;
                }
                else if (c == '"')
                    isQuoted = true;
                else if (c == ',')
                {
                    row.Add(field.ToString());
                    field.Length = 0;
                }
                else if (c == '\n' || c == '\r')
                {
                    _EndRow(rows, row, field);
                    row = new List<string>();
                    // "\r\n" ends one row, not two.
                    if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
                        i++;
                }
                else
                    field.Append(c);
            }
            _EndRow(rows, row, field);
            return rows;
        }

        private static void _EndRow(List<List<string>> rows, List<string> row, StringBuilder field)
        {
            row.Add(field.ToString());
            field.Length = 0;
            // A blank line is one empty field: no row.
            if (row.Count > 1 || row[0].Length > 0)
                rows.Add(row);
        }
    }
}
