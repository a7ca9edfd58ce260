/*
 * Controls a Canon camera through a single shared instance and reports each outcome as a
 * CameraHandlerResult. Connect must run first: it builds a new CameraDeviceManager, initializes
 * the EOS framework and EDSDK, and picks a Canon device. Most other methods work through
 * DeviceManager.SelectedCameraDevice, and their catch blocks turn exceptions into failed results,
 * including those from a missing manager. Disconnect tears down the EDSDK session and clears
 * DeviceManager, so later calls fail until Connect runs again. RotateImageIfNeeded works only on a
 * saved file and needs no camera.
 */
using CameraControl.Devices;
using System.Threading.Tasks;
using Canon.Eos.Framework;
using Canon.Eos.Framework.Internal.SDK;
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using Accord;

namespace Manager.CameraHandlers
{
    public class CanonCameraHandler
    {
        /// <summary>
        /// Lazy builds the single instance on first access to Instance, and its default mode makes
        /// that creation thread-safe.
        /// </summary>
        private static readonly Lazy<CanonCameraHandler> _instance = new Lazy<CanonCameraHandler>(() => new CanonCameraHandler());
        public static CanonCameraHandler Instance => _instance.Value;
        private CanonCameraHandler() { }

        /// <summary>
        /// Null until Connect runs, and null again after a Disconnect that had a selected device.
        /// </summary>
        public CameraDeviceManager DeviceManager { get; set; }

        public CameraHandlerResult SetIso(string value)
        {
            try
            {
                // Matching is exact, case-sensitive string equality against the camera's own list.
                // For example, "400" is applied only if that exact text is listed.
                foreach (var valueKeyIso in DeviceManager.SelectedCameraDevice.IsoNumber.Values)
                {
                    if (valueKeyIso == value)
                    {
                        DeviceManager.SelectedCameraDevice.IsoNumber.SetValue(valueKeyIso);
                        return new CameraHandlerResult { Success = true, Message = "", Data = null };
                    }
                }
                // With no match, SetValue is never called.
                return new CameraHandlerResult { Success = false, Message = "ISOMode not found", Data = null };
            }
            catch (Exception ex)
            {
                return new CameraHandlerResult { Success = false, Message = "Error send settings to camera: " + ex.Message, Data = null };
            }
        }

        public CameraHandlerResult SetWhiteBalance(string value)
        {
            try
            {
                // Same exact-match search as SetIso, over the white balance list.
                foreach (var valueKeyWhiteBalance in DeviceManager.SelectedCameraDevice.WhiteBalance.Values)
                {
                    if (valueKeyWhiteBalance == value)
                    {
                        DeviceManager.SelectedCameraDevice.WhiteBalance.SetValue(valueKeyWhiteBalance);
                        return new CameraHandlerResult { Success = true, Message = "", Data = null };
                    }
                }
                return new CameraHandlerResult { Success = false, Message = "WhiteBalance not found", Data = null };
            }
            catch (Exception ex)
            {
                return new CameraHandlerResult { Success = false, Message = "Error send settings to camera: " + ex.Message, Data = null };
            }
        }
        public CameraHandlerResult SetExposureCompensation(string value)
        {
            try
            {
                // Same exact-match search, over the exposure compensation list.
                foreach (var valueKeyExposureCompensation in DeviceManager.SelectedCameraDevice.ExposureCompensation.Values)
                {
                    if (valueKeyExposureCompensation == value)
                    {
                        DeviceManager.SelectedCameraDevice.ExposureCompensation.SetValue(valueKeyExposureCompensation);
                        return new CameraHandlerResult { Success = true, Message = "", Data = null };
                    }
                }
                return new CameraHandlerResult { Success = false, Message = "ExposureCompensation not found", Data = null };
            }
            catch (Exception ex)
            {
                return new CameraHandlerResult { Success = false, Message = "Error send settings to camera: " + ex.Message, Data = null };
            }
        }
        public CameraHandlerResult Connect()
        {
            try
            {
                // Each call replaces any earlier manager without disconnecting it.
                DeviceManager = new CameraDeviceManager();
                DeviceManager.DisableNativeDrivers = false;
                DeviceManager.UseExperimentalDrivers = true;
                DeviceManager.StartInNewThread = false;
                // The EosFramework instance is discarded right after construction.
                new EosFramework();
                Edsdk.EdsInitializeSDK();
                bool VarBul = DeviceManager.ConnectToCamera();
                if (VarBul)
                {
                    if (DeviceManager.ConnectedDevices.Count() > 0)
                    {
                        // Takes the first device whose display name contains "canon" in any letter
                        // case. If none matches, success is still returned and
                        // SelectedCameraDevice stays as the manager left it.
                        foreach (var Kamera in DeviceManager.ConnectedDevices)
                        {
                            if (Kamera.DisplayName.ToLower().Contains("canon"))
                            {
                                DeviceManager.SelectedCameraDevice = Kamera;
                                break;
                            }
                        }
                        return new CameraHandlerResult { Success = true, Message = "", Data = null };
                    }
                }
                return new CameraHandlerResult { Success = false, Message = "Kamera bulunamadı", Data = null };
            }
            catch (Exception ex)
            {
                return new CameraHandlerResult { Success = false, Message = "Kameraya bağlanırken hata ile karşılaşıldı: " + ex.Message, Data = null };
            }
        }

