/*
 * Holds two text helpers. One is a depth-first file search that walks folders with an explicit
 * stack instead of recursion. The other rewrites RTF so every font-table entry points at Segoe UI.
 */
using System.Collections.Generic;
using System.IO;

namespace STIM
{
    internal static class FileDirectorySearch
    {
        /// <summary>The full paths of the files named fileName under root; folders that cannot be read are skipped.</summary>
        public static List<string> Search(string root, string fileName)
        {
            var found = new List<string>();
            var folders = new Stack<string>();
            folders.Push(root);
            while (folders.Count > 0)
            {
                string folder = folders.Pop();
                // An unreadable folder is dropped together with its whole subtree, and the rest of
                // the search continues.
                try
                {
                    string file = Path.Combine(folder, fileName);
                    if (File.Exists(file)) found.Add(file);
                    foreach (string sub in Directory.GetDirectories(folder)) folders.Push(sub);
                }
                catch (IOException) { }
                catch (System.UnauthorizedAccessException) { }
            }
            return found;
        }
    }

    internal static class RtfFonts
    {
        /// <summary>The RTF with every font of its font table set to Segoe UI.</summary>
        public static string UseSegoeUI(string rtf)
        {
            int table = rtf.IndexOf("{\\fonttbl");
            if (table < 0) return rtf;
            // Scans from the table's opening brace and counts nested braces until the depth
            // returns to zero. At that point end is the table's closing brace, so that brace stays
            // in the tail.
            int depth = 0, end = table;
            for (; end < rtf.Length; end++)
            {
                if (rtf[end] == '{') depth++;
                else if (rtf[end] == '}' && --depth == 0) break;
            }
            // Only entries inside the table are rewritten, and each font name up to its semicolon
            // is replaced. For example, {\f0\fnil Arial;} becomes {\f0\fnil Segoe UI;}.
            string fonts = System.Text.RegularExpressions.Regex.Replace(rtf.Substring(table, end - table),
                @"(\{\\f\d+[^ ;{}]*) [^;{}]*;", "$1 Segoe UI;");
            return rtf.Substring(0, table) + fonts + rtf.Substring(end);
        }
    }
}
