/*
 * Loads a simple key=value file into an ordered list and looks values up by key. Lines are
 * trimmed, and blank lines, lines starting with '#' and lines without '=' are skipped. Lookup
 * ignores case and returns the first matching entry; a missing key yields null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace STSPHP {

    public class LocalDevEntry {
        public string Key { get; set; } = string.Empty;
        public string Value { get; set; } = string.Empty;
    }

    public class LocalDevReader {
        public List<LocalDevEntry> Entries { get { return _entries; } }

        private readonly List<LocalDevEntry> _entries=new List<LocalDevEntry>();

        public LocalDevReader(string path) {
            if(!File.Exists(path))
                throw new FileNotFoundException("INI-Datei nicht gefunden",path);

            foreach(var rawLine in File.ReadLines(path)) {
                var line=rawLine.Trim();

                if(string.IsNullOrWhiteSpace(line)||line.StartsWith("#"))
                    continue;

                if(!line.Contains("="))
                    continue;

                // With a limit of two parts the split happens at the first '=' only, so "a=b=c"
                // gives key "a" and value "b=c".
                var parts=line.Split(new[] { '=' },2);

                _entries.Add(new LocalDevEntry {
                    Key=parts[0].Trim(),
                    Value=parts[1].Trim().Trim(new[] { '"' })
                });
            }
        }

        public string GetValue(string key) {
            foreach(var entry in _entries) {
                // Duplicate keys are all stored, but only the earliest one in the file is ever
                // returned.
                if(entry.Key.Equals(key,StringComparison.OrdinalIgnoreCase))
                    return entry.Value;
            }
            return null;
        }

    }
}
