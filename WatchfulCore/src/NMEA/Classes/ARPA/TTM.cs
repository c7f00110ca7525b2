/*
 * Builds a TTMArpaDataReceivedEvent from a comma-split TTM sentence when its status field marks
 * the target as tracked. Numeric fields are parsed with the invariant culture, so "2.5" reads as
 * 2.5 under any machine locale. There is no position check. An empty or malformed numeric field
 * throws, is logged and gives null.
 */
using WatchfulCore.EventHubs.DataStreamEvents;
using WatchfulCore.NMEA.Classes.ARPA.DataTypes;
using System;
using System.Globalization;
using Microsoft.Extensions.Logging;

namespace WatchfulCore.NMEA.Classes.ARPA
{
    public class TTM
    {
        public static TTMArpaDataReceivedEvent? Parse(string command,string[] data, string sourceName, ILogger logger)
        {
            try
            {
                // data[12] is the target status; any other status returns null.
                if (data[12] == "T")
                {
                    // For a data[1] of "7", Name becomes "ARPA Target 7". TargetStatus is always
                    // "T" because of the check above, and ReferenceTarget stays empty.
                    var ttmData = new TTMData()
                    {
                        Name = "ARPA Target " + data[1],
                        Command = command,
                        TargetNumber = UInt32.Parse(data[1]),
                        TargetDistance = double.Parse(data[2], CultureInfo.InvariantCulture),
                        BearingFromOwnVessel = double.Parse(data[3], CultureInfo.InvariantCulture),
                        TrueRelative = data[4],
                        SpeedOverGround = double.Parse(data[5], CultureInfo.InvariantCulture),
                        CourseOverGround = double.Parse(data[6], CultureInfo.InvariantCulture),
                        CourseUnits = data[7],
                        R_CPA = double.Parse(data[8], CultureInfo.InvariantCulture),
                        R_TCPA = double.Parse(data[9], CultureInfo.InvariantCulture),
                        Units = data[10],
                        TargetName = data[11],
                        TargetStatus= data[12]
                    };

                    return new TTMArpaDataReceivedEvent(sourceName, ttmData);
                }
                return null;
            }
            catch (Exception ex)
            {
                logger.LogError(ex,$"[NMEA_PARSER_TTM][{sourceName}] Sentence: {string.Join(",", data)} - Exception: {ex.Message}");
                return null;
            }
        }
    }
}
