// Does the host program's part: loads the plug-in's options from Name=Value pairs, runs its scanner
// against a machine and saves the options again.
using System;
using System.Collections.Generic;
using System.Linq;
using Sysavik.NetViewer.Plugins.API;
using Sysavik.NetViewer.Plugins.DriveFreeSpace;

namespace Example
{
    /// <summary>
    /// The option store, over Name=Value pairs.
    /// </summary>
    public class PairStore : IOptionsLoader, IOptionsWriter
    {
        /// <summary>
        /// Keys use the default case-sensitive comparer, so Unit and unit are two entries; Main
        /// reads this dictionary directly to print what Save wrote.
        /// </summary>
        public readonly Dictionary<string, string> Pairs = new Dictionary<string, string>();

        public string GetStringDef(string name, string def)
        {
            // A missing name yields def, which is how the options fall back to their defaults.
            return Pairs.TryGetValue(name, out string value) ? value : def;
        }

        public void SetString(string name, string value)
        {
            // A later write of the same name replaces the earlier one, so a repeated Name=Value
            // argument keeps its last value.
            Pairs[name] = value;
        }
    }

    public static class Program
    {
        public static int Main(string[] args)
        {
            // Only ADDRESS is required; ElementAtOrDefault gives null for a missing USER or
            // PASSWORD.
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: Example ADDRESS USER PASSWORD [Name=Value ...]");
                return 2;
            }
            var plugin = new DriveFreeSpacePlugin();
            var login = new Login { UserName = args.ElementAtOrDefault(1), Password = args.ElementAtOrDefault(2) };
            if (plugin.IsLoginRequired && String.IsNullOrEmpty(login.UserName))
            {
                Console.Error.WriteLine($"{plugin.Name} needs a login: give USER and PASSWORD.");
                return 2;
            }

            var store = new PairStore();
            // Arguments from the fourth on are options; Split with count 2 keeps any further '='
            // in the value, and a pair with no '=' is stored with an empty value.
            foreach (string pair in args.Skip(3))
            {
                string[] nameValue = pair.Split('=', 2);
                store.SetString(nameValue[0], nameValue.ElementAtOrDefault(1) ?? "");
            }
            ScannerOptions options = plugin.LoadOptions(store);

            // Stays 1 unless the callback reports success, and is returned after Start.
            int exitCode = 1;
            Scanner scanner = plugin.CreateScanner(args[0], login, null, options, (success, value, details, userObject) =>
            {
                if (success)
                {
                    // The label follows options.Unit: % for percent, MB for any other unit.
                    Console.WriteLine($"{plugin.Name} {args[0]}: {value} {(options.Unit == MeasurementUnit.percent ? "%" : "MB")}");
                    Console.Write(details);
                    exitCode = 0;
                }
                else
                {
                    Console.WriteLine($"{plugin.Name} {args[0]} failed: {details}");
                }
            }, null);
            scanner.Start();

            // A fresh store, so the printed pairs are only what Save writes, not the arguments
            // given.
            var saved = new PairStore();
            options.Save(saved);
            Console.WriteLine("Saved options: " + String.Join(" ", saved.Pairs.Select(p => p.Key + "=" + p.Value)));
            return exitCode;
        }
    }
}
