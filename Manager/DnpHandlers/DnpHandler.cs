/*
 * Checks the status of a DS-RX1 printer through CyStat and prints an image file on it through
 * System.Drawing.Printing, reporting each outcome as a DnpResult instead of throwing. Check finds
 * the printer's port by name, stores it in the shared DnpPort, reads a status code and maps it to
 * a result. Print later reads DnpPort to set the cutter mode, so Check must have found the port
 * first. Both methods catch any exception and return it as a failed result whose Message carries
 * the exception text.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;

namespace Manager.DnpHandlers
{
    /// <summary>
    /// Keeps no state other than DnpPort, which Check writes and Print reads.
    /// </summary>
    public static class DnpHandler
    {
        /// <summary>
        /// Holds the port index from the last Check that found the printer, and stays -1 until
        /// then; a failed lookup in Check returns before assigning it, so any earlier value stays
        /// in place.
        /// </summary>
        public static int DnpPort { get; set; } = -1;
        /// <summary>
        /// Returns Success true only for status 65537 (0x00010001) with a positive remaining count;
        /// every other path, including an unlisted code or an exception, returns Success false.
        /// </summary>
        public static DnpResult Check()
        {
            try
            {
                // The printer name goes to PortManager.GetPortName by ref, and the string it
                // returns is what CyStat.PortInitialize opens.
                var portName = "DS-RX1";
                var port = CyStat.PortInitialize(PortManager.GetPortName(ref portName));

                // A negative port means initialization failed; this result reports Port 0 and
                // leaves Code and Status unset.
                if (port < 0)
                {
                    return new DnpResult()
                    {
                        Success = false,
                        Port = 0,
                        Message = "Dnp Printer buluanamadı",
                    };
                }

                // Stored before the status read, so Print can use this port even when the status
                // below turns out to be an error.
                DnpPort = port;
                var code = CyStat.GetStatus(port);

                // Case labels mix decimal and hex forms of the same kind of value: 65568 is
                // 0x00010020, 131073 is 0x00020001 and 262145 is 0x00040001. Code always holds the
                // decimal text of the matched value, e.g. "65568".
                switch (code)
                {
                    case 65537:
                        // The raw media counter is reduced by 50 before use, so a counter of 50 or
                        // less counts as out of paper; e.g. a counter of 120 gives Count 70 and
                        // success, while 50 gives Count 0 and failure.
                        int count = CyStat.GetMediaCounter(port) - 50;
                        if (count <= 0)
                        {
                            // Unlike the status-code failures below, this failure sets neither
                            // Code nor Status, and its Count may be zero or negative.
                            return new DnpResult()
                            {
                                Success = false,
                                Count = count,
                                Message = "Dnp Printer kağıt bitti"
                            };
                        }
                        else
                            return new DnpResult()
                            {
                                Success = true,
                                Code = 0x00010001.ToString(),
                                Status = "",
                                Message = "",
                                Count = count,
                                Port = port,
                            };
                    // Each remaining case maps one status code to a failure with its own Status
                    // text; none of them sets Count or Port.
                    case 0x00010002:
                        return new DnpResult()
                        {
                            Success = false,
                            Code = 0x00010002.ToString(),
                            Status = "Yazıcı (DS-RX1) Yazdırılıyor",
                            Message = "Lütfen danışmaya bildirin",
                        };
                    case 0x00010004:
                        return new DnpResult()
                        {
                            Success = false,
                            Code = 0x00010004.ToString(),
                            Status = "Yazıcı (DS-RX1) STANDSTILL",
                            Message = "Lütfen danışmaya bildirin",
                        };
                    case 0x00010008: return new DnpResult()
                    {
                        Success = false,
                        Code = 0x00010008.ToString(),
                        Status = "Yazıcı (DS-RX1) Kağıt bitti",
                        Message = "Lütfen danışmaya bildirin"
                    }
                    ;
                    case 0x00010010: return new DnpResult()
                    {
                        Success = false,
                        Code = 0x00010010.ToString(),
                        Status = "DS-RX1 Ribon bitti",
                        Message = "Lütfen danışmaya bildirin",
                    };
                    case 65568:
                        return new DnpResult()
                        {
                            Success = false,
                            Code = 0x00010020.ToString(),
                            Status = "DS-RX1 Sıcaklık seviyesi yüksek",
                            Message = "Lütfen danışmaya bildirin",
                        };
                    case 65600:
                        return new DnpResult()
                        {
                            Success = false,
                            Code = 0x00010040.ToString(),
                            Status = "DS-RX1 Motor soğutma hatası",
                            Message = "Lütfen danışmaya bildirin",
                        };
                    case 131073:
                        return new DnpResult()
                        {
                            Success = false,
                            Code = 0x00020001.ToString(),
                            Status = "Yazıcı (DS-RX1) Kapak açık",
                            Message = "Lütfen danışmaya bildirin",
                        };
                    case 131074:
                        return new DnpResult()
                        {
                            Success = false,
                            Code = 0x00020002.ToString(),
                            Status = "Yazıcı (DS-RX1) Kağıt sıkışması",
                            Message = "Lütfen danışmaya bildirin",
                        };
                    // Among the status-code failures, only this one gives a Message that differs
                    // from the shared one.
                    case 131076:
                        return new DnpResult()
                        {
                            Success = false,
                            Code = 0x00020004.ToString(),
                            Status = "DS-RX1 Ribon hatası",
                            Message = "Ribonu tekrar yükleyin. Lütfen danışmaya bildirin",
                        };
                    case 131080:
                        return new DnpResult()
                        {
                            Success = false,
                            Code = 0x00020008.ToString(),
                            Status = "DS-RX1 Kağıt tanımlanamadı",
                            Message = "Lütfen danışmaya bildirin"
                        }
                    ;
                    case 131088:
                        return new DnpResult()
                        {
                            Success = false,
                            Code = 0x00020010.ToString(),
                            Status = "DS-RX1 Hatalı veri",
                            Message = "Lütfen danışmaya bildirin",
                        };
                    case 131104:
                        return new DnpResult()
                        {
                            Success = false,
                            Code = 0x00020020.ToString(),
                            Status = "DS-RX1 Çöp kutusu hatası",
                            Message = "Lütfen danışmaya bildirin",
                        };
                    case 262145:
                        return new DnpResult()
                        {
                            Success = false,
                            Code = 0x00040001.ToString(),
                            Status = "DS-RX1 Voltaj hatası",
                            Message = "Lütfen danışmaya bildirin",
                        };
                    case 262146:
                        return new DnpResult()
                        {
                            Success = false,
                            Code = 0x00040002.ToString(),
                            Status = "Head Position Error",
                            Message = "Lütfen danışmaya bildirin",
                        };
                    case 262148:
                        return new DnpResult()
                        {
                            Success = false,
                            Code = 0x00040004.ToString(),
                            Status = "DS-RX1 Fan kapama hatası",
                            Message = "Lütfen danışmaya bildirin",
                        };
                    case 262152:
                        return new DnpResult()
                        {
                            Success = false,
                            Code = 0x00040008.ToString(),
                            Status = "DS-RX1 Kesici hatası",
                            Message = "Lütfen danışmaya bildirin"
                        }
                    ;
                    case 262160:
                        return new DnpResult()
                        {
                            Success = false,
                            Code = 0x00040010.ToString(),
                            Status = "Pinch Roller Error",
                            Message = "Lütfen danışmaya bildirin",
                        };
                    case 262176:
                        return new DnpResult()
                        {
                            Success = false,
                            Code = 0x00040020.ToString(),
                            Status = "Illegal Head Temperature",
                            Message = "Lütfen danışmaya bildirin",
                        };
                    case 262208:
                        return new DnpResult()
                        {
                            Success = false,
                            Code = 0x00040040.ToString(),
                            Status = "DS-RX1 Hatalı medya sıcaklığı",
                            Message = "Lütfen danışmaya bildirin",
                        };
                    case 262272:
                        return new DnpResult()
                        {
                            Success = false,
                            Code = 0x00040080.ToString(),
                            Status = "DS-RX1 Şerit Gerginlik Hatası",
                            Message = "Lütfen danışmaya bildirin"
                        }
                    ;
                    case 262400:
                        return new DnpResult()
                        {
                            Success = false,
                            Code = 0x00040100.ToString(),
                            Status = "DS-RX1 RFID hatası",
                            Message = "Lütfen danışmaya bildirin",
                        };
                    case 262656:
                        return new DnpResult()
                        {
                            Success = false,
                            Code = 0x00040200.ToString(),
                            Status = "Illegal Motor Temperature",
                            Message = "Lütfen danışmaya bildirin",
                        };
                    // Matching is exact, so an unlisted code, or one that combines two listed
                    // values, lands here and keeps its raw decimal text in Code.
                    default:
                        return new DnpResult()
                        {
                            Success = false,
                            Code = code.ToString(),
                            Status = "Unknown Error",
                            Message = "An unknown error occurred. Please consult with support."
                        };
                }

            }
            catch (Exception e)
            {
                // Any exception from PortManager or CyStat ends here; Code and Status hold the
                // literal "None", unlike the status failures, which hold a number.
                return new DnpResult()
                {
                    Success = false,
                    Code = "None",
                    Status = "None",
                    Message = "Dnp Printer Hata: " + e.Message,
                };
            }
        }
        /// <summary>
        /// Prints through the system's default printer, since PrinterName is never set; the DS-RX1
        /// port found by Check is used only for the cutter setting.
        /// </summary>
        public static DnpResult Print(string path, int count, bool cut)
        {
            try
            {
                PrintDocument pd = new PrintDocument();
                pd.PrinterSettings.DefaultPageSettings.Landscape = true;
                pd.DefaultPageSettings.Landscape = true;
                // Cutter mode is 120 when cut is true and 0 otherwise; either way the call goes to
                // DnpPort, which is still -1 if Check never found the printer.
                if (cut)
                    CyStat.SetCutterMode(DnpPort, 120);
                else
                    CyStat.SetCutterMode(DnpPort, 0);

                // The handler runs inside pd.Print() and never sets HasMorePages, so each document
                // prints one page. The file is opened only at that point, so a missing or invalid
                // path throws from pd.Print() and is caught below.
                pd.PrintPage += (object sender, PrintPageEventArgs args) =>
                {
                    using (var localImage = new Bitmap(path))
                    {
                        // The copy gets a 300 DPI resolution, and DrawImage at (0,0) sizes it by
                        // that DPI, so a 3000-pixel-wide image spans 10 inches.
                        using (Bitmap bmp = new Bitmap(localImage))
                        {
                            bmp.SetResolution(300, 300);
                            Point loc = new Point(0, 0);
                            args.Graphics.DrawImage(bmp, loc);
                        }
                    }
                };
                // Copies is a short, so Convert.ToInt16 throws OverflowException for a count above
                // 32767, and the Copies setter rejects negative values; either error is returned
                // as a failed result.
                pd.PrinterSettings.Copies = Convert.ToInt16(count);
                pd.Print();
                return new DnpResult
                {
                    Success = true,
                    Message = ""
                };
            }
            catch (Exception e)
            {
                // Message carries only the exception text, while Code and Status are left unset,
                // unlike the exception result in Check.
                return new DnpResult
                {
                    Success = false,
                    Message = "Dnp Printer Hata: " + e.Message
                };
            }
        }
    }
}
