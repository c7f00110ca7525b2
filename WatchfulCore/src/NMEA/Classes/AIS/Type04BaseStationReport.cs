/*
 * Decodes an AIS base station report from its bit string into AisType04Data and a received event.
 * It reads the same MMSI field as the position parsers, but takes the coordinates at offsets 79
 * and 107 and the 6-bit value at 72 for the date. An invalid position or MMSI returns null.
 * Exceptions, including those from a stream under 134 bits, are logged and return null.
 */
using Microsoft.Extensions.Logging;
using WatchfulCore.EventHubs.DataStreamEvents.AIS.EventTypes;
using WatchfulCore.NMEA.Classes.AIS.DataTypes;
using System;
using WatchfulModels.Utilities;

namespace WatchfulCore.NMEA.Classes.AIS
{
    public class Type04BaseStationReport
    {
        public static AisType04DataReceivedEvent? Parse(string command, string bitStream, string sourceName, ILogger logger)
        {

            try
            {
                // Uses the same 1/10000-minute scaling as the other position reports.
                double longitude = NmeaParsingHelper.BinaryToSignedDouble(bitStream.Substring(79, 28))/600000;
                double latitude = NmeaParsingHelper.BinaryToSignedDouble(bitStream.Substring(107, 27))/600000;

                if(VesselHelper.ArePositionInvalid(longitude, latitude))
                {
                    return null;
                }

                uint mmsi = Convert.ToUInt32(bitStream.Substring(8, 30), 2);

                if (!VesselHelper.IsMmsiLengthValid(mmsi))
                {
                    return null;
                }

                var AisType04data = new AisType04Data()
                {
                    Command = command,
                    MessageType = Convert.ToUInt32(bitStream.Substring(0, 6), 2),
                    MMSI = mmsi,
                    Latitude = latitude,
                    Longitude = longitude,
                    DateTime = NmeaParsingHelper.FullDateFromSecondsUTC((int)Convert.ToUInt32(bitStream.Substring(72, 6), 2))
                };


                // The last argument is always false here, whatever the sentence command.
                return new AisType04DataReceivedEvent(sourceName, AisType04data, false);


            }
            catch (Exception ex)
            {
                logger.LogError(ex, $"[NMEA_PARSER_AIS][{sourceName}] Sentence: {bitStream} - Exception: {ex.Message}");
                return null;
            }
        }
    }
}
