/*
 * Static helpers for navigation on a spherical Earth, for converting positions between numbers and
 * text, and for cutting text to a UTF-8 byte budget. The great-circle methods turn degrees into
 * radians with DegreesToRadians, do their trigonometry in radians, and turn the result back with
 * RadiansToDegrees. ARPA and GPS position fields are split into degrees and minutes, rebuilt as a
 * "DºM'H" string and parsed by PositionStringToDecimal. The DDM, Furuno and HONDEX formatters go
 * the other way, from signed decimal degrees to text. The class has no fields, so each method
 * works only on its arguments.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using WatchfulModels.Enums;
using WatchfulModels.Utilities.Measurements;

namespace WatchfulModels.Utilities
{
    public class Geographic
    {
        /// <summary>
        /// Using great circle calculations, we determine the positional coordinates of the
        /// destination given a start position, bearing, and distance
        /// </summary>
        /// <remarks>
        /// distance is in kilometers by default.
        /// </remarks>
        public static double[] FindPointAtDistanceFrom(double Lat, double Lon, double initialBearing, double distance, string units = "K")
        {
            // convert to radians
            var brng = initialBearing * Math.PI / 180.0;

            // R is the Earth radius in the same unit as distance, so distance / R below is the
            // angular distance in radians. "K" and any unrecognised string use the kilometre
            // radius, and "N" uses the nautical-mile radius.
            double R;
            switch (units)
            {
                case "K": // Kilometers
                    R = 6371.01;
                    break;
                case "N": // Nautical Miles
                    R = 3440.070194;
                    break;
                default:
                    R = 6371.01;
                    break;
            }

            double lat1 = DegreesToRadians(Lat), lon1 = DegreesToRadians(Lon);
            // Example: from 0,0 with bearing 90 and a distance of 111.195 km, d is about 0.01745
            // rad (1°). lat2 then stays 0 and lon2 becomes 1°.
            double d = distance / R;

            var sinD = Math.Sin(d);
            var cosD = Math.Cos(d);
            var cosLat1 = Math.Cos(lat1);
            var sinLat1 = Math.Sin(lat1);

            // This is the great-circle destination formula. lat2 comes from the spherical law of
            // cosines, and lon2 is lon1 plus a longitude change taken with Atan2 so that its
            // quadrant is kept.
            var lat2 = Math.Asin(sinLat1 * cosD + cosLat1 * sinD * Math.Cos(brng));
            // lon2 is not wrapped into ±180, so starting at longitude 179 and going 2° east
            // returns 181.
            var lon2 = lon1 + Math.Atan2(Math.Sin(brng) * sinD * cosLat1, cosD - sinLat1 * Math.Sin(lat2));

            // The result is returned as { latitude, longitude } in degrees, the same order as the
            // arguments.
            return new[] { RadiansToDegrees(lat2), RadiansToDegrees(lon2) };
        }

        /// <summary>
        /// Using great circle calculations, we determine the positional coordinates of the
        /// destination given a start position, bearing, and distance.
        /// </summary>
        /// <remarks>
        /// Accepted <see cref="MeasurementUnits"/> are: Yards, Cables, Feet and Meters.
        /// </remarks>
        public static double[] FindPointAtDistanceFrom(double Lat, double Lon, double initialBearing, double distance, MeasurementUnits measurementUnits)
        {
            // convert to radians
            var brng = initialBearing * Math.PI / 180.0;

            // Meters and yards derive from 6,371,000 m, with 6,371,000 / 0.9144 ≈ 6,967,410 yd.
            // The cables value equals the feet value divided by 600, matching 600 feet per cable.
            // Any other unit takes 6371.01, the kilometre radius of the string overload.
            double R;
            switch (measurementUnits)
            {
                case MeasurementUnits.Meters: // Meters
                    R = 6371000; // meters
                    break;
                case MeasurementUnits.Yards: // Yards
                    R = 6371000 / 0.9144; // meters to yards
                    break;
                case MeasurementUnits.Feet:
#pragma warning disable IDE0055 // Fix formatting
                    R = 20902000;
#pragma warning restore IDE0055 // Fix formatting
                    break;
                case MeasurementUnits.Cables:
                    R = 34836.6666667;
                    break;
                default:
                    R = 6371.01;
                    break;
            }

            // From here on the computation is the same as in the string overload; only R differs.
            double lat1 = DegreesToRadians(Lat), lon1 = DegreesToRadians(Lon);
            double d = distance / R;

            var sinD = Math.Sin(d);
            var cosD = Math.Cos(d);
            var cosLat1 = Math.Cos(lat1);
            var sinLat1 = Math.Sin(lat1);

            var lat2 = Math.Asin(sinLat1 * cosD + cosLat1 * sinD * Math.Cos(brng));
            var lon2 = lon1 + Math.Atan2(Math.Sin(brng) * sinD * cosLat1, cosD - sinLat1 * Math.Sin(lat2));

            return new[] { RadiansToDegrees(lat2), RadiansToDegrees(lon2) };
        }

        /// <summary>
        /// Uses the spherical law of cosines: the central angle is Acos of the sum below, converted
        /// to degrees. Multiplying by 60 gives minutes of arc, and 1.1515 turns those into statute
        /// miles before the unit switch. Example: a 1° change in latitude gives 69.09 statute
        /// miles, which is 111.188 for "K" and 59.998 for "N".
        /// </summary>
        public static double Distance(double lat1, double lon1, double lat2, double lon2, string unit1)
        {
            double theta = lon1 - lon2;

            double dist = (Math.Sin(DegreesToRadians(lat1)) * Math.Sin(DegreesToRadians(lat2))) +
                          (Math.Cos(DegreesToRadians(lat1)) * Math.Cos(DegreesToRadians(lat2)) * Math.Cos(DegreesToRadians(theta)));

            dist = Math.Acos(dist);
            dist = RadiansToDegrees(dist);
            dist *= 60 * 1.1515;

            // Only "K" and "N" convert. Any other string, null included, matches no case and
            // leaves the result in statute miles.
            switch (unit1)
            {
                case "K": // Kilometers
                    dist *= 1.609344;
                    break;
                case "N": // Nautical Miles
                    dist *= 0.8684;
                    break;
            }

            // The result is rounded to three decimals, so separations below 0.0005 of the unit
            // come back as 0.
            return Math.Round(dist, 3);
        }

        /// <summary>
        /// Computes statute miles in the same way as the string overload, then scales them per
        /// unit. Here an unlisted unit throws ArgumentException, and rounding sets the number of
        /// decimals.
        /// </summary>
        public static double Distance(double lat1, double lon1, double lat2, double lon2, MeasurementUnits measurementUnit, int rounding = 3)
        {
            double theta = lon1 - lon2;

            double dist = (Math.Sin(DegreesToRadians(lat1)) * Math.Sin(DegreesToRadians(lat2))) +
                          (Math.Cos(DegreesToRadians(lat1)) * Math.Cos(DegreesToRadians(lat2)) * Math.Cos(DegreesToRadians(theta)));

            dist = Math.Acos(dist);
            dist = RadiansToDegrees(dist);
            dist *= 60 * 1.1515;

            switch (measurementUnit)
            {
                case MeasurementUnits.Cables:
                    // A cable is taken as 600 feet, so a statute mile is 5280 / 600 = 8.8 cables.
                    // The 600.0 keeps the division in floating point; integer division would give
                    // 8.
                    dist *= 5280 / 600.0;
                    break;
                case MeasurementUnits.Meters:
                    dist *= 1609.344;
                    break;
                case MeasurementUnits.Feet:
                    dist *= 5280;
                    break;
                case MeasurementUnits.Yards:
                    dist *= 1760;
                    break;
                default:
                    throw new ArgumentException("Incorrect type of Measurement Units");
            }
            return Math.Round(dist, rounding);
        }

        /// <summary>
        /// Finds the compass bearing to the destination.
        /// </summary>
        /// <remarks>
        /// si Point is your current position, and pdo is destination
        /// detO This method is based on:
        /// http://www.answers.com/topic/calculate-bearing-between-two-points-coordinates
        /// http://www.sunearthtools.com/dp/tools/pos_sun.php?lang=en#tab_bearing_calculation
        /// </remarks>
        public static double Bearing(double lat1, double lon1, double lat2, double lon2, int rounding = 3)
        {

            // Replaced si.Lat to lat1 as the lat could not be modified in the update...
            // si = current position (lat1, lon1), pdo = destination (lat2, lon2)
            lat1 = DegreesToRadians(lat1);
            lon1 = DegreesToRadians(lon1); // a LON > 0 is EAST
            lat2 = DegreesToRadians(lat2);
            lon2 = DegreesToRadians(lon2);

            // Adding up the code from "sunearthtools" the Bearing method is now:
            // We do not need to switch longitude to a LON < 0 is WEST because:
            // In sin(expr), the input is negative if long1 > long2, and it is positive if long1 < long2 => which is what is needed in the Bearing() Fx (negative output if p2 is LEFT == WEST)
            // In cos(long1 - long2), the output is in all occasions positive
            // That's why we can solely use the Longitudes derived from GPSlongitude(valueFromthe NMEA string) and DO NOT need to derive h0d first
            // This is true, since we use the math.a* functions and not the math.atan...
            var angle = RadiansToDegrees(Math.Atan2(Math.Sin(lon2 - lon1) * Math.Cos(lat2), (Math.Cos(lat1) * Math.Sin(lat2)) - (Math.Sin(lat1) * Math.Cos(lat2) * Math.Cos(lon2 - lon1))));

            // Atan2 yields the initial bearing clockwise from north in -180..180, and adding 360
            // to negatives moves it into 0..360. Example: from (0,1) to (0,0) the angle is -90,
            // returned as 270.
            if (angle < 0.0)
                angle += 360.0;

            // Rounding happens after normalising, so 359.9996 comes back as 360 with the default
            // three decimals.
            return Math.Round(angle, rounding);
        }

        /// <summary>
        /// Divides the distance by elapsed hours, so a distance in nautical miles yields knots: 5
        /// over 30 minutes gives 10. A zero interval returns 0, and a negative interval gives a
        /// negative speed.
        /// </summary>
        public static double CalculateSpeedOverGround(double distanceInKnots, TimeSpan timeDifference, int rounding = 2)
        {
            // avoid division by zero
            if (timeDifference.TotalHours == 0) return 0;

            double SOG = distanceInKnots / timeDifference.TotalHours;
            return Math.Round(SOG, rounding);
        }

        /// <summary>
        /// Maps a bearing to one of eight 45° sectors centred on the compass points, with each
        /// lower bound inclusive: 22.5 gives "North East" and 350 gives "North". North is split
        /// across 337.5–360 and 0–22.5. Negative values, 360 and above, and NaN fall through every
        /// test and return "Error".
        /// </summary>
        public static string Intercardinal(double deg)
        {
            var degree = deg;
            if (degree < 22.5 && degree >= 0.0) return "North";
            if (degree < 67.5 && degree >= 22.5) return "North East";
            if (degree < 112.5 && degree >= 67.5) return "East";
            if (degree < 157.5 && degree >= 112.5) return "South East";
            if (degree < 202.5 && degree >= 157.5) return "South";
            if (degree < 247.5 && degree >= 202.5) return "South West";
            if (degree < 292.5 && degree >= 247.5) return "West";
            if (degree < 337.5 && degree >= 292.5) return "North West";
            if (degree < 360.0 && degree >= 337.5) return "North";

            return "Error";
        }

        /// <summary>
        /// Splits a signed latitude into whole degrees and minutes, with the hemisphere taken from
        /// the sign: -33.5 gives "33°30.000'S". The format always prints three minute decimals
        /// whatever rounding is. The mark is °, not the º that PositionStringToDecimal splits on.
        /// </summary>
        public static string LatitudeDDM(double latitude, int rounding = 3)
        {
            var valueToReturn = "N";
            if (latitude < 0)
                valueToReturn = "S";

            var degrees = Math.Abs(Math.Truncate(latitude));
            double min = (Math.Abs(latitude - Math.Truncate(latitude))) * 60;
            min = Math.Round(min, rounding);
            return string.Format(CultureInfo.InvariantCulture, "{0:00}°{1:00.000}'{2}", degrees, min, valueToReturn);
        }

        /// <summary>
        /// Works like LatitudeDDM but with three-digit degrees and E/W: -8.25 gives "008°15.000'W".
        /// </summary>
        public static string LongitudeDDM(double longitude, int rounding = 3)
        {
            var valueToReturn = "E";
            if (longitude < 0)
                valueToReturn = "W";

            var degrees = Math.Abs(Math.Truncate(longitude));
            double min = (Math.Abs(longitude - Math.Truncate(longitude))) * 60;
            min = Math.Round(min, rounding);
            return string.Format(CultureInfo.InvariantCulture, "{0:000}°{1:00.000}'{2}", degrees, min, valueToReturn);
        }

        /// <summary>
        /// Reads fixed-width text in which the first two characters are degrees and the next six
        /// are minutes, so fewer than eight characters make Substring throw. Example: "4807.038"
        /// with "N" gives 48 and 7.038, rebuilt as "48º7.038'N" and parsed to about 48.1173.
        /// </summary>
        public static double ARPAlatitude(string latitude, string hem)
        {
            double d = double.Parse(latitude.Substring(0, 2), CultureInfo.InvariantCulture);
            double m = double.Parse(latitude.Substring(2, 6), CultureInfo.InvariantCulture);

            return PositionStringToDecimal(string.Format(CultureInfo.InvariantCulture, "{0}º{1}'{2}", d, m, hem));
        }

        /// <summary>
        /// Three degree characters are followed by six minute characters, so at least nine are
        /// needed. Example: "01131.000" with "E" gives 11 and 31, about 11.5167.
        /// </summary>
        public static double ARPAlongitude(string longitude, string hem)
        {
            double d = double.Parse(longitude.Substring(0, 3), CultureInfo.InvariantCulture);
            double m = double.Parse(longitude.Substring(3, 6), CultureInfo.InvariantCulture);

            return PositionStringToDecimal(string.Format(CultureInfo.InvariantCulture, "{0}º{1}'{2}", d, m, hem));
        }

        /// <summary>
        /// Unlike the ARPA parser, the minutes take every character after the first two, so any
        /// number of minute decimals is accepted. The hemisphere string is passed through
        /// unchanged.
        /// </summary>
        public static double GPSlatitude(string latitude, string hem)
        {
            double deg = double.Parse(latitude[..2], CultureInfo.InvariantCulture);
            double minuts = double.Parse(latitude[2..latitude.Length], CultureInfo.InvariantCulture);

            return PositionStringToDecimal(string.Format(CultureInfo.InvariantCulture, "{0}º{1}'{2}", deg, minuts, hem));
        }

        /// <summary>
        /// Three-digit degrees, with the rest as minutes. Example: "00830.5" with "W" gives -(8 +
        /// 30.5/60) ≈ -8.5083.
        /// </summary>
        public static double GPSlongitude(string longitude, string hem)
        {
            double deg = double.Parse(longitude[..3], CultureInfo.InvariantCulture);
            double minuts = double.Parse(longitude[3..longitude.Length], CultureInfo.InvariantCulture);

            return PositionStringToDecimal(string.Format(CultureInfo.InvariantCulture, "{0}º{1}'{2}", deg, minuts, hem));
        }

        /// <summary>
        /// Expects "DºM'H": the text before º is degrees, the text between º and ' is minutes, and
        /// everything after ' is the hemisphere. A missing º or ' leaves one part, and indexing [1]
        /// throws IndexOutOfRangeException.
        /// </summary>
        public static double PositionStringToDecimal(string latitude)
        {
            var latitude2 = latitude.Split("º", StringSplitOptions.None);
            double d = double.Parse(latitude2[0], CultureInfo.InvariantCulture);
            var latitude3 = latitude2[1].Split("'", StringSplitOptions.None);
            double m = double.Parse(latitude3[0], CultureInfo.InvariantCulture);
            string hem = latitude3[1];

            var m2 = (m / 60.0);
            // Abs discards any sign on the degrees, so only the hemisphere sets the sign:
            // "48º7.038'S" gives -48.1173. Any hemisphere other than exactly "S" or "W", lower
            // case included, stays positive.
            double res = (Math.Abs(d) + m2);

            res *= ((hem == "S" || hem == "W") ? -1 : 1);

            return res;
        }

        public static double DegreesToRadians(double degrees)
        {
            const double degToRadFactor = Math.PI / 180;
            return degrees * degToRadFactor;
        }

        public static double RadiansToDegrees(double radians)
        {
            const double radToDegFactor = 180 / Math.PI;
            return radians * radToDegFactor;
        }

        /// <summary>
        /// Adds minutes/60 to the degrees and rounds before applying the sign, so S, 33, 30.0 gives
        /// -33.5. Degrees are expected as a non-negative count, with only the label making the
        /// result negative.
        /// </summary>
        public static double DegreesDecimalMinutesToDecimalDegrees(CardinalDirection hemisphereLabel, int degrees, double decimalMinutes, int numberOfDecimals = 3)
        {
            var ddDD = Math.Round(degrees + (decimalMinutes / 60), numberOfDecimals);

            if (hemisphereLabel == CardinalDirection.S || hemisphereLabel == CardinalDirection.W)
            {
                return -1 * ddDD;
            }
            return ddDD;
        }

        /// <summary>
        /// Returns the formatted text together with its parts. Degrees are the truncated absolute
        /// value, and DecimalMinutesToString splits the minutes into integer and fraction digit
        /// strings. All three are strings, so they appear in the text as they are, without padding.
        /// Example: 5.5 as Lat gives " 5º30.0'N" with parts "5", "30", "0".
        /// </summary>
        public static (string text, CardinalDirection hemisphere, string degrees, string minutes, string decimalMinutes) DecimalDegreesToDegreesDecimalMinutes(double decimalDegrees, LatOrLon latOrLon, int numberOfDecimals = 3)
        {
            var hemisphereLabel = GetHemisphere(decimalDegrees, latOrLon);

            var degrees = Math.Truncate(Math.Abs(decimalDegrees));

            var (decimalMinutesInt, decimalMinutesDec) = DecimalMinutesToString((Math.Abs(decimalDegrees) - degrees) * 60, numberOfDecimals);

            return (string.Format(CultureInfo.InvariantCulture, " {0:00}º{1:00}.{2:000}'{3}", degrees.ToString(), decimalMinutesInt, decimalMinutesDec, hemisphereLabel), hemisphereLabel, degrees.ToString(), decimalMinutesInt, decimalMinutesDec);
        }

        /// <summary>
        /// Rounds first and then splits the invariant-culture text at the decimal point. A whole
        /// number has no fraction part, so "0" stands in for it: 30.0 gives ("30", "0") and 7.038
        /// gives ("7", "038").
        /// </summary>
        private static (string, string) DecimalMinutesToString(double decimalMinutes, int numberOfDecimals)
        {
            var dm = Math.Round(decimalMinutes, numberOfDecimals);
            var tokens = dm.ToString(CultureInfo.InvariantCulture).Split(".", StringSplitOptions.None);

            return (tokens[0], tokens.Length > 1 ? tokens[1] : "0");
        }

        /// <summary>
        /// A negative value becomes S for latitude or W for longitude. Zero, and any LatOrLon value
        /// other than Lat or Lon, keep the N default.
        /// </summary>
        private static CardinalDirection GetHemisphere(double decimalDegrees, LatOrLon latOrLon)
        {
            CardinalDirection hemisphereLabel = CardinalDirection.N;

            switch (latOrLon)
            {
                case LatOrLon.Lat:
                    hemisphereLabel = decimalDegrees < 0 ? CardinalDirection.S : CardinalDirection.N;
                    break;
                case LatOrLon.Lon:
                    hemisphereLabel = decimalDegrees < 0 ? CardinalDirection.W : CardinalDirection.E;
                    break;
            }

            return hemisphereLabel;
        }

        // http://www.raymarine.com/software/docs/AC19_GPS_Ver1_04.pdf (page 13)
        // The returned values are in Furuno fmt (DD-MM.MMMM)
        public static string LatitudeDec2Furuno(double latitude, int rounding = 4)
        {
            // Uses the same degree/minute split as LatitudeDDM, but hyphen-separated with four
            // minute decimals: 48.1173 gives "48-07.0380-N".
            var valueToReturn = "N";
            if (latitude < 0)
                valueToReturn = "S";

            var degrees = Math.Abs(Math.Truncate(latitude));
            double min = (Math.Abs(latitude - Math.Truncate(latitude))) * 60;
            min = Math.Round(min, rounding);
            return string.Format(CultureInfo.InvariantCulture, "{0:00}-{1:00.0000}-{2}", degrees, min, valueToReturn);
        }

        // The returned values are in Furuno fmt (DDD-MM.MMMM)
        public static string LongitudeDec2Furuno(double longitude, int rounding = 4)
        {
            // Three-digit degrees, so -8.5 gives "008-30.0000-W".
            var valueToReturn = "E";
            if (longitude < 0)
                valueToReturn = "W";

            var degrees = Math.Abs(Math.Truncate(longitude));
            double min = (Math.Abs(longitude - Math.Truncate(longitude))) * 60;
            min = Math.Round(min, rounding);
            return string.Format(CultureInfo.InvariantCulture, "{0:000}-{1:00.0000}-{2}", degrees, min, valueToReturn);
        }

        // The returned values are in HONDEX fmt (DD:MM.MMMMMM)
        public static Tuple<string, string> LatitudeDec2HONDEX(double latitude, int rounding = 4)
        {
            // The hemisphere comes back separately as Item2, while Item1 holds colon-separated
            // degrees and four-decimal minutes. Example: -33.5 gives ("33:30.0000", "S").
            var valueHem = "N";
            if (latitude < 0)
                valueHem = "S";
            var degrees = Math.Abs(Math.Truncate(latitude));
            double min = (Math.Abs(latitude - Math.Truncate(latitude))) * 60;
            min = Math.Round(min, rounding);
            var valueToReturn = string.Format(CultureInfo.InvariantCulture, "{0:00}:{1:00.0000}", degrees, min);
            return new Tuple<string, string>(valueToReturn, valueHem);
        }

        // The returned values are in HONDEX fmt (DDD:MM.MMMMMM)
        public static Tuple<string, string> LongitudeDec2HONDEX(double longitude, int rounding = 4)
        {
            // Three-digit degrees, so 151.25 gives ("151:15.0000", "E").
            var valueHem = "E";
            if (longitude < 0)
                valueHem = "W";

            var degrees = Math.Abs(Math.Truncate(longitude));
            double min = (Math.Abs(longitude - Math.Truncate(longitude))) * 60;
            min = Math.Round(min, rounding);
            var valueToReturn = string.Format(CultureInfo.InvariantCulture, "{0:000}:{1:00.0000}", degrees, min);
            return new Tuple<string, string>(valueToReturn, valueHem);
        }

        /// <summary>
        /// Shortens input so that its UTF-8 encoding fits in maxBytes, never cutting inside a text
        /// element such as a surrogate pair or a base character with its combining marks. Null or
        /// empty input, or a maxBytes of 0, gives an empty string.
        /// </summary>
        public static string OfMaxBytes(string input, int maxBytes)
        {
            if (maxBytes == 0 || string.IsNullOrEmpty(input))
                return string.Empty;

            // Early exit if the input is already smaller than the max bytes.
            if (Encoding.UTF8.GetByteCount(input) <= maxBytes)
                return input;

            var builder = new StringBuilder();

            var bytes = 0;

            // Use the text element enumerator to prevent splitting actual characters.
            var textElemEnum = StringInfo.GetTextElementEnumerator(input);

            while (textElemEnum.MoveNext())
            {
                string text = textElemEnum.GetTextElement();

                // The running total counts each element before it is appended, and the loop stops
                // at the first element that would pass maxBytes, so no later, smaller element is
                // added. Example: "aé" with maxBytes 2 totals 1 and then 3 bytes, and returns "a".
                // A negative maxBytes also returns empty text.
                bytes += Encoding.UTF8.GetByteCount(text);

                if (bytes > maxBytes)
                    break;

                builder.Append(text);
            }

            return builder.ToString();
        }
    }
}
