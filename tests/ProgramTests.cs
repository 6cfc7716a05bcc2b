using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace GetIndicatorWeight.Tests
{
    // Each test runs the program through stubs/start against the stand-in indicator, with its
    // standard input held open; the tests of one class run one at a time.
    public class ProgramTests
    {
        private static Process Start(params string[] args)
        {
            var root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../.."));
            var info = new ProcessStartInfo(Path.Combine(root, "stubs", "start"))
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
            foreach (var arg in args)
                info.ArgumentList.Add(arg);
            return Process.Start(info);
        }

        [Fact]
        public void BadSettingPrintsTheMessageAndEnds()
        {
            using var process = Start("9600", "None", "One", "eight", "ST,GS,+0012.34kg");
            Assert.True(process.WaitForExit(60000));
            Assert.Contains("The input string 'eight' was not in a correct format.", process.StandardOutput.ReadToEnd());
        }

        [Fact]
        public void PrintsTheFirstStableWeightAndEnds()
        {
            using var process = Start("9600", "None", "One", "8",
                "US,GS,+0003.10kg", "X", "US,GS,+0011.95kg", "ST,GS,+0012.34kg");
            Assert.True(process.WaitForExit(60000));
            var output = process.StandardOutput.ReadToEnd();
            Assert.Equal(0, process.ExitCode);
            Assert.Equal("ST,GS,+0012.34kg", output.Trim());

            // An indicator that keeps sending an unstable and a stable line in turn: each line is checked.
            using var alternating = Start("9600", "None", "One", "8", "US,GS,+0012.30kg\r\nST,GS,+0012.34kg");
            Assert.True(alternating.WaitForExit(60000));
            Assert.Equal("ST,GS,+0012.34kg", alternating.StandardOutput.ReadToEnd().Trim());
        }

        [Fact]
        public void EnterStopsTheWaitWithNothingPrinted()
        {
            using var process = Start("9600", "None", "One", "8", "US,GS,+0003.10kg");
            Assert.False(process.WaitForExit(8000));
            process.StandardInput.WriteLine();
            Assert.True(process.WaitForExit(60000));
            Assert.Equal("", process.StandardOutput.ReadToEnd());
        }
    }
}
