/*
 * Decodes an AIS static data report, which arrives in separate parts, into one of two event types
 * chosen by the 2-bit part number. Part 0 yields the vessel name; any other part number yields
 * ship type and hull dimensions. Unlike the position parsers, there is no coordinate check, only
 * the MMSI check. The timestamp is the current UTC clock, because no time field is read.
 */
using Microsoft.Extensions.Logging;
using WatchfulCore.EventHubs.DataStreamEvents.AIS.EventTypes;
using WatchfulCore.NMEA.Classes.AIS.DataTypes;
using System;
using System.Numerics;
using WatchfulModels.Utilities;

namespace WatchfulCore.NMEA.Classes.AIS
{
    public class Type24StaticDataReport
    {
        public static AisType24DataReceivedEvent? Parse(string command, string bitStream, string sourceName, ILogger logger)
        {

            try
            {              
                uint mmsi = Convert.ToUInt32(bitStream.Substring(8, 30), 2);

                if (!VesselHelper.IsMmsiLengthValid(mmsi))
                {
                    return null;
                }

                // Two bits at offset 38: 0 selects the name branch, while 1, 2 and 3 all take the
                // dimensions branch.
                uint partNumber = Convert.ToUInt32(bitStream.Substring(38,2),2);

                AisType24DataReceivedEvent message=null;

                if (partNumber==0)
                {
                    // The name is 120 bits from offset 40, decoded by the helper and trimmed of
                    // surrounding spaces; this branch needs at least 160 bits.
                    var AisType24Part0data = new AisType24Part0Data()
                    {
                        Command = command,
                        MessageType = Convert.ToUInt32(bitStream.Substring(0, 6), 2),
                        MMSI = mmsi,                                            
                        Name = NmeaParsingHelper.BinaryToString(bitStream.Substring(40, 120)).Trim(),
                        DateTime = DateTime.UtcNow
                    };

                    message = new AisType24Part0DataReceivedEvent(sourceName, AisType24Part0data, false);
                }
                else
                {
                    // Needs at least 162 bits. The dimensions are 9, 9, 6 and 6 bits wide, so bow
                    // and stern reach 511 and port and starboard reach 63.
                    var AisType24Part1data = new AisType24Part1Data()
                    {
                        Command = command,
                        MessageType = Convert.ToUInt32(bitStream.Substring(0, 6), 2),
                        MMSI = mmsi,
                        ShipType = Convert.ToInt32(bitStream.Substring(40, 8), 2),
                        DimensionToBow = Convert.ToUInt32(bitStream.Substring(132, 9), 2),
                        DimensionToStern = Convert.ToUInt32(bitStream.Substring(141, 9), 2),
                        DimensionToPort = Convert.ToUInt32(bitStream.Substring(150, 6), 2),
                        DimensionToStarboard = Convert.ToUInt32(bitStream.Substring(156, 6), 2),
                        DateTime = DateTime.UtcNow
                    };

                    message = new AisType24Part1DataReceivedEvent(sourceName, AisType24Part1data, false);
                }
              

            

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
