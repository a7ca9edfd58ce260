// Stand-in for the Solid.Arduino library and the Arduino UNO it talks to over a serial port. The
// board is simulated: it is attached on the port named by the variable ARDUINO_PORT (e.g. COM3)
// and writes a line for each pin it sets; it has pins 0 to 19.
using Solid.Arduino.Firmata;
using System;
using System.IO;

namespace Solid.Arduino
{
    public interface ISerialConnection
    {
        string PortName { get; }
        bool IsOpen { get; }
        void Open();
        void Close();
    }

    public class EnhancedSerialConnection : ISerialConnection
    {
        public EnhancedSerialConnection(string portName)
        {
            PortName = portName;
        }

        public string PortName { get; }
        public bool IsOpen { get; private set; }

        public static bool BoardOn(string portName) => portName == Environment.GetEnvironmentVariable("ARDUINO_PORT");

        /// <summary>The connection to the port that has a board on it, or null when none has.</summary>
        public static ISerialConnection Find()
        {
            var port = Environment.GetEnvironmentVariable("ARDUINO_PORT");
            return string.IsNullOrEmpty(port) ? null : new EnhancedSerialConnection(port);
        }

        public void Open()
        {
            if (!BoardOn(PortName))
                throw new IOException($"The port '{PortName}' does not exist.");
            if (IsOpen)
                throw new InvalidOperationException("The port is already open.");
            IsOpen = true;
        }

        public void Close()
        {
            IsOpen = false;
        }
    }

    public class ArduinoSession : IDisposable
    {
        private readonly ISerialConnection _connection;

        public ArduinoSession(ISerialConnection connection)
        {
            _connection = connection;
        }

        public void SetDigitalPinMode(int pinNumber, PinMode mode) => Board(pinNumber, "mode " + mode);

        public void SetDigitalPin(int pinNumber, int level) => Board(pinNumber, "= " + level);

        private void Board(int pinNumber, string what)
        {
            if (!_connection.IsOpen)
                throw new InvalidOperationException("The connection is not open.");
            if (pinNumber < 0 || pinNumber > 19)
                throw new ArgumentOutOfRangeException(nameof(pinNumber), $"The UNO has no pin {pinNumber}.");
            Console.WriteLine($"Arduino {_connection.PortName}: pin {pinNumber} {what}");
        }

        public void Dispose()
        {
        }
    }
}

namespace Solid.Arduino.Firmata
{
    public enum PinMode
    {
        PwmOutput = 3
    }
}
