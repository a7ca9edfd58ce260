/*
 * Tests the DNP printer handler against an emulated DS-RX1 printer whose state comes from the
 * DNP_STATUS and DNP_MEDIA_COUNTER environment variables. The Check tests set these variables and
 * read the success flag, count, port, code and status from the result. The Print tests check the
 * count of PDF pages that appear in a watched folder, or the error message. Dispose clears both
 * variables after each test, so each test starts from the emulator's defaults.
 */
using Manager.DnpHandlers;
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Tests
{
    // Needs the printer stand-in: stubs/start-printer.sh.
    public class DnpTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test and disposes it afterwards, so this undoes
        /// whatever a test set.
        /// </summary>
        public void Dispose()
        {
            Environment.SetEnvironmentVariable("DNP_STATUS", null);
            Environment.SetEnvironmentVariable("DNP_MEDIA_COUNTER", null);
        }

        [Fact]
        public void CheckReportsTheIdlePrinterWithThePrintsLeft()
        {
            // The test expects a media counter of 120 to report 70 prints left.
            Environment.SetEnvironmentVariable("DNP_MEDIA_COUNTER", "120");
            var result = DnpHandler.Check();
            Assert.True(result.Success, result.Message);
            Assert.Equal(70, result.Count);
            // IndexOf gives -1 when no printer named DS-RX1 is installed, so the handler must then
            // report -1 as well.
            Assert.Equal(PrinterSettings.InstalledPrinters.Cast<string>().ToList().IndexOf("DS-RX1"), result.Port);
        }

        [Fact]
        public void CheckReportsPaperOutAndErrorStates()
        {
            Environment.SetEnvironmentVariable("DNP_MEDIA_COUNTER", "50");
            var paperOut = DnpHandler.Check();
            Assert.False(paperOut.Success);
            Assert.Equal("Dnp Printer kağıt bitti", paperOut.Message);

            // The media counter stays at 50 here, so this status check runs while paper is also
            // out.
            Environment.SetEnvironmentVariable("DNP_STATUS", "131073");
            var coverOpen = DnpHandler.Check();
            Assert.False(coverOpen.Success);
            Assert.Equal("131073", coverOpen.Code);
            Assert.Equal("Yazıcı (DS-RX1) Kapak açık", coverOpen.Status);

            // The hex form must be parsed: 0x00030001 is 3*65536+1 = 196609, a code with no
            // message mapped to it.
            Environment.SetEnvironmentVariable("DNP_STATUS", "0x00030001");
            var unknown = DnpHandler.Check();
            Assert.Equal("196609", unknown.Code);
            Assert.Equal("Unknown Error", unknown.Status);
        }

        [Fact]
        public void PrintPrintsOnePageEachCopy()
        {
            var image = Path.GetTempFileName() + ".png";
            using (var bitmap = new Bitmap(60, 40))
                bitmap.Save(image);
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "PDF");
            Directory.CreateDirectory(folder);
            // Files already in the folder are excluded, so only this print's output is counted.
            var before = Directory.GetFiles(folder);

            var result = DnpHandler.Print(image, 2, true);

            Assert.True(result.Success, result.Message);
            var pages = 0;
            // This polls for up to 300 * 100 ms = 30 seconds and stops early once both copies are
            // found.
            for (var i = 0; i < 300 && pages < 2; i++)
            {
                Thread.Sleep(100);
                // The \b stops "/Type /Pages" (the page tree) from matching, so each match is one
                // page object.
                pages = Directory.GetFiles(folder).Except(before)
                    .Sum(f => Regex.Matches(File.ReadAllText(f), @"/Type\s*/Page\b").Count);
            }
            Assert.Equal(2, pages);
        }

        [Fact]
        public void PrintOfAMissingFileFails()
        {
            var result = DnpHandler.Print("missing.png", 1, false);
            Assert.False(result.Success);
            Assert.StartsWith("Dnp Printer Hata:", result.Message);
        }
    }
}
