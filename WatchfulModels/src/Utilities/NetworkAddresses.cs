/*
 * Parses "address:port" and "portName:baudRate" strings into an IPEndPoint and a
 * SerialPortConnection. Both methods split on ':' and throw FormatException unless there are
 * exactly two parts. The serial parser also checks the rate against BaudRates before building the
 * connection.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Net;
using WatchfulModels.Connections;

namespace WatchfulModels.Utilities
{
    public static class NetworkAddresses
    {
        /// <summary>
        /// Creates an IP Endpoint from combined IP v4 address/port string.
        /// </summary>
        /// <remarks>
        /// https://en.wikipedia.org/wiki/Reserved_IP_addresses
        /// </remarks>
        public static IPEndPoint CreateIPEndPoint(string endPoint)
        {
            string[] ep = endPoint.Split(':');
            // An IPv6 address contains colons of its own, so it fails this two-part check.
            if (ep.Length != 2)
            {
                throw new System.FormatException("Invalid endpoint format");
            }
            if (!IPAddress.TryParse(ep[0], out IPAddress? ip))
            {
                throw new System.FormatException("Invalid Ip Address.");
            }
            // NumberStyles.None accepts digits only, so signs, spaces and separators fail. The
            // port range is not checked at this point, and IPEndPoint throws
            // ArgumentOutOfRangeException for a port above 65535.
            if (!int.TryParse(ep[1], NumberStyles.None,
                    NumberFormatInfo.CurrentInfo, out int port))
            {
                throw new System.FormatException("Invalid Port Number");
            }
            return new IPEndPoint(ip, port);
        }

        /// <summary>
        /// Creates a Serial Port Connection from combined Serial Port/ BaudRate string.
        /// </summary>
        /// <remarks>
        /// https://docs.microsoft.com/en-us/dotnet/api/system.io.ports.serialport.baudrate
        /// https://docs.microsoft.com/en-us/dotnet/api/system.io.ports.serialport.portname
        /// </remarks>
        public static SerialPortConnection? CreateSerialPortConnection(string endPoint)
        {
            var ep = endPoint.Split(':');
            if (ep.Length != 2)
            {
                throw new System.FormatException("Invalid endpoint format");
            }
            // The rate must parse as digits and also match a BaudRates entry exactly as text, so
            // "09600" parses but is rejected. Example: "COM3:9600" gives the port name "COM3" and
            // rate 9600.
            if (!int.TryParse(ep[1], NumberStyles.None,
                    NumberFormatInfo.CurrentInfo, out int port) || !BaudRates.Contains(ep[1]))
            {
                throw new System.FormatException("Invalid BaudRate");
            }
            return new SerialPortConnection(ep[0], port);
        }

        /// <summary>
        /// Lists the accepted serial rates as text, from 150 to 921600, in a read-only collection.
        /// </summary>
        public static ReadOnlyCollection<string> BaudRates { get; } = new(new List<string>() { "150", "300", "600", "1200", "2400", "4800", "9600", "19200", "38400", "57600", "115200", "230400", "460800", "921600" });
    }
}
