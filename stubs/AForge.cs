// Stand-in for AForge.Video and AForge.Video.DirectShow (DirectShow is Windows only) and the webcam
// behind them. The webcam is simulated: it is listed when the variable WEBCAM names it (e.g.
// "Logitech BRIO"), offers 1920x1080 and 1280x720, and streams frames of the chosen size.
using AForge.Video;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Threading;

namespace AForge.Video
{
    public delegate void NewFrameEventHandler(object sender, NewFrameEventArgs eventArgs);

    public class NewFrameEventArgs : EventArgs
    {
        public NewFrameEventArgs(Bitmap frame)
        {
            Frame = frame;
        }

        public Bitmap Frame { get; }
    }
}

namespace AForge.Video.DirectShow
{
    public static class FilterCategory
    {
        public static readonly Guid VideoInputDevice = new Guid("860BB310-5D01-11D0-BD3B-00A0C911CE86");
    }

    public class FilterInfo
    {
        public FilterInfo(string name)
        {
            Name = name;
            MonikerString = "webcam:" + name;
        }

        public string Name { get; }
        public string MonikerString { get; }
    }

    public class FilterInfoCollection : List<FilterInfo>
    {
        public FilterInfoCollection(Guid category)
        {
            var name = Environment.GetEnvironmentVariable("WEBCAM");
            if (category == FilterCategory.VideoInputDevice && !string.IsNullOrEmpty(name))
                Add(new FilterInfo(name));
        }
    }

    public class VideoCapabilities
    {
        public Size FrameSize { get; set; }
    }

    public class VideoCaptureDevice
    {
        private readonly string _name;
        private Thread _thread;
        private ManualResetEvent _stop;

        /// <summary>
        /// The stub keeps the text after the first colon as a display name, while AForge opens the
        /// DirectShow device that the moniker string names.
        /// </summary>
        public VideoCaptureDevice(string deviceMoniker)
        {
            _name = deviceMoniker.Substring(deviceMoniker.IndexOf(':') + 1);
        }

        public event NewFrameEventHandler NewFrame;

        public VideoCapabilities[] VideoCapabilities { get; } =
        {
            new VideoCapabilities { FrameSize = new Size(1920, 1080) },
            new VideoCapabilities { FrameSize = new Size(1280, 720) }
        };

        public VideoCapabilities VideoResolution { get; set; }

        public bool IsRunning => _thread != null && _thread.IsAlive;

        /// <summary>Raises NewFrame from a background thread about 30 times a second until SignalToStop.</summary>
        public void Start()
        {
            if (IsRunning)
                return;
            var size = (VideoResolution ?? VideoCapabilities[0]).FrameSize;
            var stop = _stop = new ManualResetEvent(false);
            Console.WriteLine($"{_name}: streaming {size.Width}x{size.Height}");
            _thread = new Thread(() =>
            {
                var number = 0;
                var clock = Stopwatch.StartNew();
                do
                {
                    // Frames here are solid fills whose red channel counts up per frame, not
                    // pictures from a camera.
                    using (var frame = new Bitmap(size.Width, size.Height))
                    {
                        using (var graphics = Graphics.FromImage(frame))
                            graphics.Clear(Color.FromArgb(number++ % 256, 128, 64));
                        NewFrame?.Invoke(this, new NewFrameEventArgs(frame));
                    }
                } while (!stop.WaitOne(Math.Max(0, 33 * number - (int)clock.ElapsedMilliseconds)));
                Console.WriteLine($"{_name}: stopped");
            }) { IsBackground = true };
            _thread.Start();
        }

        public void SignalToStop()
        {
            _stop?.Set();
        }
    }
}