        public CameraHandlerResult Disconnect()
        {
            try
            {
                // All teardown is skipped when no device is selected, and success is still
                // reported. The EDSDK session is closed and the SDK terminated before the manager
                // disconnects the device.
                if (DeviceManager?.SelectedCameraDevice != null)
                {
                    Edsdk.EdsCloseSession(DeviceManager.SelectedCameraDevice.AddressOf());
                    Edsdk.EdsRelease(DeviceManager.SelectedCameraDevice.AddressOf());
                    Edsdk.EdsTerminateSDK();
                    
                    DeviceManager.DisconnectCamera(DeviceManager.SelectedCameraDevice);
                    DeviceManager.CloseAll();
                    DeviceManager = null;
                }
                return new CameraHandlerResult { Success = true, Message = "", Data = null };
            }
            catch (Exception ex)
            {
                return new CameraHandlerResult { Success = false, Message = "Kameraya bağlantısı sonlandırılırken hata ile karşılaşıldı: " + ex.Message, Data = null };
            }
        }

        public CameraHandlerResult StartLiveView()
        {
            try
            {
                // Focus returns a result instead of throwing, so a failed autofocus does not stop
                // live view. The thread then blocks for 250 ms before live view is requested.
                Focus();
                Task.Delay(250).Wait();
                DeviceManager.SelectedCameraDevice.StartLiveView();
                return new CameraHandlerResult { Success = true, Message = "", Data = null };
            }
            catch (Exception ex)
            {
                return new CameraHandlerResult { Success = false, Message = "Canlı yayın başlatılırken hata ile karşılaşıldı: " + ex.Message, Data = null };
            }
        }

        public CameraHandlerResult StopLiveView()
        {
            try
            {
                // The ?. operator guards only DeviceManager. A null manager reports success, while
                // a missing selected device throws and is reported as a failure.
                DeviceManager?.SelectedCameraDevice.StopLiveView();
                return new CameraHandlerResult { Success = true, Message = "", Data = null };
            }
            catch (Exception ex)
            {
                return new CameraHandlerResult { Success = false, Message = "Canlı yayın durdurulurken hata ile karşılaşıldı: " + ex.Message, Data = null };
            }
        }

        public CameraHandlerResult TakePhoto(bool af = false)
        {
            try
            {
                // af defaults to false, so a capture uses no autofocus unless the caller asks for
                // it.
                if (af)
                    DeviceManager.SelectedCameraDevice.CapturePhoto();
                else
                    DeviceManager.SelectedCameraDevice.CapturePhotoNoAf();
                return new CameraHandlerResult { Success = true, Message = "", Data = null };
            }
            catch (Exception ex)
            {
                return new CameraHandlerResult { Success = false, Message = "Fotoğraf çekilirken hata ile karşılaşıldı: " + ex.Message, Data = null };
            }
        }

        public CameraHandlerResult Focus()
        {
            try
            {
                DeviceManager.SelectedCameraDevice.AutoFocus();
                return new CameraHandlerResult { Success = true, Message = "", Data = null };
            }
            catch (Exception ex)
            {
                return new CameraHandlerResult { Success = false, Message = "Focus gönderilirken hata ile karşılaşıldı: " + ex.Message, Data = null };
            }
        }

        public static void RotateImageIfNeeded(string filePath)
        {
            // Reading the bytes into memory first means the Bitmap does not keep the file open, so
            // the same path can be overwritten below.
            using (Bitmap originalBitmap = new Bitmap(new MemoryStream(File.ReadAllBytes(filePath))))
            {
                // Landscape images are turned 90° clockwise, so 6000×4000 becomes 4000×6000.
                // Portrait and square images are written back unrotated.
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
