/*
 * Sends a small image through the EK305 USB interop and checks that the emulated printer writes it
 * back, pixel for pixel, as a binary PPM file. It finds exactly one EK305, reads the total print
 * count before and after the job, and opens the file named after the new count. The band
 * parameters point straight at the locked bitmap memory, so the image must stay locked until the
 * send call returns.
 */
using Printer305Lib.Enums;
using Printer305Lib.Interops;
using Printer305Lib.Models;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Xunit;

namespace Tests
{
    public class Ek305Tests
    {
        [Fact]
        public void AnImageSentToTheEk305IsPrintedPixelForPixel()
        {
            EKUSB.EKInit();
            var printer = new EKIDinfo();
            int needed = 0, found = 0;
            Assert.Equal((uint)ErrorCode.Error_NoError, EKUSB.EKSearchPrinters(ref printer, Marshal.SizeOf(typeof(EKIDinfo)), ref needed, ref found));
            Assert.Equal(1, found);
            Assert.Equal((short)PrinterName.PRN_EK305, printer.printerID);
            uint before = 0, after = 0;
            EKUSB.EKGetTotalPrintCount(ref before, printer);

            // 7 pixels of 3 bytes make rows of 21 bytes, which the bitmap pads to 24.
            using (var image = new Bitmap(7, 5, PixelFormat.Format24bppRgb))
            {
                for (var x = 0; x < 7; x++)
                    for (var y = 0; y < 5; y++)
                        image.SetPixel(x, y, Color.FromArgb(x * 30, y * 50, 200 - x * y));
                var bits = image.LockBits(new Rectangle(0, 0, 7, 5), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
                // rowBytes takes the padded stride of 24, not 21, so the printer must skip the
                // padding at the end of each row.
                var band = new EKBandImageParams { baseAddr = bits.Scan0, rowBytes = bits.Stride, bounds = new RECT { right = 7, bottom = 5 } };
                var settings = new EKPrinterParams { printPixel = new POINTS { x = 7, y = 5 }, printCount = 1 };
                var effects = new EKImageEffectParams();
                // The starting value of -1 makes the test fail if the callback never runs.
                var error = -1;
                PFNACBfunc callback = (dwErr, printFlag, usbNo, jid, copies) => error = dwErr;
                Assert.Equal((uint)ErrorCode.Error_NoError, EKUSB.EKSendImagePrint(ref settings, ref band, ref effects, true, callback, 1, ref printer));
                // The bits are only unlocked after the send call, because baseAddr points into
                // this memory.
                image.UnlockBits(bits);
                Assert.Equal(0, error);

                EKUSB.EKGetTotalPrintCount(ref after, printer);
                Assert.Equal(before + 1, after);
                // The output file is named after the new total count, e.g. ek305_8.ppm when the
                // count goes from 7 to 8.
                var ppm = File.ReadAllBytes($"ek305_{after}.ppm");
                var header = Encoding.ASCII.GetBytes("P6\n7 5\n255\n");
                Assert.Equal(header, ppm.Take(header.Length));
                for (var y = 0; y < 5; y++)
                    for (var x = 0; x < 7; x++)
                    {
                        // PPM rows are not padded, and the header is 11 bytes long, so pixel (2,1)
                        // starts at 11 + 3*(1*7+2) = 38.
                        var pixel = header.Length + 3 * (y * 7 + x);
                        var color = image.GetPixel(x, y);
                        // The bitmap stores each pixel as B,G,R in memory, so expecting R,G,B here
                        // checks that the channels were reordered.
                        Assert.Equal(new[] { color.R, color.G, color.B }, new[] { ppm[pixel], ppm[pixel + 1], ppm[pixel + 2] });
                    }
            }
        }
    }
}
