/*
 * Parses an HDT heading sentence into CompassData, stamped with the fixed MessageType 103 and the
 * current UTC time, and wraps it in a received event. Any parse failure is logged and returns
 * null.
 */
using Microsoft.Extensions.Logging;
using WatchfulCore.EventHubs.DataStreamEvents;
using WatchfulCore.NMEA.Classes.Compass.DataTypes;
using System;
using System.Globalization;

namespace WatchfulCore.NMEA.Classes.Compass
{
    public class HDT
    {
        public static CompassDataReceivedEvent? Parse(string command, string[] buffer,string sourceName,ILogger logger)
        {

            try
            {
                // Converting the double rounds to the nearest whole degree with ties to even:
                // "235.6" gives 236 and "234.5" gives 234. A negative value overflows and is
                // caught below.
                uint trueHeading = Convert.ToUInt32(double.Parse(buffer[1], CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);


                var compassData = new CompassData()
                {
                    MessageType=103,
                    Command=command,
                    TrueHeading = trueHeading,
                    DateTime=DateTime.UtcNow
                };


                var message = new CompassDataReceivedEvent(sourceName, compassData);

              
                return message;
            }
            catch (Exception ex)
            {
                logger.LogError(ex,$"[NMEA_PARSER_HDT][{sourceName}] Sentence: {string.Join(",", buffer)} - Exception: {ex.Message}");
                return null;
            }
        }
    }
}
