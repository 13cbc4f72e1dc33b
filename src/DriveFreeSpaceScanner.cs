/*
 * Queries Win32_Volume over WMI for free space, capacity and drive letter, optionally limited to
 * the drives named in the options. GetDetails turns each volume's values into a text line showing
 * gigabytes and percent, then sorts the lines. It also trims the value lists down to the
 * free-space figure, which is replaced by the percentage when the unit is percent. DecodeValue
 * converts byte counts to megabytes when the unit is megabytes.
 */
using System.Collections.Generic;
using System.Text;
using Sysavik.NetViewer.Plugins.API;
using Sysavik.NetViewer.Plugins.WMI;

namespace Sysavik.NetViewer.Plugins.DriveFreeSpace
{
    public class DriveFreeSpaceScanner : AbstractWmiScanner
    {
        private readonly DriveFreeSpaceOptions options;

        public DriveFreeSpaceScanner(string address,
            Login login,
            DriveFreeSpaceOptions options,
            ScanCompletedCallback callback,
            object userObject)
            : base(address, login, null, options, callback, userObject)
        {
            this.options = options;
        }

        protected override string Namespace
        {
            get { return @"root\cimv2"; }
        }

        protected override string Query
        {
            get
            {
                // Lowercased letters a to z are collected once each, so "D, c; d" selects c and d,
                // and any other character is ignored.
                var selected = new HashSet<char>();
                var normalizedDrives = options.Drives.ToLowerInvariant();
                for (int i = 0; i < normalizedDrives.Length; i++)
                {
                    var c = normalizedDrives[i];
                    if (c >= 'a' && c <= 'z' && !selected.Contains(c))
                    {
                        selected.Add(c);
                    }
                }

                if (selected.Count == 0)
                {
                    // No letters means every local disk (DriveType=3) that has a drive letter.
                    return "SELECT FreeSpace, Capacity, DriveLetter FROM Win32_Volume WHERE DriveType=3 and DriveLetter IS NOT NULL";
                }

                char[] drives = new char[selected.Count];
                selected.CopyTo(drives, 0);
                // Sorting keeps the query text stable; for c and d the condition becomes
                // DriveLetter='c:' or DriveLetter='d:'.
                System.Array.Sort(drives);
                
                var sb = new StringBuilder();
                foreach(var drive in drives)
                {
                    if (sb.Length == 0)
                    {
                        sb.Append("SELECT FreeSpace, Capacity, DriveLetter FROM Win32_Volume WHERE ");
                    }
                    else
                    {
                        sb.Append(" or ");
                    }

                    sb.Append("DriveLetter='");
                    sb.Append(drive);
                    sb.Append(":'");
                }
                return sb.ToString();
            }
        }

        protected override string GetDetails(List<string> props, List<object> values)
        {
            var results = new List<string>(values.Count / 3);
            for (int i = 0; i < values.Count; i++)
            {
                // Each volume's values are read as a triple starting at i: capacity, then drive
                // letter, then free space.
                long totalSize = System.Convert.ToInt64(values[i]);
                string driveLetter = System.Convert.ToString(values[i + 1]);
                long freeSpace = System.Convert.ToInt64(values[i + 2]);

                // For example, 53687091200 free bytes give 50 Gb, and with a capacity of
                // 107374182400 the percentage is 50; a zero capacity yields 0%.
                long freeSpaceInGb = (long)System.Math.Round(freeSpace / 1024.0 / 1024.0 / 1024.0);

                long freeSpacePercent = totalSize > 0? (long)System.Math.Round(100 * 1.0 * freeSpace / totalSize) :0;

                results.Add($"{driveLetter} {freeSpaceInGb} Gb ({freeSpacePercent}%)");
                // The letter and capacity entries are removed, higher index first so that i stays
                // valid. This leaves the free-space value at i, and the next pass starts at the
                // following triple.
                props.RemoveAt(i + 1);
                props.RemoveAt(i);
                values.RemoveAt(i + 1);
                values.RemoveAt(i);

                if (options.Unit == MeasurementUnit.percent)
                {
                    values[i] = freeSpacePercent;
                }
            }

            // The lines are sorted as strings, so they come out ordered by drive letter.
            results.Sort();

            var sb = new StringBuilder();
            foreach (string result in results)
            {
                sb.AppendLine(result);
            }

            return sb.ToString();
        }

        protected override bool DecodeValue(object propValue, out long longValue, out string stringValue)
        {
            if (!base.DecodeValue(propValue, out longValue, out stringValue))
            {
                return false;
            }

            if (options.Unit == MeasurementUnit.mbyte)
            {
                // For example, 1073741824 bytes become 1024; in percent mode the value passes
                // through unchanged.
                longValue = (long)System.Math.Round(longValue / 1024.0 / 1024.0);
            }
            return true;
        }
    }
}
