/*
 * Tests the static Logger against a config file holding one Level= line and a log path under a
 * logs subfolder, both passed to Init. Each test has its own temp folder. Dispose turns debug mode
 * off again because that setting is static and would carry into the next test.
 */
using System;
using System.IO;
using Sytanex.Logging;
using Xunit;

namespace Sytanex.TORTEDOR.Tests
{
    public class LoggerTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public LoggerTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Logger.AllowDebugMode(false);
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// The config is written before Init so Logger reads the level from it; the logs subfolder
        /// is never created by the test, yet the asserts read the file from it.
        /// </summary>
        private string Init(string level)
        {
            var config = Path.Combine(_folder, "Log.config");
            File.WriteAllText(config, "Level=" + level + Environment.NewLine);
            var log = Path.Combine(_folder, "logs", "app.log");
            Logger.Init(config, log, false);
            return log;
        }

        [Fact]
        public void WritesLinesAtOrAboveTheConfiguredLevel()
        {
            var log = Init("WARNING");

            Logger.Log("below", Logger.LEVEL.INFO);
            Logger.Log("at", Logger.LEVEL.WARNING);
            // The test expects an exception to follow a pipe, as its type name and message.
            Logger.Log("above", Logger.LEVEL.Error, new InvalidOperationException("boom"));

            var text = File.ReadAllText(log);
            Assert.DoesNotContain("below", text);
            Assert.Contains("[WARNING] at", text);
            Assert.Contains("[ERROR] above | System.InvalidOperationException: boom", text);
        }

        [Fact]
        public void DropsDebugLinesUntilDebugModeIsAllowed()
        {
            var log = Init("ALL");

            // Even at level ALL this line is dropped, because debug mode is still off.
            Logger.Log("hidden", Logger.LEVEL.Debug);
            Logger.AllowDebugMode(true);
            Logger.Log("shown", Logger.LEVEL.DEBUG);

            var text = File.ReadAllText(log);
            Assert.DoesNotContain("hidden", text);
            Assert.Contains("[DEBUG] shown", text);
        }
    }
}
