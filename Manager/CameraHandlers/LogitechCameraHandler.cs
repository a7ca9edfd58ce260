/*
 * Drives a DirectShow video device through AForge as a lazily created singleton, choosing the
 * first input whose name contains "brio". The device list is read only once, in the private
 * constructor, so cameras attached later are not seen. Connect creates the VideoCaptureDevice and
 * requires a 1920×1080 mode. StartLiveView then starts capture and forwards cloned frames through
 * OnFrameReceived. TakePhoto, which needs capture running, saves one later frame and announces it
 * through OnPhotoTaken. Disconnect and StopLiveView both call SignalToStop, but only Disconnect
 * drops the device.
 */
using AForge.Video;
using AForge.Video.DirectShow;
using System;
using System.Drawing;
using System.IO;

namespace Manager.CameraHandlers
{
    public class LogitechCameraHandler
    {
        public static LogitechCameraHandler Instance => _instance.Value;
        private static readonly Lazy<LogitechCameraHandler> _instance = new Lazy<LogitechCameraHandler>(() => new LogitechCameraHandler());

        private VideoCaptureDevice _videoDevice;
        private FilterInfoCollection _videoDevices;
        /// <summary>
        /// Kept so StartLiveView can remove its earlier forwarding handler before adding a new one,
        /// which stops repeated starts from stacking duplicate frame events.
        /// </summary>
        private NewFrameEventHandler _frameHandler;

        public event Action<Bitmap> OnFrameReceived;
        public event Action<string> OnPhotoTaken;

        private LogitechCameraHandler()
        {
            _videoDevices = new FilterInfoCollection(FilterCategory.VideoInputDevice);
        }

        public CameraHandlerResult Connect()
        {
            if (_videoDevices.Count == 0)
                return new CameraHandlerResult { Success = false, Data = null, Message = "Kamera bulunamadı." };

            FilterInfo selectedDevice = null;
            foreach (FilterInfo device in _videoDevices)
            {
                // The name match ignores letter case and stops at the first hit.
                if (device.Name.ToLower().Contains("brio"))
                {
                    selectedDevice = device;
                    break;
                }
            }

            if (selectedDevice == null)
                return new CameraHandlerResult { Success = false, Data = null, Message = "Logitech Brio kamera bulunamadı." };

            _videoDevice = new VideoCaptureDevice(selectedDevice.MonikerString);

            VideoCapabilities[] capabilities = _videoDevice.VideoCapabilities;
            // Only an exact 1920×1080 capability counts. On success, Data carries its FrameSize.
            VideoCapabilities hdResolution = Array.Find(capabilities, c => c.FrameSize.Width == 1920 && c.FrameSize.Height == 1080);

            if (hdResolution != null)
            {
                _videoDevice.VideoResolution = hdResolution;
                return new CameraHandlerResult { Success = true, Data = hdResolution.FrameSize, Message = "Kamera HD çözünürlüğe ayarlandı." };
            }

            // _videoDevice stays assigned after this failure, so StartLiveView's null check still
            // passes.
            return new CameraHandlerResult { Success = false, Data = null, Message = "HD çözünürlük desteklenmiyor." };
        }

        public CameraHandlerResult Disconnect()
        {
            // If the device exists but is not running, it is kept and success is still reported.
            if (_videoDevice != null && _videoDevice.IsRunning)
            {
                _videoDevice.SignalToStop();
                _videoDevice = null;
            }
            return new CameraHandlerResult { Success = true, Data = null, Message = "Kamera bağlantısı kesildi." };
        }

        public CameraHandlerResult StartLiveView()
        {
            if (_videoDevice == null)
                return new CameraHandlerResult { Success = false, Data = null, Message = "Kamera bağlı değil." };

            try
            {
                _videoDevice.NewFrame -= _frameHandler;
                _frameHandler = (sender, eventArgs) =>
                {
                    // The clone is disposed as soon as the subscribers return, so a subscriber
                    // that keeps the frame must copy it.
                    using (Bitmap frame = (Bitmap)eventArgs.Frame.Clone())
                    {
                        OnFrameReceived?.Invoke(frame);
                    }
                };
                _videoDevice.NewFrame += _frameHandler;
                _videoDevice.Start();
                return new CameraHandlerResult { Success = true, Data = null, Message = "Canlı görüntü başlatıldı." };
            }
            catch (Exception ex)
            {
                return new CameraHandlerResult { Success = false, Data = null, Message = "Canlı görüntü başlatılamadı: " + ex.Message };
            }
        }

        public CameraHandlerResult StopLiveView()
        {
            if (_videoDevice != null && _videoDevice.IsRunning)
            {
                // _videoDevice is kept, so StartLiveView can start it again.
                _videoDevice.SignalToStop();
                return new CameraHandlerResult { Success = true, Data = null, Message = "Canlı görüntü durduruldu." };
            }
            return new CameraHandlerResult { Success = false, Data = null, Message = "Canlı görüntü zaten durdurulmuş." };
        }

        public CameraHandlerResult TakePhoto()
        {
            if (_videoDevice == null || !_videoDevice.IsRunning)
                return new CameraHandlerResult { Success = false, Data = null, Message = "Canlı görüntü başlatılmamış." };

            try
            {
                // The relative path resolves against the current working directory. Names have
                // one-second resolution, so two photos taken in the same second get the same name.
                string photoFilePath = $"photo_{DateTime.Now:yyyyMMddHHmmss}.jpg";
                // Declared as null before the assignment so the lambda can refer to itself and
                // unsubscribe after handling one frame.
                NewFrameEventHandler photoHandler = null;
                photoHandler = (sender, eventArgs) =>
                {
                    using (Bitmap photo = (Bitmap)eventArgs.Frame.Clone())
                    {
                        // The file is written on a later frame event, after TakePhoto has already
                        // returned. OnPhotoTaken is raised only after the save.
                        photo.Save(photoFilePath);

                        OnPhotoTaken?.Invoke(photoFilePath);

                        ((VideoCaptureDevice)sender).NewFrame -= photoHandler;
                    }
                };
                _videoDevice.NewFrame += photoHandler;
                // Success means the one-shot handler is registered, not that the file exists yet.
                // Data is the path it will write.
                return new CameraHandlerResult { Success = true, Data = photoFilePath, Message = "Fotoğraf çekildi." };
            }
            catch (Exception ex)
            {
                return new CameraHandlerResult { Success = false, Data = null, Message = "Fotoğraf çekilemedi: " + ex.Message };
            }
        }

        /// <summary>
        /// Same rule as the Canon handler: when width exceeds height, the image is turned 90°
        /// clockwise (1920×1080 becomes 1080×1920) and the file is overwritten in place.
        /// </summary>
        public static void RotateImageIfNeeded(string filePath)
        {
            using (Bitmap originalBitmap = new Bitmap(new MemoryStream(File.ReadAllBytes(filePath))))
            {
                if (originalBitmap.Width > originalBitmap.Height)
                    originalBitmap.RotateFlip(RotateFlipType.Rotate90FlipNone);

                using (Bitmap resultBitmap = (Bitmap)originalBitmap.Clone())
                {
                    resultBitmap.Save(filePath);
                }
            }
        }
    }
}
