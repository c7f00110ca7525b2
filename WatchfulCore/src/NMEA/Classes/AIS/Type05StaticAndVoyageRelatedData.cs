/*
 * Decodes a static and voyage data message from a bit string of 0 and 1 characters into an event
 * carrying MMSI, name, ship type and dimensions. The length gate runs first, then the MMSI check,
 * then each field is sliced at a fixed offset and the record is wrapped in an event flagged for
 * VDO sentences. A format failure is caught, logged with the bit string and turned into null.
 */
using Microsoft.Extensions.Logging;
using WatchfulCore.EventHubs.DataStreamEvents.AIS.EventTypes;
using WatchfulCore.NMEA.Classes.AIS.DataTypes;
using System;
using WatchfulModels.Utilities;

namespace WatchfulCore.NMEA.Classes.AIS
{
    public class Type05StaticAndVoyageRelatedData
    {
        /// <summary>
        /// Decodes static and voyage data; there is no position, so only the MMSI is checked.
        /// </summary>
        public static AisType05DataReceivedEvent? Parse(string command, string bitStream, string sourceName, ILogger logger)
        {

            try
            {
                // Bit strings under 420 bits return null without being logged.
                if (bitStream.Length >= 420)
                {
                    // Bits 8 to 37 are read as a base-2 number; any character other than 0 or 1
                    // makes Convert throw, which lands in the catch below.
                    uint mmsi = Convert.ToUInt32(bitStream.Substring(8, 30), 2);

                    if(!VesselHelper.IsMmsiLengthValid(mmsi))
                    {
                        return null;
                    }

                    // The 420-bit gate covers every slice here, the last of which ends at bit 269.
                    // DateTime is the moment of decoding, since no timestamp is read from the
                    // bits.
                    var AisType05data = new AisType05Data()
                    {
                        Command = command,
                        MessageType = Convert.ToUInt32(bitStream.Substring(0, 6), 2),
                        MMSI = mmsi,
                        Name = NmeaParsingHelper.BinaryToString(bitStream.Substring(112, 120)).Trim(),
                        ShipType = Convert.ToInt32(bitStream.Substring(232, 8), 2),
                        DimensionToBow = Convert.ToUInt32(bitStream.Substring(240, 9), 2),
                        DimensionToStern = Convert.ToUInt32(bitStream.Substring(249, 9), 2),
                        DimensionToPort = Convert.ToUInt32(bitStream.Substring(258, 6), 2),
                        DimensionToStarboard = Convert.ToUInt32(bitStream.Substring(264, 6), 2),
                        DateTime = DateTime.UtcNow
                    };


                    return new AisType05DataReceivedEvent(sourceName, AisType05data, command == "VDO");
                }


                return null;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, $"[NMEA_PARSER_AIS][{sourceName}] Sentence: {bitStream} - Exception: {ex.Message}");
                return null;
            }
        }
    }
}
