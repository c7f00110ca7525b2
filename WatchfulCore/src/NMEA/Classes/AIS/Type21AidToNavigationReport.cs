/*
 * Decodes an aid-to-navigation report from a bit string into an event with position, name and
 * dimensions. Position is checked before the MMSI, and either failing returns null with no log
 * entry; only exceptions, such as a Substring past the end of a short bit string, are logged. No
 * speed, course or heading is read, and the event's third argument is fixed.
 */
using Microsoft.Extensions.Logging;
using WatchfulCore.EventHubs.DataStreamEvents.AIS.EventTypes;
using WatchfulCore.NMEA.Classes.AIS.DataTypes;
using System;
using WatchfulModels.Utilities;

namespace WatchfulCore.NMEA.Classes.AIS
{
    public class Type21AidToNavigationReport
    {
        /// <summary>
        /// Decodes an aid-to-navigation report; its name precedes the position in the bit string.
        /// </summary>
        public static AisType21DataReceivedEvent? Parse(string command, string bitStream, string sourceName, ILogger logger)
        {

            try
            {                
                // Position starts at bit 164, after the 120-bit name and type field; scaled by
                // 600000 to degrees.
                double longitude = NmeaParsingHelper.BinaryToSignedDouble(bitStream.Substring(164, 28))/600000;
                double latitude = NmeaParsingHelper.BinaryToSignedDouble(bitStream.Substring(192, 27)) / 600000;

                // Invalid positions are dropped silently.
                if(VesselHelper.ArePositionInvalid(longitude, latitude))
                {
                    return null;
                }
                
                uint mmsi = Convert.ToUInt32(bitStream.Substring(8, 30), 2);

                if(!VesselHelper.IsMmsiLengthValid(mmsi))
                {
                    return null;
                }

                // The name is taken from bits 43 to 162, before the position, and the dimensions
                // follow latitude from bit 219. The timestamp second is read from bits 253 to 258,
                // so a bit string of at least 219 bits but under 259 passes the position and MMSI
                // checks and then throws here.
                var AisType21data = new AisType21Data()
                {
                    Command=command,
                    MMSI = mmsi,
                    Latitude=latitude,
                    Longitude=longitude,
                    MessageType = Convert.ToUInt32(bitStream.Substring(0, 6), 2),
                    Name = NmeaParsingHelper.BinaryToString(bitStream.Substring(43, 120)).Trim(),
                    DimensionToBow = Convert.ToUInt32(bitStream.Substring(219, 9), 2),
                    DimensionToStern = Convert.ToUInt32(bitStream.Substring(228, 9), 2),
                    DimensionToPort = Convert.ToUInt32(bitStream.Substring(237, 6), 2),
                    DimensionToStarboard = Convert.ToUInt32(bitStream.Substring(243, 6), 2),
                    DateTime= NmeaParsingHelper.FullDateFromSecondsUTC((int)Convert.ToUInt32(bitStream.Substring(253, 6), 2))
                };


                // The own-vessel flag is always false for this type.
                return new AisType21DataReceivedEvent(sourceName, AisType21data, false);


            }
            catch (Exception ex)
            {
                // The whole bit string goes into the log entry, so the failing message can be read
                // back from the log alone.
                logger.LogError(ex, $"[NMEA_PARSER_AIS][{sourceName}] Sentence: {bitStream} - Exception: {ex.Message}");
                return null;
            }
        }

}
}
