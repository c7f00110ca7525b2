using Microsoft.Extensions.Logging;
using System.Globalization;
using WatchfulCore.EventHubs.DataStreamEvents.GPS.EventTypes;
using WatchfulCore.NMEA.Classes.GPS.DataTypes;
using WatchfulModels.Utilities;

namespace WatchfulCore.NMEA.Classes.GPS
{
    public class GGA
    {
        /// <summary>
        /// Turns a GGA fix sentence into a GPS event; fix quality 0 means no fix.
        /// Returns null on any failure after logging it, like the other parsers.
        /// </summary>
        public static GgaDataReceivedEvent? Parse(string command, string[] data, string sourceName, ILogger logger)
        {
            try
            {
                if (data[6] == "0")
                    return null;

                var gpsData = new GgaData()
                {
                    MessageType = 100,
                    Command = command,
                    Latitude = Geographic.GPSlatitude(data[2], data[3]),
                    Longitude = Geographic.GPSlongitude(data[4], data[5]),
                    DateTime = DateTime.UtcNow
                };

                return new GgaDataReceivedEvent(sourceName, gpsData);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, $"[NMEA_PARSER_GGA][{sourceName}] Sentence: {string.Join(",", data)} - Exception: {ex.Message}");
                return null;
            }
        }
    }
}
