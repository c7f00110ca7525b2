/*
 * Turns a comma-split TLL sentence into a TLLArpaDataReceivedEvent, but only for tracked targets.
 * Fields are read by fixed index, coordinates go through the ARPA helpers, and the resulting
 * position must pass the vessel check. Missing or malformed fields throw; the exception is logged
 * with the rejoined sentence and the method returns null.
 */
using WatchfulCore.EventHubs.DataStreamEvents;
using WatchfulCore.NMEA.Classes.ARPA.DataTypes;
using System;
using Microsoft.Extensions.Logging;
using WatchfulModels.Utilities;

namespace WatchfulCore.NMEA.Classes.ARPA
{
    public class TLL
    {
        public static TLLArpaDataReceivedEvent? Parse(string command, string[] data,string sourceName, ILogger logger)
        {
            try
            {
                // data[8] is the target status; anything but "T" returns null without parsing the
                // other fields.
                if (data[8] == "T")
                {                    
                    var tllData = new TLLData()
                    {
                        Command = command,                       
                        TargetNumber = UInt32.Parse(data[1]),
                        Latitude=Geographic.ARPAlatitude(data[2],data[3]),
                        Longitude = Geographic.ARPAlongitude(data[4], data[5]),
                        Name = data[6]
                    };

                    // The check runs after parsing, so bad coordinates return null instead of an
                    // event.
                    if(VesselHelper.ArePositionInvalid(tllData.Longitude, tllData.Latitude))
                    {
                        return null;
                    }
                    
                    return new TLLArpaDataReceivedEvent(sourceName, tllData);
                }
                return null;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, $"[NMEA_PARSER_TLL][{sourceName}] Sentence: {string.Join(",", data)} - Exception: {ex.Message}");
                return null;
            }
        }
    }
}
