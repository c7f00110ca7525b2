/*
 * Decodes an extended Class B report from a bit string into an event with position, motion, name,
 * ship type and dimensions. Position is decoded and validated first, then the MMSI, then speed is
 * normalised, and only then are the remaining fields sliced at fixed offsets into one record.
 * There is no length check, so a short bit string fails on the first Substring past its end, and
 * the catch logs it and returns null.
 */
using Microsoft.Extensions.Logging;
using WatchfulCore.EventHubs.DataStreamEvents.AIS.EventTypes;
using WatchfulCore.NMEA.Classes.AIS.DataTypes;
using System;
using WatchfulModels.Utilities;

namespace WatchfulCore.NMEA.Classes.AIS
{
    public class Type19ExtendedClassBEquipmentPositionReport
    {
        /// <summary>
        /// Decodes an extended Class B report, which carries position plus name, type and size.
        /// </summary>
        public static AisType19DataReceivedEvent? Parse(string command, string bitStream, string sourceName, ILogger logger)
        {

            try
            {
                // Same offsets and 600000 scaling as type 18.
                double longitude = NmeaParsingHelper.BinaryToSignedDouble(bitStream.Substring(57, 28))/600000;
                double latitude = NmeaParsingHelper.BinaryToSignedDouble(bitStream.Substring(85, 27)) / 600000;

                // Position is checked first; failures are dropped without logging.
                if(VesselHelper.ArePositionInvalid(longitude, latitude))
                {
                    return null;
                }
                
                uint mmsi = Convert.ToUInt32(bitStream.Substring(8, 30), 2);

                if(!VesselHelper.IsMmsiLengthValid(mmsi))
                {
                    return null;
                }

                // Raw 1023 (102.3 knots) means not available and is published as 0.
                double speedOverGround = (double)Convert.ToUInt32(bitStream.Substring(46, 10), 2) / 10;
                // The exact comparison holds because 1023 divided by 10 rounds to the same double
                // as the literal 102.3; other raw values, such as 1022 giving 102.2, are kept as
                // they are.
                if (speedOverGround == 102.3)
                {
                    speedOverGround = 0;
                }

                // Course is divided by 10, so raw 2705 gives 270.5, while heading stays the raw
                // 9-bit count. The name comes from bits 143 to 262, and the 6-bit second from bits
                // 133 to 138 is handed to FullDateFromSecondsUTC to build a full date.
                var AisType19data = new AisType19Data()
                {
                    Command= command,
                    MessageType = Convert.ToUInt32(bitStream.Substring(0, 6), 2),
                    MMSI = mmsi,                    
                    Latitude= latitude,
                    Longitude= longitude,
                    SpeedOverGround = speedOverGround,
                    CourseOverGround = (double)Convert.ToUInt32(bitStream.Substring(112, 12), 2) / 10,
                    TrueHeading = Convert.ToUInt32(bitStream.Substring(124, 9), 2),
                    Name = NmeaParsingHelper.BinaryToString(bitStream.Substring(143, 120)).Trim(),
                    ShipType = Convert.ToInt32(bitStream.Substring(263, 8), 2),
                    DimensionToBow = Convert.ToUInt32(bitStream.Substring(271, 9), 2),
                    DimensionToStern = Convert.ToUInt32(bitStream.Substring(280, 9), 2),
                    DimensionToPort = Convert.ToUInt32(bitStream.Substring(289, 6), 2),
                    DimensionToStarboard = Convert.ToUInt32(bitStream.Substring(295, 6), 2),
                    DateTime= NmeaParsingHelper.FullDateFromSecondsUTC((int)Convert.ToUInt32(bitStream.Substring(133, 6), 2))
                };


                // Always false here, whatever the command.
                return new AisType19DataReceivedEvent(sourceName, AisType19data, false);


            }
            catch (Exception ex)
            {
                logger.LogError(ex, $"[NMEA_PARSER_AIS][{sourceName}] Sentence: {bitStream} - Exception: {ex.Message}");
                return null;
            }
        }
    }
}
