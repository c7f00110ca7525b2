using Microsoft.Extensions.Logging;
using System.Globalization;
using WatchfulCore.EventHubs.DataStreamEvents.GPS.EventTypes;
using WatchfulCore.NMEA.Classes.GPS.DataTypes;
using WatchfulModels.Utilities;

namespace WatchfulCore.NMEA.Classes.GPS
{
    public class GLL
    {
        /// <summary>
        /// Turns a GLL position sentence into a GPS event; status V means the data is not valid.
        /// Returns null on any failure after logging it, like the other parsers.
        /// </summary>
        public static GLLDataReceivedEvent? Parse(string command, string[] data, string sourceName, ILogger logger)
        {
            try
            {
                if (data.Length > 6 && data[6] == "V")
                    return null;

                var gpsData = new GLLData()
                {
                    MessageType = 102,
                    Command = command,
                    Latitude = Geographic.GPSlatitude(data[1], data[2]),
                    Longitude = Geographic.GPSlongitude(data[3], data[4]),
                    DateTime = DateTime.UtcNow
                };

                return new GLLDataReceivedEvent(sourceName, gpsData);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, $"[NMEA_PARSER_GLL][{sourceName}] Sentence: {string.Join(",", data)} - Exception: {ex.Message}");
                return null;
            }
        }
    }
}
