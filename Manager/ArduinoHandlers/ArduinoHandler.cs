/*
 * Finds the serial port of an Arduino, uploads a firmware hex file to it and sets its pins,
 * sharing the results through two static fields. Search tries EnhancedSerialConnection.Find up to
 * three times and falls back to a WMI scan for a CH340 USB-serial device. Either way, it stores
 * the port name in ArduinoPort. LoadHex uploads to that port, and Send reopens the connection
 * stored by Search to write pin modes and values. Outcomes are reported through ArduinoResult.
 */
using ArduinoUploader;
using ArduinoUploader.Hardware;
using Solid.Arduino;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.Reflection;

namespace Manager.ArduinoHandlers
{
    public static class ArduinoHandler
    {
        /// <summary>
        /// Port name such as "COM3", set by either Search path. LoadHex returns a failure while it
        /// is empty.
        /// </summary>
        public static string ArduinoPort { get; set; } = string.Empty;
        /// <summary>
        /// Assigned only by the Find call in Search. Search closes it before returning, and Send
        /// reopens and closes it on each call.
        /// </summary>
        private static ISerialConnection _connection = null;
        public static ArduinoResult Search()
        {
            int DenemeSayisi = 0;
            int MaxDenemeSayisi = 3;
            // Up to three attempts. Each null result or exception counts as one, and the next try
            // follows at once with no delay.
            while (DenemeSayisi < MaxDenemeSayisi)
            {
                try
                {
                    _connection = EnhancedSerialConnection.Find();
                    if (_connection == null)
                    {
                        DenemeSayisi++;
                        if (DenemeSayisi < MaxDenemeSayisi)
                        {
                            continue;
                        }
                        break;
                    }
                    string Port = _connection.PortName;
                    ArduinoPort = Port;
                    // Closed here so the port is not held open between Search and later calls.
                    _connection.Close();
                    return new ArduinoResult { Success = true, Message = "", Port = Port };
                }
                catch (Exception)
                {
                    DenemeSayisi++;
                    if (DenemeSayisi < MaxDenemeSayisi)
                    {
                        continue;
                    }
                    break;
                }
            }

            // WMI ile Arduino'nun portunu bul
            try
            {
                // Fallback path: lists Plug and Play devices whose name contains "(COM". It sets
                // ArduinoPort but not _connection, so Send still depends on the Find path.
                string query = "SELECT * FROM Win32_PnPEntity WHERE Name LIKE '%(COM%'";
                using (var searcher = new ManagementObjectSearcher(query))
                {
                    foreach (ManagementBaseObject mo in searcher.Get())
                    {
                        string name = mo["Name"]?.ToString();

                        // Only the first device whose name contains "CH340" is used. Other serial
                        // devices are skipped.
                        if (!string.IsNullOrEmpty(name) && name.Contains("CH340"))
                        {
                            // Example: "USB-SERIAL CH340 (COM5)". LastIndexOf("(COM")+1 gives
                            // "COM5)", and Trim removes the ")", leaving "COM5".
                            string port = name.Substring(name.LastIndexOf("(COM") + 1).Trim(new char[] { '(', ')' });
                            ArduinoPort = port;
                            return new ArduinoResult { Success = true, Message = "CH340 cihazı bulundu.", Port = port };
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A WMI failure ends the search with its own message instead of the generic
                // not-found result.
                return new ArduinoResult { Success = false, Message = "WMI hatası: " + ex.Message, Port = "" };
            }

            return new ArduinoResult { Success = false, Message = "Arduino bulunamadı.", Port = "" };
        }

        public static ArduinoResult LoadHex()
        {
            try
            {
                if (string.IsNullOrEmpty(ArduinoPort))
                {
                    return new ArduinoResult { Success = false, Message = "Arduino bulunamadı", Port = "" };
                }
                // The hex file is looked up beside the running assembly, not in the working
                // directory.
                var hexFilePath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "StandardFirmata.ino.hex");
                var options = new ArduinoSketchUploaderOptions()
                {
                    FileName = hexFilePath,
                    PortName = ArduinoPort,
                    ArduinoModel = ArduinoModel.UnoR3
                };
                // The upload runs synchronously, and its failures arrive as exceptions caught
                // below.
                new ArduinoSketchUploader(options).UploadSketch();
                return new ArduinoResult { Success = true, Message = "" };
            }
            catch (Exception ex)
            {
                return new ArduinoResult { Success = false, Message = "Arduino Hex yükleme sırasında bir hata oluştu: " + ex.Message };
            }
        }

        public static ArduinoResult Send(List<Tuple<int, int>> pins)
        {
            try
            {
                if (_connection == null)
                {
                    return new ArduinoResult { Success = false, Message = "Arduino bağlantısı bulunamadı" };
                }
                _connection.Open();
                using (var session = new ArduinoSession(_connection))
                {
                    // Every pin is switched to PwmOutput before any value is written. Item1 is the
                    // pin number and Item2 the value passed to SetDigitalPin.
                    foreach (var item in pins)
                        session.SetDigitalPinMode(item.Item1, Solid.Arduino.Firmata.PinMode.PwmOutput);

                    foreach (var item in pins)
                        session.SetDigitalPin(item.Item1, item.Item2);
                }
                // The session is disposed before the connection is closed.
                _connection.Close();
                return new ArduinoResult { Success = true, Message = "" };
            }
            catch (Exception ex)
            {
                _connection.Close();
                return new ArduinoResult { Success = false, Message = "Arduino Hata: " + ex.Message };
            }
        }
    }
}
