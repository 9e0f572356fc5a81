/*
 * Tests the payment Log class. Debug, Info and Error each append one line to a file named for
 * today's date under Log.path, and the line ends with the level, the type and the text. Two
 * hundred parallel Info calls must each add their own line.
 */
using System;
using System.IO;
using com.alrato.zalrilor.BusinessLayer.WxPayAPI;
using Xunit;

namespace Tests
{
    public class LogTests
    {
        public LogTests()
        {
            TestHelper.Reset();
        }

        [Fact]
        public void EntriesGoToTheDaysFile()
        {
            Log.Debug("Pay", "debug text");
            Log.Info("Pay", "info text");
            Log.Error("Pay", "error text");
            string[] lines = File.ReadAllLines(Path.Combine(Log.path, DateTime.Now.ToString("yyyy-MM-dd") + ".log"));
            // The three newest lines are read from the end, so earlier entries in the same day's
            // file do not matter.
            Assert.EndsWith("DEBUG Pay: debug text", lines[lines.Length - 3]);
            Assert.EndsWith("INFO Pay: info text", lines[lines.Length - 2]);
            Assert.EndsWith("ERROR Pay: error text", lines[lines.Length - 1]);
        }

        [Fact]
        public void RequestsLoggingAtOnceAllGetTheirLine()
        {
            string file = Path.Combine(Log.path, DateTime.Now.ToString("yyyy-MM-dd") + ".log");
            // The count is taken first because today's file may already hold lines from other
            // tests.
            int before = File.Exists(file) ? File.ReadAllLines(file).Length : 0;
            System.Threading.Tasks.Parallel.For(0, 200, i => Log.Info("Pay", "request " + i));
            Assert.Equal(before + 200, File.ReadAllLines(file).Length);
        }
    }
}
