/*
 * Decodes an AIS Class B position report into AisType18Data and a received event. The layout
 * matches the Class A parser, except that speed, coordinates, course, heading and time each sit
 * four bits earlier, so the stream needs at least 139 bits. Position is validated before MMSI, and
 * each failure returns null; exceptions are logged and also give null.
 */
using Microsoft.Extensions.Logging;
using WatchfulCore.EventHubs.DataStreamEvents.AIS.EventTypes;
using WatchfulCore.NMEA.Classes.AIS.DataTypes;
using System;
using WatchfulModels.Utilities;

namespace WatchfulCore.NMEA.Classes.AIS
{
    public class Type18StandardClassBPositionReport
    {
        public static AisType18DataReceivedEvent? Parse(string command,string bitStream, string sourceName, ILogger logger)
        {

            try
            {
                // Dividing by 600000 turns 1/10000-minute units into degrees, so a raw -1200000
                // gives -2.0.
                double longitude = NmeaParsingHelper.BinaryToSignedDouble(bitStream.Substring(57, 28))/600000;
                double latitude = NmeaParsingHelper.BinaryToSignedDouble(bitStream.Substring(85, 27)) / 600000;

                if(VesselHelper.ArePositionInvalid(longitude, latitude))
                {
                    return null;
                }
                
                uint mmsi = Convert.ToUInt32(bitStream.Substring(8, 30), 2);

                if(!VesselHelper.IsMmsiLengthValid(mmsi))
                {
                    return null;
                }

                double speedOverGround = (double)Convert.ToUInt32(bitStream.Substring(46, 10),2) / 10;
                // A raw 1023 means no speed is available, and it is kept as 0 rather than 102.3.
                if(speedOverGround==102.3)
                {
                    speedOverGround = 0;
                }

                var AisType18data = new AisType18Data()
                {
                    Command= command,
                    MessageType = Convert.ToUInt32(bitStream.Substring(0, 6), 2),
                    MMSI = mmsi,                    
                    Latitude= latitude,
                    Longitude= longitude,
                    SpeedOverGround=speedOverGround,
                    CourseOverGround = (double)Convert.ToUInt32(bitStream.Substring(112, 12), 2) / 10,
                    TrueHeading= Convert.ToUInt32(bitStream.Substring(124, 9), 2),
                    DateTime= NmeaParsingHelper.FullDateFromSecondsUTC((int)Convert.ToUInt32(bitStream.Substring(133, 6), 2))
                };


                // The flag is true only when the command is VDO.
                return new AisType18DataReceivedEvent(sourceName, AisType18data, command=="VDO");


            }
            catch (Exception ex)
            {
                // Logs the raw bit string so that a failing sentence can be reproduced.
                logger.LogError(ex,$"[NMEA_PARSER_AIS][{sourceName}] Sentence: {bitStream} - Exception: {ex.Message}");
                return null;
            }
        }
    }
}
