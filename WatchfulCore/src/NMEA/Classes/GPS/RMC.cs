using Microsoft.Extensions.Logging;
using System.Globalization;
using WatchfulCore.EventHubs.DataStreamEvents.GPS.EventTypes;
using WatchfulCore.NMEA.Classes.GPS.DataTypes;
using WatchfulModels.Utilities;

namespace WatchfulCore.NMEA.Classes.GPS
{
    public class RMC
    {
        /// <summary>
        /// Turns an RMC sentence into a GPS event; status V means the receiver has no fix.
        /// Returns null on any failure after logging it, like the other parsers.
        /// </summary>
        public static RmcDataReceivedEvent? Parse(string command, string[] data, string sourceName, ILogger logger)
        {
            try
            {
                if (data[2] == "V")
                    return null;

                var gpsData = new RmcData()
                {
                    MessageType = 101,
                    Command = command,
                    Latitude = Geographic.GPSlatitude(data[3], data[4]),
                    Longitude = Geographic.GPSlongitude(data[5], data[6]),
                    SpeedOverGround = string.IsNullOrEmpty(data[7]) ? 0 : double.Parse(data[7], CultureInfo.InvariantCulture),
                    CourseOverGround = string.IsNullOrEmpty(data[8]) ? 0 : double.Parse(data[8], CultureInfo.InvariantCulture),
                    DateTime = DateTime.UtcNow
                };

                return new RmcDataReceivedEvent(sourceName, gpsData);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, $"[NMEA_PARSER_RMC][{sourceName}] Sentence: {string.Join(",", data)} - Exception: {ex.Message}");
                return null;
            }
        }
    }
}
