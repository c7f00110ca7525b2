/*
 * Builds a GPRMC sentence for the own vessel. RMC converts its decimal latitude and longitude into
 * degrees-and-minutes text with a hemisphere letter, formats speed and course with the invariant
 * culture and stamps the current UTC time and date. Validity, variation and talker come from fixed
 * defaults. The results are stored in private static properties, so each call overwrites the
 * previous sentence's values.
 */
using System;
using System.Globalization;
using System.Net.Sockets;
using WatchfulCore.DataInput.Stream.Simulator.Classes;
using WatchfulModels.Utilities;
using WatchfulModels;


namespace WatchfulCore.DataInput.Stream.Simulator.Classes
{
    public class GpsSimulator
    {
        private static string TimeStamp { get; set; } = "220516"; //hhmmss Decimal
        private static string Validity { get; set; } = "A"; // There is data Char - A=yes, V=no
        private static string Latitude { get; set; } = "5133.82"; // Deg Minutes
        private static string LatHemisphere { get; set; } = "N"; // Char N/S
        private static string Longitude { get; set; } = "00042.24"; // Deg Minutes
        private static string LonHemisphere { get; set; } = "W"; // Char E/W
        private static string Sog { get; set; } = "173.8";
        private static string Cog { get; set; } = "231.8";
        private static string Date { get; set; } = "130694"; // DDMMYY
        private static string Variation { get; set; } = "004.2"; // Decimal
        private static string VarDirection { get; set; } = "W"; // Direction Char E/W
        private static string Talker { get; set; } = "GP";

        public static string RMC(OwnVessel self)
        {
            // GPRMC,051155.0,A,4956.93757,N,00623.88247,E,0.101,,191016,,,A*65
            
            // convert Latitude
            string[] newPoint = convertLatitude(self.Latitude);
            Latitude = newPoint[0];
            LatHemisphere = newPoint[1];

            // convert Longitude
            newPoint = convertLongitude(self.Longitude);
            Longitude = newPoint[0];
            LonHemisphere = newPoint[1];

            // convert Speed & Course
            Sog = string.Format(CultureInfo.InvariantCulture, "{0}", self.SpeedOverGround);
            Cog = string.Format(CultureInfo.InvariantCulture, "{0}", self.CourseOverGround);
                    
            var dt = DateTime.UtcNow;
            // Time is HHmmss in UTC, so 09:05:07 becomes 090507; the date below follows ddMMyy.
            TimeStamp = string.Format("{0}{1}{2}", dt.ToString("HH"), dt.ToString("mm"), dt.ToString("ss"));
            Date = string.Format("{0}{1}{2}", dt.ToString("dd"), dt.ToString("MM"), dt.ToString("yy"));

            //GPRMC Type 2
            string msg =    $"{Talker}RMC" + 
                            $",{TimeStamp}" + 
                            $",{Validity}" + 
                            $",{Latitude}" + 
                            $",{LatHemisphere}" + 
                            $",{Longitude}" + 
                            $",{LonHemisphere}" + 
                            $",{Sog}" + 
                            $",{Cog}" + 
                            $",{Date}" + 
                            $",{Variation}" + 
                            $",{VarDirection}";

                            

            string chk = NmeaFunctions.MakeChecksum(msg);
            return $"${msg}*{chk}";
        }

        
        /// <summary>
        /// Returns degrees-and-minutes text and N or S: 50.55 gives 50 degrees and 0.55 × 60 = 33
        /// minutes, so "5033" and "N".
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
            // Minutes get at least two integer digits and up to four decimals; degrees are not
            // padded, so 5.5 gives "530".
            string mins = string.Format(CultureInfo.InvariantCulture, "{0:00.####}", minutes);
            string Latitude = aLat.ToString()+mins;
            string[] data = {Latitude , LatHemisphere};
            return data;
        }
        
        /// <summary>
        /// Works like the latitude conversion but returns E or W and pads degrees to three digits:
        /// -1.2 gives "00112" and "W".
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
