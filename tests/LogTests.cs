/*
 * Checks that LogHandler and LogAspect write the expected lines to the NLog file target named
 * "file". Each test logs text made unique with a Guid or a fixed format, then LogLines flushes
 * NLog and reads the whole file, and the test looks for a line that ends with that text.
 */
using NLog;
using NLog.Targets;
using SelfUI.Enums;
using SelfUI.Handlers;
using SelfUI.Models;
using SelfUI.ViewModel;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

namespace Tests
{
    public class LogTests
    {
        private static string[] LogLines()
        {
            // Flushing first makes sure buffered events are in the file before it is read.
            LogManager.Flush();
            var file = LogManager.Configuration.FindTargetByName<FileTarget>("file");
            // FileShare.ReadWrite lets the file be opened while NLog still has it open for
            // writing.
            using (var stream = new FileStream(file.FileName.Render(LogEventInfo.CreateNullEvent()), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd().Split('\n');
            }
        }

        [Fact]
        public void LogWritesTheLineToTheFile()
        {
            var text = "log " + Guid.NewGuid();
            LogHandler.Log(text);
            Assert.Contains(LogLines(), l => l.EndsWith(text));
        }

        [Fact]
        public void LogToChatAlsoWritesTheLineToTheFile()
        {
            // The chat path uses the device on the shared view model, so one is set before
            // logging.
            MainViewModel.Instance.Device = new DeviceModel { DeviceName = "Test", Group = GROUP_TYPES.ADMIN };
            var text = "chat " + Guid.NewGuid();
            LogHandler.Log(text, true);
            Assert.Contains(LogLines(), l => l.EndsWith(text));
        }

        /// <summary>
        /// This empty method only gives LogAspect a name and parameter list to report.
        /// </summary>
        private static void Print(int number, string letter) { }

        [Fact]
        public void LogAspectLogsInitEnterExitAndException()
        {
            var method = typeof(LogTests).GetMethod(nameof(Print), BindingFlags.NonPublic | BindingFlags.Static);
            var aspect = new LogAspect();
            // The arguments 3 and "A" are expected to be joined with ", " after "Params: ".
            aspect.Init(this, method, new object[] { 3, "A" });
            aspect.OnEntry();
            aspect.OnExit();
            var noArguments = new LogAspect();
            // An empty argument array is expected to log "No parameters" in place of a list.
            noArguments.Init(this, method, new object[0]);
            var message = "boom " + Guid.NewGuid();
            noArguments.OnException(new InvalidOperationException(message));

            var lines = LogLines();
            foreach (var type in new[] { "Init", "Enter", "Exit" })
                Assert.Contains(lines, l => l.EndsWith($"{type}: Print | Params: 3, A"));
            Assert.Contains(lines, l => l.EndsWith("Init: Print | Params: No parameters"));
            // For an exception, the line is expected to carry the exception message after "Params:
            // ".
            Assert.Contains(lines, l => l.EndsWith($"Exception: Print | Params: {message}"));
        }
    }
}
