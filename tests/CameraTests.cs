/*
 * xUnit tests for the two camera handlers against the simulated devices, which exist only while
 * CANON_CAMERA or WEBCAM name them. The Canon handler is a shared singleton, so Dispose
 * disconnects it and clears its variable after every test. The Canon tests read the camera's
 * console lines through Capture from ArduinoTests. The webcam test walks through its state errors,
 * a live frame, a photo and stopping, and the last test checks both RotateImageIfNeeded methods.
 */
using Manager.CameraHandlers;
using System;
using System.Drawing;
using System.IO;
using System.Threading;
using Xunit;
using static Tests.ArduinoTests;

namespace Tests
{
    public class CameraTests : IDisposable
    {
        private readonly CanonCameraHandler canon = CanonCameraHandler.Instance;

        public void Dispose()
        {
            canon.Disconnect();
            Environment.SetEnvironmentVariable("CANON_CAMERA", null);
        }

        [Fact]
        public void CanonConnectsTakesSettingsLiveViewFocusAndPhotos()
        {
            Environment.SetEnvironmentVariable("CANON_CAMERA", "Canon EOS 250D");
            Assert.True(canon.Connect().Success);
            Assert.Equal("Canon EOS 250D", canon.DeviceManager.SelectedCameraDevice.DisplayName);

            var camera = Capture(() =>
            {
                Assert.True(canon.SetIso("400").Success);
                Assert.True(canon.SetWhiteBalance("Daylight").Success);
                Assert.True(canon.SetExposureCompensation("+1").Success);
                Assert.True(canon.StartLiveView().Success);
                Assert.True(canon.TakePhoto(true).Success);
                Assert.True(canon.TakePhoto(false).Success);
                Assert.True(canon.Focus().Success);
                Assert.True(canon.StopLiveView().Success);
                Assert.True(canon.Disconnect().Success);
            });
            // Connect's own line falls outside Capture, and the name prefix is stripped before the
            // lines are split. "focused" comes before "live view on", so some call made before
            // live view starts also focuses, and the list ends with the stub's "disconnected".
            Assert.Equal(new[] { "ISO = 400", "white balance = Daylight", "exposure compensation = +1", "focused", "live view on",
                "photo taken with autofocus", "photo taken without autofocus", "focused", "live view off", "disconnected" },
                camera.Replace("Canon EOS 250D: ", "").Trim().Split(new[] { Environment.NewLine }, StringSplitOptions.None));
        }

        [Fact]
        public void CanonRefusesUnknownSettingsAndSettingsBeforeConnect()
        {
            // Before Connect a setting is refused through the result's Message, not by an
            // exception, and with no variable set Connect reports no camera.
            Assert.StartsWith("Error send settings to camera: ", canon.SetIso("400").Message);
            Assert.Equal("Kamera bulunamadı", canon.Connect().Message);

            Environment.SetEnvironmentVariable("CANON_CAMERA", "Canon EOS 250D");
            canon.Connect();
            // Values outside the stub's lists come back as the handler's own message, not the
            // stub's ArgumentException text.
            Assert.Equal("ISOMode not found", canon.SetIso("123").Message);
            Assert.Equal("WhiteBalance not found", canon.SetWhiteBalance("Moonlight").Message);
            Assert.Equal("ExposureCompensation not found", canon.SetExposureCompensation("+9").Message);
        }

        [Fact]
        public void WebcamStreamsAndTakesAPhoto()
        {
            Environment.SetEnvironmentVariable("WEBCAM", "Logitech BRIO");
            var webcam = LogitechCameraHandler.Instance;
            Assert.Equal("Kamera bağlı değil.", webcam.StartLiveView().Message);

            var connect = webcam.Connect();
            // Data holds the chosen frame size, here the stub's first and larger one.
            Assert.Equal(new Size(1920, 1080), connect.Data);
            Assert.Equal("Canlı görüntü başlatılmamış.", webcam.TakePhoto().Message);

            var frame = new ManualResetEvent(false);
            webcam.OnFrameReceived += f => frame.Set();
            Assert.True(webcam.StartLiveView().Success);
            Assert.True(frame.WaitOne(5000));

            string taken = null;
            var photoTaken = new ManualResetEvent(false);
            webcam.OnPhotoTaken += path => { taken = path; photoTaken.Set(); };
            var photo = webcam.TakePhoto();
            Assert.True(photoTaken.WaitOne(5000));
            // The photo result's Data is the same path the event passes, a relative name starting
            // with photo_, and the photo has the streaming size.
            Assert.Equal(photo.Data, taken);
            Assert.StartsWith("photo_", taken);
            using (var image = new Bitmap(taken))
                Assert.Equal(new Size(1920, 1080), image.Size);

            Assert.True(webcam.StopLiveView().Success);
            var stopped = webcam.StopLiveView();
            // While the capture thread is still ending, another StopLiveView can succeed. So it is
            // retried every 100 ms, at most 50 times (about 5 s), until it answers with the
            // already-stopped message.
            for (var i = 0; i < 50 && stopped.Success; i++)
            {
                Thread.Sleep(100);
                stopped = webcam.StopLiveView();
            }
            Assert.Equal("Canlı görüntü zaten durdurulmuş.", stopped.Message);
            Assert.True(webcam.Disconnect().Success);
        }

        [Fact]
        public void RotateImageIfNeededTurnsLandscapeToPortrait()
        {
            foreach (var rotate in new Action<string>[] { CanonCameraHandler.RotateImageIfNeeded, LogitechCameraHandler.RotateImageIfNeeded })
            {
                var landscape = Path.GetTempFileName() + ".png";
                var portrait = Path.GetTempFileName() + ".png";
                using (var bitmap = new Bitmap(40, 20))
                {
                    bitmap.SetPixel(0, 0, Color.Red);
                    bitmap.Save(landscape);
                }
                using (var bitmap = new Bitmap(20, 40))
                    bitmap.Save(portrait);

                rotate(landscape);
                rotate(portrait);

                using (var turned = new Bitmap(landscape))
                {
                    Assert.Equal(new Size(20, 40), turned.Size);
                    // A clockwise quarter turn of the 40x20 image sends the top-left pixel (0, 0)
                    // to (19, 0), the top-right of the 20x40 result; the portrait file is left as
                    // it is.
                    Assert.Equal(Color.Red.ToArgb(), turned.GetPixel(19, 0).ToArgb());
                }
                using (var kept = new Bitmap(portrait))
                    Assert.Equal(new Size(20, 40), kept.Size);
            }
        }
    }
}
