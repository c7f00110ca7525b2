/*
 * Builds, once during type initialization, a table giving every AIS ship-and-cargo code from 0 to
 * 99 a name: single codes are listed, then loops fill whole ranges.
 */
using System.Collections.Generic;

namespace WatchfulModels.Utilities
{
    /// <summary>
    /// AIS "type of ship and cargo" codes (ITU-R M.1371, message 5 and 19/24), keyed by the raw code.
    /// </summary>
    public static class ShipTypesDictionary
    {
        private static Dictionary<int, string> BuildShipTypes()
        {
            // The collection initializer calls Add, so a repeated key here would throw during type
            // initialization, while the loops below assign through the indexer and would overwrite
            // without complaint.
            var types = new Dictionary<int, string>()
            {
                {0, "Not available"},
                {30, "Fishing"},
                {31, "Towing"},
                {32, "Towing, length over 200m or breadth over 25m"},
                {33, "Dredging or underwater operations"},
                {34, "Diving operations"},
                {35, "Military operations"},
                {36, "Sailing"},
                {37, "Pleasure craft"},
                {50, "Pilot vessel"},
                {51, "Search and rescue vessel"},
                {52, "Tug"},
                {53, "Port tender"},
                {54, "Anti-pollution equipment"},
                {55, "Law enforcement"},
                {58, "Medical transport"},
                {59, "Noncombatant ship"},
            };
            // The ranges filled here and the single codes above do not overlap, and together they
            // cover 0 to 99 exactly once.
            for (int code = 1; code <= 19; code++) types[code] = "Reserved";
            for (int code = 20; code <= 29; code++) types[code] = "Wing in ground";
            for (int code = 38; code <= 39; code++) types[code] = "Reserved";
            for (int code = 40; code <= 49; code++) types[code] = "High speed craft";
            for (int code = 56; code <= 57; code++) types[code] = "Local vessel";
            for (int code = 60; code <= 69; code++) types[code] = "Passenger";
            for (int code = 70; code <= 79; code++) types[code] = "Cargo";
            for (int code = 80; code <= 89; code++) types[code] = "Tanker";
            for (int code = 90; code <= 99; code++) types[code] = "Other type";
            return types;
        }

        /// <summary>
        /// Codes below 0 or above 99 have no entry, and the indexer throws KeyNotFoundException for
        /// them, so use TryGetValue for received values. For example, 74 gives "Cargo" and 100 has
        /// no entry.
        /// </summary>
        public static Dictionary<int, string> ShipTypes = BuildShipTypes();
    }
}
