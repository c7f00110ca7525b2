/*
 * Formats radar target sentences that describe another vessel as seen from the own vessel. TTM and
 * TLL both compute bearing and distance from own vessel to target through Geographic and store
 * them in shared private statics. TTM sends those with the target's course and speed and fixed
 * CPA, TCPA, status, UTC and acquisition defaults. TLL sends the target's position as
 * degrees-and-minutes text with its name and the current UTC time. Each ends with '*' and the
 * MakeChecksum result.
 */
using System.Globalization;
using WatchfulCore.DataInput.Stream.Simulator.Classes;
using WatchfulModels.Utilities;
using WatchfulModels;

namespace WatchfulCore.DataInput.Stream.Simulator.Classes
{
    public class RadarSimulator 
    {
        private static string TargetNumber { get; set; } = "01";
        private static double TargetDistance { get; set; } = 0.79; // 0.01 - 99.99
        private static double TargetBearing { get; set; } = 195.83; // 000 - 359.99
        private static string TargetBearingRelative { get; set; } = "T"; // R,T
        private static double TargetSpeed { get; set; } = 0.3; // 00.00 - 99.999 
        private static double TargetCourse { get; set; } = 340; // 000 - 359.999 
        private static string TargetCourseRelative { get; set; } = "T"; // R=Relative, T=True
        /// <summary>
        /// CPA and TCPA are fixed strings and are not computed from the geometry.
        /// </summary>
        private static string CPA { get; set; } = "0.12"; // 0.12 
        private static string TCPA { get; set; } = "72.20"; // seconds  NOT minutes
        private static string Units { get; set; } = "N"; // N,K,S NM,KM,SM
        private static string TargetName { get; set; } = ""; // 12 Chars max -- 19
        private static string TargetStatus { get; set; } = "T"; // Q,L,T Query, Lost, Tracking
        private static string ReferenceTarget { get; set; } = ""; // R -- 21
        private static string UTC { get; set; } = "191511.00"; // Decimal -- 22
        private static string AcqType { get; set; } = "M"; // Acquisition Type code -- 23
        private static string Talker { get; set; } = "RA";

        // TARGET Tracked Target Message
        public static string TTM(VesselSimulator target, OwnVessel self)
        {
            TargetBearing = Geographic.Bearing(self.Latitude, self.Longitude, target.Latitude, target.Longitude, 3);
            // Distance uses unit "N", matching the Units field sent in the sentence.
            TargetDistance = Geographic.Distance(self.Latitude, self.Longitude, target.Latitude, target.Longitude, "N");
            
            // Course and speed are the target's own values, matching the "T" true flags sent
            // beside them.
            TargetCourse = target.CourseOverGround;
            TargetSpeed = target.SpeedOverGround;

            // Empty statics such as TargetName and ReferenceTarget still emit their commas,
            // leaving empty fields so later fields keep their positions.
            string msg =    $"{Talker}TTM" + 
                            $",{TargetNumber}" +  
                            $",{TargetDistance.ToString(CultureInfo.InvariantCulture)}" +  
                            $",{TargetBearing.ToString(CultureInfo.InvariantCulture)}" +  
                            $",{TargetBearingRelative}" +  
                            $",{TargetSpeed.ToString(CultureInfo.InvariantCulture)}" +  
                            $",{TargetCourse.ToString(CultureInfo.InvariantCulture)}" +  
                            $",{TargetCourseRelative}" +  
                            $",{CPA}" +  
                            $",{TCPA}" +  
                            $",{Units}" +  
                            $",{TargetName}" +  
                            $",{TargetStatus}" +  
                            $",{ReferenceTarget}" +  
                            $",{UTC}" +  
                            $",{AcqType}";
                            
            string chk = NmeaFunctions.MakeChecksum(msg);
            return $"${msg}*{chk}";
        }

        // TLL Target Lat/long
        public static string TLL(VesselSimulator target, OwnVessel self)
        {
            TargetBearing = Geographic.Bearing(self.Latitude, self.Longitude, target.Latitude, target.Longitude, 3);
            TargetDistance = Geographic.Distance(self.Latitude, self.Longitude, target.Latitude, target.Longitude, "N");
            
            // Converted as in GpsSimulator: the target's decimal degrees become
            // degrees-and-minutes text plus a hemisphere letter.
            string[] newPoint = convertLatitude(target.Latitude);
            string Lat = newPoint[0];
            string LatDirection = newPoint[1];

            newPoint = convertLongitude(target.Longitude);
            string Lon = newPoint[0];
            string LonDirection = newPoint[1];
                        
            var dt = DateTime.UtcNow;
            // Time is HHmmss.ff in UTC, hundredths included: 14:03:09.25 gives "140309.25".
            string TimeStamp = string.Format("{0}{1}{2}", dt.ToString("HH"), dt.ToString("mm"), dt.ToString("ss.ff"));
            string Date = string.Format("{0}{1}{2}", dt.ToString("dd"), dt.ToString("MM"), dt.ToString("yy"));

            // target.Name is inserted as-is, so it must not contain commas or '*' or the field
            // layout shifts.
            string msg =    $"{Talker}TLL" + 
                            $",{TargetNumber}" +  
                            $",{Lat}" + 
                            $",{LatDirection}" + 
                            $",{Lon}" + 
                            $",{LonDirection}" + 
                            $",{target.Name}" + 
                            $",{TimeStamp}" + 
                            $",{TargetStatus}" + 
                            $",{ReferenceTarget}";
                            
            string chk = NmeaFunctions.MakeChecksum(msg);
            return $"${msg}*{chk}";
        }



        

        /// <summary>
        /// Same conversion as GpsSimulator.convertLatitude: -50.34 gives 50 degrees and 0.34 × 60 =
        /// 20.4 minutes, so "5020.4" and "S".
        /// </summary>
        private static string[] convertLatitude(double lat)
        {
            string LatHemisphere = "N";
            if (lat < 0)
            {
                LatHemisphere = "S";
            }
            lat = Math.Abs(lat);
            double aLat = Math.Truncate(lat);
            double minutes = ((lat - aLat) * 60);
            string mins = string.Format(CultureInfo.InvariantCulture, "{0:00.####}", minutes);
            string Latitude = aLat.ToString()+mins;
            string[] data = {Latitude , LatHemisphere};
            return data;
        }
        
        /// <summary>
        /// Longitude degrees are padded to three digits: 1.2569 gives "001" plus "15.414", so
        /// "00115.414" and "E".
        /// </summary>
        private static string[] convertLongitude(double lon)
        {
            string LonHemisphere = "E";
            if (lon < 0)
            {
                LonHemisphere = "W";
            }
            lon = Math.Abs(lon);
            double longi = Math.Truncate(lon);
            string aLon = string.Format(CultureInfo.InvariantCulture, "{0:000}", longi);
            double minutes = ((lon - longi) * 60);
            string mins = string.Format(CultureInfo.InvariantCulture, "{0:00.####}", minutes);
            string Longitude = aLon+mins;
            string[] data = {Longitude , LonHemisphere};
            return data;
        }
    }
}
