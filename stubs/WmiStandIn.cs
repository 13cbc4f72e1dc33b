// Stand-in for the remote machines' WMI service: answers WQL queries from the instances in the file
// named by WMI_STANDIN_DATA, one a line: address namespace class Property=Value ...
// Any login is accepted.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Sysavik.NetViewer.Plugins.WMI
{
    public static class WmiStandIn
    {
        /// <summary>
        /// Evaluates SELECT p1, p2 FROM Class [WHERE ...]; each match holds the selected properties
        /// ordered by name.
        /// </summary>
        public static List<SortedDictionary<string, object>> Query(string address, string wmiNamespace, string wql)
        {
            var query = Regex.Match(wql, @"^\s*SELECT\s+(.+?)\s+FROM\s+(\w+)(?:\s+WHERE\s+(.+?))?\s*$", RegexOptions.IgnoreCase);
            if (!query.Success)
            {
                throw new ArgumentException("Invalid query: " + wql);
            }
            string path = Environment.GetEnvironmentVariable("WMI_STANDIN_DATA");
            if (String.IsNullOrEmpty(path))
            {
                throw new InvalidOperationException("WMI_STANDIN_DATA names no data file.");
            }

            string[] selected = query.Groups[1].Value.Split(',', StringSplitOptions.TrimEntries);
            // The WHERE clause as alternatives (or) of terms that must all hold (and).
            var alternatives = query.Groups[3].Success ? Regex.Split(query.Groups[3].Value, @"\s+or\s+", RegexOptions.IgnoreCase).Select(any => Regex.Split(any, @"\s+and\s+", RegexOptions.IgnoreCase)).ToList() : null;

            bool reachable = false;
            var results = new List<SortedDictionary<string, object>>();
            foreach (string line in File.ReadAllLines(path))
            {
                string[] parts = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length < 3 || parts[0].StartsWith("#") || !String.Equals(parts[0], address, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                reachable = true;
                if (!String.Equals(parts[1], wmiNamespace, StringComparison.OrdinalIgnoreCase) || !String.Equals(parts[2], query.Groups[2].Value, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                var instance = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                foreach (string property in parts.Skip(3))
                {
                    string[] pair = property.Split('=', 2);
                    // Any all-digit value becomes a ulong and any other a string, whereas WMI
                    // types each property by its class definition.
                    instance[pair[0]] = ulong.TryParse(pair[1], NumberStyles.None, CultureInfo.InvariantCulture, out ulong number) ? number : pair[1];
                }
                if (alternatives != null && !alternatives.Any(terms => terms.All(term => Matches(instance, term))))
                {
                    continue;
                }

                var result = new SortedDictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                foreach (string name in selected)
                {
                    result[name] = instance.GetValueOrDefault(name);
                }
                results.Add(result);
            }
            if (!reachable)
            {
                throw new IOException("The machine " + address + " cannot be reached.");
            }
            return results;
        }

        /// <summary>
        /// One term: Prop=number, Prop='text' (compared ignoring case) or Prop IS NOT NULL.
        /// </summary>
        private static bool Matches(Dictionary<string, object> instance, string term)
        {
            var notNull = Regex.Match(term, @"^\s*(\w+)\s+IS\s+NOT\s+NULL\s*$", RegexOptions.IgnoreCase);
            if (notNull.Success)
            {
                return instance.GetValueOrDefault(notNull.Groups[1].Value) != null;
            }
            var equals = Regex.Match(term, @"^\s*(\w+)\s*=\s*(?:'([^']*)'|(\d+))\s*$");
            if (!equals.Success)
            {
                // WQL also allows terms such as <, <> and LIKE, and parentheses; this stub throws
                // on any term other than Prop=number, Prop='text' or Prop IS NOT NULL.
                throw new ArgumentException("Invalid query term: " + term);
            }
            object value = instance.GetValueOrDefault(equals.Groups[1].Value);
            return value != null && String.Equals(Convert.ToString(value, CultureInfo.InvariantCulture), equals.Groups[2].Success ? equals.Groups[2].Value : equals.Groups[3].Value, StringComparison.OrdinalIgnoreCase);
        }
    }
}
