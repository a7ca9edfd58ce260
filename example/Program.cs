/*
 * A command-line exerciser for the device handlers: the first argument picks a device, and each
 * branch calls that handler's methods in a fixed order and prints each result through Show. A
 * matched command returns 0; anything else prints a usage line and returns 1. The ek305 branch
 * drives the printer interop directly. The log branch sets the shared device model, logs through
 * LogHandler and replays by hand the LogAspect calls around two private methods.
 */
using Manager.ArduinoHandlers;
using Manager.CameraHandlers;
using Manager.DnpHandlers;
using NLog;
using NLog.Targets;
using Printer305Lib.Enums;
using Printer305Lib.Interops;
using Printer305Lib.Models;
using SelfUI.Enums;
using SelfUI.Handlers;
using SelfUI.Models;
using SelfUI.ViewModel;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;

namespace Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            // No arguments give an empty string, which matches no case; a known word whose when
            // guard fails on the argument count also falls to the usage line.
            switch (args.Length > 0 ? args[0] : "")
            {
                case "log" when args.Length == 2:
                    Log(args[1]);
                    return 0;
                case "dnp" when args.Length >= 3:
                    Show("Check", DnpHandler.Check());
                    // Print runs whatever Check reports. "dnp a.jpg 2 cut" calls Print("a.jpg", 2,
                    // true), and any other fourth word, or none, gives false.
                    Show("Print", DnpHandler.Print(args[1], int.Parse(args[2]), args.Length > 3 && args[3] == "cut"));
                    return 0;
                case "arduino":
                    // Each later argument is split at '=', so "9=255 10=0" gives the pairs (9,
                    // 255) and (10, 0) before Search runs.
                    var pins = args.Skip(1).Select(a => a.Split('=')).Select(p => Tuple.Create(int.Parse(p[0]), int.Parse(p[1]))).ToList();
                    Show("Search", ArduinoHandler.Search());
                    Show("LoadHex", ArduinoHandler.LoadHex());
                    Show("Send", ArduinoHandler.Send(pins));
                    return 0;
                case "canon" when args.Length == 4:
                    var canon = CanonCameraHandler.Instance;
                    Show("Connect", canon.Connect());
                    Show("SetIso", canon.SetIso(args[1]));
                    Show("SetWhiteBalance", canon.SetWhiteBalance(args[2]));
                    Show("SetExposureCompensation", canon.SetExposureCompensation(args[3]));
                    Show("StartLiveView", canon.StartLiveView());
                    Show("TakePhoto(af)", canon.TakePhoto(true));
                    Show("TakePhoto", canon.TakePhoto(false));
                    Show("Focus", canon.Focus());
                    Show("StopLiveView", canon.StopLiveView());
                    Show("Disconnect", canon.Disconnect());
                    return 0;
                case "logitech":
                    Webcam();
                    return 0;
                case "ek305" when args.Length == 2:
                    Ek305(args[1]);
                    return 0;
                default:
                    Console.WriteLine("Kullanım: log TEXT | dnp IMAGE COPIES [cut] | arduino PIN=VALUE... | canon ISO WHITEBALANCE EXPOSURE | logitech | ek305 IMAGE");
                    return 1;
            }
        }

        /// <summary>
        /// Lists every public property of the result's runtime type as "Name = value", so any
        /// result class prints; result must not be null.
        /// </summary>
        private static void Show(string what, object result)
        {
            var properties = result.GetType().GetProperties().Select(p => $"{p.Name} = {p.GetValue(result)}");
            Console.WriteLine($"{what}: {string.Join(", ", properties)}");
        }

        private static void Webcam()
        {
            var webcam = LogitechCameraHandler.Instance;
            Show("Connect", webcam.Connect());
            var frames = 0;
            webcam.OnFrameReceived += frame => frames++;
            Show("StartLiveView", webcam.StartLiveView());
            Thread.Sleep(1000);
            Console.WriteLine($"Frames in a second: {frames}");
            var taken = new ManualResetEvent(false);
            // The handler is attached before TakePhoto, so a photo event raised during that call
            // is still caught; Set releases the 5 s wait below.
            webcam.OnPhotoTaken += path =>
            {
                LogitechCameraHandler.RotateImageIfNeeded(path);
                using (var photo = new Bitmap(path))
                    Console.WriteLine($"Photo: {Path.GetFullPath(path)}, {photo.Width}x{photo.Height}");
                taken.Set();
            };
            Show("TakePhoto", webcam.TakePhoto());
            taken.WaitOne(5000);
            Show("StopLiveView", webcam.StopLiveView());
            Show("Disconnect", webcam.Disconnect());
        }

        private static void Ek305(string image)
        {
            EKUSB.EKInit();
            var printer = new EKIDinfo();
            int needed = 0, found = 0;
            var search = EKUSB.EKSearchPrinters(ref printer, Marshal.SizeOf(typeof(EKIDinfo)), ref needed, ref found);
            Console.WriteLine($"EKSearchPrinters: {(ErrorCode)search}, {found} yazıcı: {(PrinterName)printer.printerID} {printer.serialNo}");
            using (var bitmap = new Bitmap(image))
            {
                // LockBits converts any source format to 3 bytes per pixel, and each row spans
                // Stride bytes, padded to a multiple of 4. A 101-pixel row of 303 bytes has Stride
                // 304, which is why rowBytes takes Stride.
                var bits = bitmap.LockBits(new Rectangle(Point.Empty, bitmap.Size), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
                var band = new EKBandImageParams { baseAddr = bits.Scan0, rowBytes = bits.Stride, bounds = new RECT { right = bitmap.Width, bottom = bitmap.Height } };
                var settings = new EKPrinterParams { printPixel = new POINTS { x = (short)bitmap.Width, y = (short)bitmap.Height }, printCount = 1 };
                var effects = new EKImageEffectParams();
                var printed = new ManualResetEvent(false);
                // Stays -1 when no callback comes within the 5 s wait, which tells a timeout apart
                // from a reported code.
                var error = -1;
                PFNACBfunc callback = (dwErr, printFlag, usbNo, jid, copies) => { error = dwErr; printed.Set(); };
                var sent = EKUSB.EKSendImagePrint(ref settings, ref band, ref effects, true, callback, 1, ref printer);
                printed.WaitOne(5000);
                // The bits are unlocked only after the callback or the timeout, since the band
                // hands the library the address of the locked pixels.
                bitmap.UnlockBits(bits);
                Console.WriteLine($"EKSendImagePrint: {(ErrorCode)sent}, callback error {error}");
            }
            uint count = 0;
            var total = EKUSB.EKGetTotalPrintCount(ref count, printer);
            Console.WriteLine($"EKGetTotalPrintCount: {(ErrorCode)total}, {count}");
        }

        private static void Log(string text)
        {
            MainViewModel.Instance.Device = new DeviceModel { DeviceName = "Kiosk 1", Group = GROUP_TYPES.FOTOMATIK };
            LogHandler.Log(text);
            LogHandler.Log(text, true);
            Woven(nameof(Echo), text, 3);
            Woven(nameof(Fail), text);
            var file = LogManager.Configuration.FindTargetByName<FileTarget>("file");
            Console.WriteLine("Log dosyası: " + file.FileName.Render(LogEventInfo.CreateNullEvent()));
        }

        // What Fody weaves into a method marked [LogAspect]: Init, OnEntry, then OnExit or OnException.
        private static void Woven(string name, params object[] args)
        {
            // NonPublic | Static finds the private static Echo and Fail. For Echo with ("hi", 3),
            // Invoke returns "hihihi", which is discarded.
            var method = typeof(Program).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static);
            var aspect = new LogAspect();
            aspect.Init(null, method, args);
            aspect.OnEntry();
            try
            {
                method.Invoke(null, args);
                aspect.OnExit();
            }
            catch (TargetInvocationException ex)
            {
                // Invoke wraps the method's exception, so the inner one is reported. It is not
                // rethrown, and OnExit runs only after a normal return.
                aspect.OnException(ex.InnerException);
            }
        }

        private static string Echo(string text, int times) => string.Concat(Enumerable.Repeat(text, times));

        private static void Fail(string text) => throw new InvalidOperationException("Başarısız: " + text);
    }
}
