using System.Collections.Concurrent;
using System.Text;
using Microsoft.Extensions.Logging;
using WatchfulCore.EventHubs.DataStreamEvents;
using WatchfulCore.NMEA.Classes.AIS;
using WatchfulCore.NMEA.Classes.ARPA;
using WatchfulCore.NMEA.Classes.Compass;
using WatchfulCore.NMEA.Classes.GPS;

namespace WatchfulCore.NMEA
{
    /// <summary>
    /// Hands each sentence to the parser of its kind and returns the event to publish, or null
    /// for a sentence nothing reads.
    /// </summary>
    public static class NmeaObject
    {
        /// <summary>
        /// Payloads of multi-part AIS messages waiting for their last part, by connection, sentence
        /// and sequence id.
        /// </summary>
        private static readonly ConcurrentDictionary<string, string[]> aisFragments = new();

        /// <summary>
        /// The sentence is taken to have passed its checksum. Its fields are read without the
        /// leading '$' or '!' and the checksum; the command is the sentence id after the two
        /// letter talker, e.g. "VDM" or "GGA".
        /// </summary>
        public static DataStreamDataReceivedEvent? Parse(string sentence, string connection, ILogger logger)
        {
            try
            {
                var star = sentence.LastIndexOf('*');
                var fields = sentence.Substring(1, (star < 0 ? sentence.Length : star) - 1).Split(',');
                if (fields[0].Length < 5)
                    return null;

                var command = fields[0].Substring(fields[0].Length - 3);
                return command switch
                {
                    "VDM" or "VDO" => ParseAis(command, fields, connection, logger),
                    "TTM" => TTM.Parse(command, fields, connection, logger),
                    "TLL" => TLL.Parse(command, fields, connection, logger),
                    "HDT" => HDT.Parse(command, fields, connection, logger),
                    "GGA" => GGA.Parse(command, fields, connection, logger),
                    "RMC" => RMC.Parse(command, fields, connection, logger),
                    "GLL" => GLL.Parse(command, fields, connection, logger),
                    _ => null
                };
            }
            catch (Exception ex)
            {
                logger.LogError(ex, $"[NMEA_PARSER][{connection}] Sentence: {sentence} - Exception: {ex.Message}");
                return null;
            }
        }

        /// <summary>
        /// Joins the parts of a multi-part message, then parses it by the message type in its first
        /// six bits. VDO sentences report the own vessel.
        /// </summary>
        private static DataStreamDataReceivedEvent? ParseAis(string command, string[] fields, string connection, ILogger logger)
        {
            var count = int.Parse(fields[1]);
            var number = int.Parse(fields[2]);
            var payload = fields[5];

            if (count > 1)
            {
                var key = $"{connection}|{command}|{fields[3]}";
                var parts = number == 1 ? new string[count] : aisFragments.GetValueOrDefault(key);
                // A part without the ones before it is dropped.
                if (parts == null || parts.Length != count || (number > 1 && parts[number - 2] == null))
                    return null;

                parts[number - 1] = payload;
                if (number < count)
                {
                    aisFragments[key] = parts;
                    return null;
                }
                aisFragments.TryRemove(key, out _);
                payload = string.Concat(parts);
            }

            var bitStream = ToBitStream(payload);
            return Convert.ToUInt32(bitStream.Substring(0, 6), 2) switch
            {
                1 or 2 or 3 => Type01PositionReportClassA.Parse(command, bitStream, connection, logger),
                4 => Type04BaseStationReport.Parse(command, bitStream, connection, logger),
                5 => Type05StaticAndVoyageRelatedData.Parse(command, bitStream, connection, logger),
                18 => Type18StandardClassBPositionReport.Parse(command, bitStream, connection, logger),
                19 => Type19ExtendedClassBEquipmentPositionReport.Parse(command, bitStream, connection, logger),
                21 => Type21AidToNavigationReport.Parse(command, bitStream, connection, logger),
                24 => Type24StaticDataReport.Parse(command, bitStream, connection, logger),
                _ => null
            };
        }

        /// <summary>
        /// Each armoured character carries six bits: '0' is 0, 'W' is 39, '`' is 40 and 'w' is 63.
        /// </summary>
        private static string ToBitStream(string payload)
        {
            var bits = new StringBuilder(payload.Length * 6);
            foreach (var c in payload)
            {
                var value = c - 48;
                if (value > 40)
                    value -= 8;
                bits.Append(Convert.ToString(value, 2).PadLeft(6, '0'));
            }
            return bits.ToString();
        }
    }
}
