// Stand-in for the Canon camera libraries (CameraControl.Devices, Canon.Eos.Framework and its EDSDK
// binding) and for Accord's AddressOf. The camera is simulated: it is attached when the variable
// CANON_CAMERA names it (e.g. "Canon EOS 250D") and writes a line for each thing it does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace CameraControl.Devices
{
    public class CameraDeviceManager
    {
        public bool DisableNativeDrivers { get; set; }
        public bool UseExperimentalDrivers { get; set; }
        public bool StartInNewThread { get; set; }
        public List<CameraDevice> ConnectedDevices { get; } = new List<CameraDevice>();
        public CameraDevice SelectedCameraDevice { get; set; }

        public bool ConnectToCamera()
        {
            var name = Environment.GetEnvironmentVariable("CANON_CAMERA");
            if (!string.IsNullOrEmpty(name) && !ConnectedDevices.Any(d => d.DisplayName == name))
            {
                ConnectedDevices.Add(new CameraDevice(name));
                Console.WriteLine($"{name}: connected");
            }
            return ConnectedDevices.Count > 0;
        }

        public void DisconnectCamera(CameraDevice device)
        {
            if (ConnectedDevices.Remove(device))
                Console.WriteLine($"{device.DisplayName}: disconnected");
            if (SelectedCameraDevice == device)
                SelectedCameraDevice = null;
        }

        public void CloseAll()
        {
            foreach (var device in ConnectedDevices.ToList())
                DisconnectCamera(device);
        }
    }

    public class CameraDevice
    {
        public CameraDevice(string displayName)
        {
            DisplayName = displayName;
            IsoNumber = new PropertyValue(this, "ISO", "100", "200", "400", "800", "1600", "3200");
            WhiteBalance = new PropertyValue(this, "white balance", "Auto", "Daylight", "Shade", "Cloudy", "Tungsten", "Fluorescent", "Flash");
            ExposureCompensation = new PropertyValue(this, "exposure compensation", "-2", "-1", "0", "+1", "+2");
        }

        public string DisplayName { get; }
        public PropertyValue IsoNumber { get; }
        public PropertyValue WhiteBalance { get; }
        public PropertyValue ExposureCompensation { get; }

        /// <summary>
        /// Live view, focus and capture only print a line in this stub; the library's methods send
        /// these commands to the camera.
        /// </summary>
        public void StartLiveView() => Say("live view on");

        public void StopLiveView() => Say("live view off");

        public void AutoFocus() => Say("focused");

        public void CapturePhoto() => Say("photo taken with autofocus");

        public void CapturePhotoNoAf() => Say("photo taken without autofocus");

        internal void Say(string what) => Console.WriteLine($"{DisplayName}: {what}");
    }

    public class PropertyValue
    {
        private readonly CameraDevice _device;
        private readonly string _name;

        public PropertyValue(CameraDevice device, string name, params string[] values)
        {
            _device = device;
            _name = name;
            Values = values;
        }

        public IList<string> Values { get; }

        public void SetValue(string value)
        {
            if (!Values.Contains(value))
                throw new ArgumentException($"{value} is not a {_name} of this camera.");
            _device.Say($"{_name} = {value}");
        }
    }
}

namespace Canon.Eos.Framework
{
    public class EosFramework
    {
        public EosFramework()
        {
            Internal.SDK.Edsdk.EdsInitializeSDK();
        }
    }
}

namespace Canon.Eos.Framework.Internal.SDK
{
    public static class Edsdk
    {
        private const uint EDS_ERR_OK = 0;
        private const uint EDS_ERR_NOT_INITIALIZED = 0x2;
        private const uint EDS_ERR_INVALID_HANDLE = 0x61;
        private static bool _initialized;

        /// <summary>
        /// Only a flag is set here; the real EdsInitializeSDK initialises the native library and
        /// can return an error code.
        /// </summary>
        public static uint EdsInitializeSDK()
        {
            _initialized = true;
            return EDS_ERR_OK;
        }

        public static uint EdsTerminateSDK()
        {
            var result = _initialized ? EDS_ERR_OK : EDS_ERR_NOT_INITIALIZED;
            _initialized = false;
            return result;
        }

        public static uint EdsCloseSession(IntPtr camera) => camera == IntPtr.Zero ? EDS_ERR_INVALID_HANDLE : _initialized ? EDS_ERR_OK : EDS_ERR_NOT_INITIALIZED;

        /// <summary>
        /// Only a zero reference is refused; the real EdsRelease lowers the object's reference
        /// count and frees it when the count reaches zero.
        /// </summary>
        public static uint EdsRelease(IntPtr reference) => reference == IntPtr.Zero ? EDS_ERR_INVALID_HANDLE : EDS_ERR_OK;
    }
}

namespace Accord
{
    public static class ObjectExtensions
    {
        /// <summary>A handle that stands for the object while it lives.</summary>
        public static IntPtr AddressOf<T>(this T obj) where T : class => new IntPtr(RuntimeHelpers.GetHashCode(obj));
    }
}
