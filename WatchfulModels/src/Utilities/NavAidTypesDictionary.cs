/*
 * Maps the numeric aid-to-navigation type codes 0 to 31 to readable descriptions. The table is
 * built once when the class is initialised, and every caller reads the same dictionary instance
 * through NavaidTypes.
 */
using System.Collections.Generic;

namespace WatchfulModels.Utilities
{
    /// <summary>
    /// https://db.irbis-navi.ru/standard/iec_61162-1_ed5_0/AtoNReport/NavAIDType
    /// </summary>
    public static class NavAidTypesDictionary
    {
        /// <summary>
        /// Returns a new dictionary on each call, with keys running from 0 to 31 without gaps. A
        /// code outside that range is absent, so indexing it throws KeyNotFoundException while
        /// TryGetValue returns false.
        /// </summary>
        private static Dictionary<int, string> BuildNavAidTypes()
        {
            return new Dictionary<int, string>()
            {
                {0, "Default, Type of Aid to Navigation not specified"},
                {1, "Reference point"},
                {2, "RACON(radar transponder marking a navigation hazard" },
                {3, "Fixed structure off shore, such as oil platforms, wind farms" },
                {4, "Spare, Reserved for future use." },
                {5, "Light, without sectors" },
                {6, "Light, with sectors" },
                {7, "Leading Light Front" },
                {8, "Leading Light Rear" },
                {9, "Beacon, Cardinal N" },
                {10, "Beacon, Cardinal E" },
                {11, "Beacon, Cardinal S" },
                {12, "Beacon, Cardinal W" },
                {13, "Beacon, Port hand" },
                {14, "Beacon, Starboard hand" },
                {15, "Beacon, Preferred Channel port hand" },
                {16, "Beacon, Preferred Channel starboard hand" },
                {17, "Beacon, Isolated danger" },
                {18, "Beacon, Safe water" },
                {19, "Beacon, Special mark" },
                {20, "Cardinal Mark N" },
                {21, "Cardinal Mark E" },
                {22, "Cardinal Mark S" },
                {23, "Cardinal Mark W" },
                {24, "Port hand Mark" },
                {25, "Starboard hand Mark" },
                {26, "Preferred Channel Port hand" },
                {27, "Preferred Channel Starboard hand" },
                {28, "Isolated danger" },
                {29, "Safe Water" },
                {30, "Special Mark" },
                {31, "Light Vessel / LANBY / Rigs" },
            };
        }

        /// <summary>
        /// The field is public and not readonly, so any caller can change the shared dictionary or
        /// replace the reference.
        /// </summary>
        public static Dictionary<int, string> NavaidTypes = BuildNavAidTypes();
    }
}
