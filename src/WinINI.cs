/*
 * Keeps an INI-style file in memory as string values grouped by section and key, loaded by Open.
 * Typed readers convert those strings to bool, int or double, falling back to a default when the
 * key or section is missing. Most readers and writers act on a current section that setSection
 * changes, so a caller must select the section before reading keys without a section argument. The
 * valueByNo variants read a key named by a prefix plus a number, such as "Threads" or
 * "ConnSeconds2".
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace DBStressVisualizer
{
    public class WinINI
    {
        private string curSection = "";
        /// <summary>
        /// Section name to key/value map; section and key lookups are case-sensitive.
        /// </summary>
        private Dictionary<string,Dictionary<string,string>> items = new Dictionary<string,Dictionary<string,string>>();

        public void setSection(string sect)
        {
            curSection = sect;
        }

        public string value(string section, string key, string def)
        {
            if (!(items.ContainsKey(section)))
            {
                return def;
            }
            Dictionary<string, string> sect = items[section];
            if (!(sect.ContainsKey(key)))
            {
                return def;
            }
            // Decodes the quote and line-break markers stored in the file; values with no markers
            // come back unchanged.
            return sect[key].Replace("&dubq;", "\"").Replace("&oneq;", "'").Replace("<CR/LF>", "\r\n");
        }

        public bool set(string key, bool value) { return set(curSection, key, value ? "1" : "0"); }
        public bool set(string key, int value) { return set(curSection, key, value.ToString()); }
        public bool setByNo(int idx, string prefix, bool value) { return set(curSection, prefix + idx, value ? "1" : "0"); }
        public bool setByNo(int idx, string prefix, int value) { return set(curSection, prefix + idx, value.ToString()); }
        public bool setByNo(int idx, string prefix, string value) { return set(curSection, prefix + idx, value); }
        public bool set(string key, string value) { return set(curSection, key, value); }

        /// <summary>
        /// Writes only into sections that already exist and returns true only when the stored text
        /// actually changed; double quotes and CRLF are encoded before storing and before the
        /// comparison.
        /// </summary>
        public bool set(string section, string key, string value)
        {
            Dictionary<string, string> sect;
            items.TryGetValue(section, out sect);
            if (sect != null)
            {
                string val = value.Replace("\"", "&dubq;").Replace("\r\n","<CR/LF>");
                string cval;
                sect.TryGetValue(key, out cval);
                if (cval == null || cval != val)
                {
                    sect[key] = val;
                    return true;
                }
            }
            return false;
        }

        public string value(string key, string def) { return value(curSection, key, def); }

        /// <summary>
        /// The number is appended straight to the key, e.g. idx 3 with "SumExec" reads "SumExec3".
        /// </summary>
        public string valueByNo(int idx, string key, string def) { return value(key + idx, def); }

        public bool value(string section, string key, bool def)
        {
            string sval = value(section, key, def ? "1" : "0");
            // Only the exact text "1" is true; any other stored value is false.
            return sval == "1";
        }

        public bool value(string key, bool def) { return value(curSection, key, def); }

        public int value(string section, string key, int def)
        {
            string val = value(section, key, def.ToString());
            // An empty stored value gives the default, but text that fails to parse gives 0,
            // because TryParse sets result to 0 on failure.
            if (val.Length == 0)
            {
                return def;
            }
            int result = def;
            int.TryParse(val, out result);
            return result;
        }

        public int value(string key, int def) { return value(curSection, key, def); }
        public int valueByNo(int idx, string key, int def) { return value(key + idx, def); }
        public bool valueByNo(int idx, string key, bool def) { return value(key + idx, def); }
        public double valueByNo(int idx, string key, double def) { return value(key + idx, def); }

        public double value(string key, double def)
        {
            // Reads from the current section; the default is turned into text only to detect a
            // missing key.
            string val = value(key, def.ToString());
            if (val.Length == 0)
            {
                return def;
            }
            double result = def;
            // Three tries cover either decimal separator: current culture, then "." changed to
            // ",", then "," changed to "."; if all three fail, the result is 0 instead of def.
            if (!double.TryParse(val, NumberStyles.Float, CultureInfo.CurrentCulture, out result)) // current culture separator
            {
                if(!double.TryParse(val.Replace(".", ","), NumberStyles.Float, CultureInfo.CurrentCulture, out result)) // or try string with , as separator
                {
                    double.TryParse(val.Replace(",", "."), NumberStyles.Float, CultureInfo.CurrentCulture, out result); // or try string with . as separator
                }
            }
            return result;
        }

        public bool Open(string sFile)
        {
            try
            {
                using(StreamReader fs = new StreamReader(sFile))
                {
                    string line;
                    string sect = "";

                    while ((line = fs.ReadLine()) != null)
                    {
                        // Only a line that both starts with "[" and ends with "]" is a header;
                        // surrounding spaces make it an ordinary line.
                        if (line.StartsWith("[") && line.EndsWith("]"))
                        {
                            sect = line.Substring(1, line.Length - 2);
                            // A repeated header reopens its section, so keys from both blocks
                            // merge.
                            if (!(items.ContainsKey(sect)))
                            {
                                items[sect] = new Dictionary<string, string>();
                            }
                        }
                        else
                        {
                            // Splits at the first "=" only, so values may contain "="; lines
                            // without one, such as blank lines, are ignored.
                            string[] pair = line.Split(new char[] { '=' }, 2);
                            if (pair.Length >= 2)
                            {
                                // A key line before any header looks up the "" section, which
                                // exists only after a "[]" header; otherwise the lookup throws and
                                // Open returns false.
                                Dictionary<string, string> curr = items[sect];
                                curr[pair[0]] = pair[1];
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Any read or parse exception makes Open return false, but sections read before
                // the failure stay in items.
                return false;
            }
            return true;
        }

    }
}
