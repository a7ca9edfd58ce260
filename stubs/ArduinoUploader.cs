// Stand-in for the ArduinoUploader library, which flashes an Intel HEX sketch to an Arduino over
// its serial port. The board is the simulated one of SolidArduino.cs (variable ARDUINO_PORT).
using Solid.Arduino;
using System;
using System.IO;

namespace ArduinoUploader.Hardware
{
    public enum ArduinoModel
    {
        UnoR3
    }
}

namespace ArduinoUploader
{
    public class ArduinoSketchUploaderOptions
    {
        public string FileName { get; set; }
        public string PortName { get; set; }
        public Hardware.ArduinoModel ArduinoModel { get; set; }
    }

    public class ArduinoSketchUploader
    {
        private readonly ArduinoSketchUploaderOptions _options;

        public ArduinoSketchUploader(ArduinoSketchUploaderOptions options)
        {
            _options = options;
        }

        public void UploadSketch()
        {
            var bytes = 0;
            foreach (var line in File.ReadAllLines(_options.FileName))
            {
                // A record is ":LLAAAATT" + LL data bytes + a checksum that brings the sum of all its bytes to 0.
                var record = line.Trim();
                if (record.Length == 0)
                    continue;
                if (record[0] != ':' || record.Length < 11 || record.Length % 2 == 0)
                    throw new InvalidDataException("Bad HEX record: " + record);
                var data = new byte[(record.Length - 1) / 2];
                for (var i = 0; i < data.Length; i++)
                    data[i] = Convert.ToByte(record.Substring(1 + 2 * i, 2), 16);
                var sum = 0;
                foreach (var b in data)
                    sum += b;
                if (data.Length != data[0] + 5 || (sum & 0xFF) != 0)
                    throw new InvalidDataException("Bad HEX record: " + record);
                if (data[3] == 0)
                    bytes += data[0];
            }
            if (!EnhancedSerialConnection.BoardOn(_options.PortName))
                throw new IOException($"No {_options.ArduinoModel} on port '{_options.PortName}'.");
            Console.WriteLine($"Arduino {_options.PortName}: flashed {bytes} bytes");
        }
    }
}
