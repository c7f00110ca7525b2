/*
 * Decodes an AIS Class A position report from its bit string into AisType01Data wrapped in a
 * received event. Fields are read at fixed bit offsets. The position is checked first and the MMSI
 * second, and either check failing returns null. Any exception, such as Substring on a stream
 * shorter than 143 bits or a character that is not 0 or 1, is logged and also gives null.
 */
using Microsoft.Extensions.Logging;
using WatchfulCore.EventHubs.DataStreamEvents.AIS.EventTypes;
using WatchfulCore.NMEA.Classes.AIS.DataTypes;
using System;
using WatchfulModels.Utilities;

namespace WatchfulCore.NMEA.Classes.AIS
{
    public class Type01PositionReportClassA
    {
        public static AisType01DataReceivedEvent? Parse(string command,string bitStream, string sourceName, ILogger logger)
        {

            try
            {
                // Coordinates are counted in 1/10000 minute, so dividing by 600000 gives degrees:
                // a raw 6000000 becomes 10.0.
                double longitude = NmeaParsingHelper.BinaryToSignedDouble(bitStream.Substring(61, 28))/600000;
                double latitude = NmeaParsingHelper.BinaryToSignedDouble(bitStream.Substring(89, 27))/600000;
               
                if(VesselHelper.ArePositionInvalid(longitude, latitude))
                {
                    return null;
                }

                uint mmsi = Convert.ToUInt32(bitStream.Substring(8, 30), 2);

                if (!VesselHelper.IsMmsiLengthValid(mmsi))
                {
                    return null;
                }

                double speedOverGround = (double)Convert.ToUInt32(bitStream.Substring(50, 10), 2) / 10;
                // A raw 1023 (102.3 after scaling) marks speed as not available and is stored as
                // 0.
                if (speedOverGround == 102.3)
                {
                    speedOverGround = 0;
                }
              
                var AisType01data = new AisType01Data()
                {
                    Command= command,
                    MessageType = Convert.ToUInt32(bitStream.Substring(0, 6), 2),
                    MMSI = mmsi,
                    Latitude= latitude,
                    Longitude= longitude,
                    SpeedOverGround=speedOverGround,
                    CourseOverGround = (double)Convert.ToUInt32(bitStream.Substring(116, 12), 2) / 10,
                    TrueHeading= Convert.ToUInt32(bitStream.Substring(128, 9), 2),                    
                    DateTime= NmeaParsingHelper.FullDateFromSecondsUTC((int)Convert.ToUInt32(bitStream.Substring(137, 6), 2))
                };


                // The flag is true only for VDO, the NMEA own-vessel sentence; VDM gives false.
                var message= new AisType01DataReceivedEvent(sourceName, AisType01data, command=="VDO");

                return message;


            }
            catch (Exception ex)
            {
                logger.LogError(ex, $"[NMEA_PARSER_AIS][{sourceName}] Sentence: {bitStream} - Exception: {ex.Message}");
                return null;
            }
        }
    }
}
