// Stand-in for the DNP DS-RX1 printer's status library (CyStat, PortManager). The printer is found
// among the installed printers (a CUPS queue named DS-RX1, see start-printer.sh); its status and
// media counter come from the variables DNP_STATUS (decimal or 0x hex; unset: 0x00010001, idle)
// and DNP_MEDIA_COUNTER (unset: 0).
using System;
using System.Drawing.Printing;
using System.Globalization;

public static class PortManager
{
    /// <summary>The name of the installed printer whose name contains the given one, or null.</summary>
    public static string GetPortName(ref string name)
    {
        foreach (string printer in PrinterSettings.InstalledPrinters)
        {
            if (printer.Contains(name))
                return printer;
        }
        return null;
    }
}

public static class CyStat
{
    /// <summary>The printer's index among the installed printers, -1 when it is not installed.</summary>
    public static int PortInitialize(string printerName)
    {
        var index = 0;
        foreach (string printer in PrinterSettings.InstalledPrinters)
        {
            if (printer == printerName)
                return index;
            index++;
        }
        return -1;
    }

    public static int GetStatus(int port) => Read("DNP_STATUS", 0x00010001);

    public static int GetMediaCounter(int port) => Read("DNP_MEDIA_COUNTER", 0);

    public static int SetCutterMode(int port, int mode)
    {
        if (port < 0)
            return -1;
        Console.WriteLine($"DS-RX1 port {port}: cutter mode {mode}");
        return 0;
    }

    private static int Read(string variable, int unset)
    {
        var value = Environment.GetEnvironmentVariable(variable);
        if (string.IsNullOrEmpty(value))
            return unset;
        return value.StartsWith("0x", StringComparison.OrdinalIgnoreCase)
            ? int.Parse(value.Substring(2), NumberStyles.HexNumber)
            : int.Parse(value);
    }
}
