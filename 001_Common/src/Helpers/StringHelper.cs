/*
 * Provides static string helpers for title-casing words, applying a set of regex substitutions in
 * turn, and splitting text into lines of roughly a given width.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Text;

namespace Common.Helpers
{
    public class StringHelper
    {
        public static string TitleCase(string text)
        {
            // The whole text is lowercased first, then each word's first character is uppercased
            // by ReplaceM and group 2 is appended unchanged, so "hELLO wORLD" becomes "Hello
            // World"; a null input returns null.
            Regex regex = new Regex(@"\b(\w)(\w+)?\b", RegexOptions.IgnoreCase | RegexOptions.Multiline);
            return text == null ? null : regex.Replace(text.ToLower(), ReplaceM);
        }

        private static string ReplaceM(Match m)
        {
            return m.Groups[1].Value.ToUpper() + m.Groups[2].Value;
        }

        public static string MacroReplace(string bit, Dictionary<string, string> macros)
        {
            string t = bit;
            foreach (KeyValuePair<string, string> kvp in macros)
            {
                // Each key is a regex pattern, applied in the dictionary's enumeration order to
                // the output of the previous replacement, so text inserted by one macro can be
                // matched by a later key.
                t = Regex.Replace(t, kvp.Key, kvp.Value);
            }
            return t;
        }

        public static string Wrap(String str, int chars)
        {
            // The captured group makes Regex.Split return the matched lines themselves, and the
            // empty pieces between matches are skipped below; with chars 10, "the quick brown fox"
            // yields "the quick brown" and "fox", because \S* finishes the word after the first 10
            // characters.
            string[] tok = Regex.Split(str, string.Format(@"(.{{0,{0}}}\S*)\s*", chars));
            StringBuilder d = new StringBuilder();

            foreach (var s in tok)
            {
                if (s.Length > 0)
                {
                    d.AppendLine(s);
                }
            }

            return d.ToString();
        }
    }
}
