/*
 * Parses a key-binding setup text into name/value entries tagged with their section, and looks
 * them up. SetupFile reads the whole stream once in its constructor and keeps the last section
 * line as the section of each entry that follows. GetEntryByName then searches that list, and
 * SetupEntry.KeyValue turns a found value into a Keys member.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace Quaveria
{
    public static class Structs
    {
        // Setup File: "#" lines are comments, ".Name" opens the section Name, entries are "Name = Value"
        public class SetupFile
        {
            private List<SetupEntry> Entries = new List<SetupEntry>();

            public SetupFile(Stream stream)
            {
                StreamReader reader = new StreamReader(stream);
                // Entries that come before any section line get the empty section name.
                String Section = "";
                String line;
                while ((line = reader.ReadLine()) != null)
                {
                    // Splitting at the first '=' keeps any later '=' inside the value, so "A = B =
                    // C" gives name "A" and value "B = C".
                    int split = line.IndexOf('=');
                    // Only a '#' in the very first column marks a comment; an indented "# X = Y"
                    // line is read as an entry.
                    if (line.StartsWith("#"))
                    {
                        continue;
                    }
                    else if (line.StartsWith("."))
                    {
                        Section = line.Substring(1).Trim();
                    }
                    else if (split >= 0)
                    {
                        Entries.Add(new SetupEntry(Section, line.Substring(0, split).Trim(), line.Substring(split + 1).Trim()));
                    }
                }
            }

            // Null when the entry is not there
            public SetupEntry GetEntryByName(String Section, String Name)
            {
                // Matching is exact and case-sensitive on the trimmed names, and when a name
                // repeats within a section the first entry read wins.
                return Entries.Find(entry => entry.Section == Section && entry.Name == Name);
            }
        }

        public class SetupEntry
        {
            internal SetupEntry(String section, String name, String value)
            {
                Section = section;
                Name = name;
                Value = value;
            }

            internal String Section { get; private set; }
            internal String Name { get; private set; }
            internal String Value { get; private set; }

            // The value read as a key name
            public Keys KeyValue
            {
                // Parsing ignores case, so "space" gives Keys.Space; a value that names no Keys
                // member makes Enum.Parse throw.
                get { return (Keys)Enum.Parse(typeof(Keys), Value, true); }
            }
        }
    }
}
