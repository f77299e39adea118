using System.Collections.Generic;
using System.Text;

namespace Common.Parsing
{
    public static class Parser
    {
        /// <summary>
        /// Splits comma-separated text into rows of fields: one row per non-empty line, one field
        /// per comma outside double quotes. Fields are trimmed of white space; their quotes are
        /// kept.
        /// </summary>
        public static List<List<string>> ParseCommaSeparatedResource(string text)
        {
            List<List<string>> rows = new List<List<string>>();
            foreach (string line in text.Replace("\r\n", "\n").Split('\n'))
            {
                if (line.Trim().Length == 0)
                    continue;
                List<string> fields = new List<string>();
                StringBuilder field = new StringBuilder();
                bool quoted = false;
                foreach (char c in line)
                {
                    if (c == '"')
                        quoted = !quoted;
                    if (c == ',' && !quoted)
                    {
                        fields.Add(field.ToString().Trim());
                        field.Length = 0;
                    }
                    else
                        field.Append(c);
                }
                fields.Add(field.ToString().Trim());
                rows.Add(fields);
            }
            return rows;
        }
    }
}
