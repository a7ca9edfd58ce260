/*
 * xUnit tests that run ArduinoHandler against the simulated board, which exists only while
 * ARDUINO_PORT is set. xUnit builds a fresh instance for each test and disposes it, so Dispose
 * clears the variable after every test. The first test checks search, flashing and pin output by
 * the console lines the board writes; the second checks that each step fails without a board.
 */
using Manager.ArduinoHandlers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
    public class ArduinoTests : IDisposable
    {
        public void Dispose()
        {
            Environment.SetEnvironmentVariable("ARDUINO_PORT", null);
        }

        /// <summary>
        /// Output goes to a StringWriter only for the action; finally restores the previous writer
        /// even when the action or an assertion in it throws.
        /// </summary>
        public static string Capture(Action action)
        {
            var output = new StringWriter();
            var standard = Console.Out;
            Console.SetOut(output);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(standard);
            }
            return output.ToString();
        }

        [Fact]
        public void SearchLoadHexAndSendReachTheBoard()
        {
            Environment.SetEnvironmentVariable("ARDUINO_PORT", "COM3");
            var search = ArduinoHandler.Search();
            Assert.True(search.Success, search.Message);
            Assert.Equal("COM3", search.Port);

            // The firmware's data bytes: the lengths of its type 00 records.
            var firmware = File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "StandardFirmata.ino.hex"))
                .Where(l => l.Substring(7, 2) == "00").Sum(l => Convert.ToInt32(l.Substring(1, 2), 16));
            ArduinoResult loadHex = null;
            Assert.Contains($"Arduino COM3: flashed {firmware} bytes", Capture(() => loadHex = ArduinoHandler.LoadHex()));
            Assert.True(loadHex.Success, loadHex.Message);

            ArduinoResult send = null;
            var board = Capture(() => send = ArduinoHandler.Send(new List<Tuple<int, int>> { Tuple.Create(9, 255), Tuple.Create(10, 0) }));
            Assert.True(send.Success, send.Message);
            Assert.Contains("Arduino COM3: pin 9 mode PwmOutput", board);
            Assert.Contains("Arduino COM3: pin 9 = 255", board);
            Assert.Contains("Arduino COM3: pin 10 = 0", board);

            // A pin the board hasn't fails, and the port is closed again for the next send.
            Assert.False(ArduinoHandler.Send(new List<Tuple<int, int>> { Tuple.Create(99, 1) }).Success);
            Assert.True(ArduinoHandler.Send(new List<Tuple<int, int>> { Tuple.Create(9, 0) }).Success);
        }

        [Fact]
        public void WithoutABoardSearchLoadHexAndSendFail()
        {
            Assert.False(ArduinoHandler.Search().Success);
            Assert.False(ArduinoHandler.Send(new List<Tuple<int, int>> { Tuple.Create(9, 255) }).Success);

            // ArduinoPort is static and outlives a test, so it is emptied to make LoadHex find no
            // port.
            ArduinoHandler.ArduinoPort = "";
            var loadHex = ArduinoHandler.LoadHex();
            Assert.False(loadHex.Success);
            Assert.Equal("Arduino bulunamadı", loadHex.Message);
        }
    }
}
