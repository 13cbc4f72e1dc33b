using System;
using System.Collections.Generic;
using System.IO;
using Example;
using Sysavik.NetViewer.Plugins.API;
using Sysavik.NetViewer.Plugins.DriveFreeSpace;
using Xunit;

namespace DriveFreeSpace.Tests
{
    public class DriveFreeSpaceTests
    {
        /// <summary>
        /// Only C: and D: of machine a appear in the expected results; E:, G: and the volume with
        /// no letter never do. Machine b has one drive with zero capacity.
        /// </summary>
        private const string Data = @"# D: before C:, to see the details sorted
a root\cimv2 Win32_Volume DriveLetter=D: DriveType=3 Capacity=107374182400 FreeSpace=21474836480
a root\cimv2 Win32_Volume DriveLetter=C: DriveType=3 Capacity=1073741824000 FreeSpace=322122547200
a root\cimv2 Win32_Volume DriveLetter=E: DriveType=5
a root\cimv2 Win32_Volume DriveLetter=G: DriveType=2 Capacity=100 FreeSpace=1
a root\cimv2 Win32_Volume DriveType=3 Capacity=100 FreeSpace=10
b root\cimv2 Win32_Volume DriveLetter=C: DriveType=3 Capacity=0 FreeSpace=0
";

        private static readonly string NL = Environment.NewLine;

        /// <summary>
        /// xUnit builds a new instance for each test, so the file is rewritten before each one; all
        /// tests share this path and the process-wide variable.
        /// </summary>
        public DriveFreeSpaceTests()
        {
            string path = Path.Combine(Path.GetTempPath(), "drivefreespace-tests-wmi.txt");
            File.WriteAllText(path, Data);
            Environment.SetEnvironmentVariable("WMI_STANDIN_DATA", path);
        }

        private static (bool Success, long Value, string Details) Scan(string address, params string[] pairs)
        {
            var plugin = new DriveFreeSpacePlugin();
            var store = new PairStore();
            // Pairs are read two at a time, so an odd count throws IndexOutOfRangeException.
            for (int i = 0; i < pairs.Length; i += 2)
            {
                store.SetString(pairs[i], pairs[i + 1]);
            }
            (bool, long, string) result = (false, -1, "no callback");
            plugin.CreateScanner(address, new Login { UserName = "u", Password = "p" }, null, plugin.LoadOptions(store),
                (success, value, details, userObject) => result = (success, value, details), null).Start();
            return result;
        }

        [Fact]
        public void OptionsLoadDefaultsSaveAndReadBack()
        {
            var plugin = new DriveFreeSpacePlugin();
            var options = (DriveFreeSpaceOptions)plugin.LoadOptions(new PairStore());
            Assert.Equal("", options.Drives);
            Assert.Equal(MeasurementUnit.mbyte, options.Unit);
            Assert.Equal(ScannerOperation.Min, options.Operation);

            var saved = new PairStore();
            options.Save(saved);
            // Drives is absent because the empty value is not written back; only Unit and
            // Operation are saved.
            Assert.Equal(new Dictionary<string, string> { ["Unit"] = "mbyte", ["Operation"] = "Min" }, saved.Pairs);

            options = (DriveFreeSpaceOptions)plugin.LoadOptions(new PairStore { Pairs = { ["Drives"] = "c,d", ["Unit"] = "percent" } });
            Assert.Equal("c,d", options.Drives);
            Assert.Equal(MeasurementUnit.percent, options.Unit);
        }

        [Fact]
        public void ChosenDrivesInMegabytes()
        {
            // D: has 21474836480 / 1048576 = 20480 MB free, less than C:'s 307200, so Min gives
            // 20480; the repeated and lowercase names in "C:, d, c" still list each drive once.
            Assert.Equal((true, 20480L, "C: 300 Gb (30%)" + NL + "D: 20 Gb (20%)" + NL), Scan("a", "Drives", "C:, d, c"));
        }

        [Fact]
        public void AllFixedDrivesInPercent()
        {
            // C: is 322122547200 / 1073741824000 = 30% free and D: 20%, so Min gives 20. On b the
            // zero capacity reports 0% and still succeeds.
            Assert.Equal((true, 20L, "C: 300 Gb (30%)" + NL + "D: 20 Gb (20%)" + NL), Scan("a", "Unit", "percent"));
            Assert.Equal((true, 0L, "C: 0 Gb (0%)" + NL), Scan("b", "Unit", "percent"));
        }

        [Fact]
        public void UnknownAddressOrNoMatchingDriveFails()
        {
            var result = Scan("unknown");
            Assert.False(result.Success);
            Assert.Contains("unknown", result.Details);

            Assert.False(Scan("a", "Drives", "x").Success);
        }
    }
}
