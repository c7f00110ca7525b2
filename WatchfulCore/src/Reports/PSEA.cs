/*
 * Serialises a project's points, survey lines, boundary areas and guard-area buffer zones into
 * in-memory byte streams in fixed-layout binary formats, plus a plain-text boundary listing.
 * Create methods fill a header into a space-padded buffer at fixed offsets, then pass the same
 * MemoryStream to a per-geometry writer that appends one record per coordinate, and close with a
 * 12-byte zero block where the format uses one. PSEALatLongConversion turns each coordinate into a
 * digit string, which becomes a 4-byte integer in 12-byte records or text in 105-byte point
 * records. Streams returned by Create methods are rewound; SaveWindplots writes one to disk.
 */
namespace WatchfulCore.Reports
{
    using NetTopologySuite.Geometries;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text;
    using WatchfulModels;
    using WatchfulModels.ProjectAreas;
    using WatchfulModels.Utilities;

    /// <summary>
    /// Holds only static methods and no fields, so calls share no state beyond the stream passed
    /// from one method to the next.
    /// </summary>
    public class PSEA
    {
        /// <summary>
        /// Concatenates one 105-byte record per coordinate of every project point, with no header
        /// or terminator; a project with no points, or only points without geometry, yields an
        /// empty stream.
        /// </summary>
        public static MemoryStream CreatePoints(Project project)
        {
            MemoryStream stream = new MemoryStream();
            foreach (var point in project.ProjectPoints)
            {
                PointsList(point, stream);
            }
            // Rewinding lets the caller read or copy the stream from the first byte without
            // seeking.
            stream.Position = 0;
            return stream;
        }

        /// <summary>
        /// Builds a single stream: a 131-byte header plus one trailing byte, then the 12-byte
        /// records of every boundary area's coordinates in sequence, then a 12-byte zero
        /// terminator. Areas are not separated inside the stream, so a reader sees one continuous
        /// run of points.
        /// </summary>
        public static MemoryStream CreatePSEABoundary(Project project)
        {
            MemoryStream stream = new MemoryStream();
            //header
            byte[] fillMemoryBoundary = Encoding.ASCII.GetBytes("".PadLeft(131, ' '));
            byte[] b_comment = Encoding.UTF8.GetBytes(Geographic.OfMaxBytes($"Outer_{project.Description}", 73));
            byte[] program = Encoding.UTF8.GetBytes("Quintham 14w light mag");
            // The slash in "MM/dd/yyyy" is the current culture's date separator, so the exact
            // bytes written depend on the thread culture.
            byte[] surveyStartDate = Encoding.UTF8.GetBytes(DateTime.UtcNow.ToString("MM/dd/yyyy"));
            byte[] surveyEndDate = Encoding.UTF8.GetBytes(DateTime.UtcNow.ToString("MM/dd/yyyy"));
            byte[] numberOfRuns = new byte[] { 0x31 };
            byte[] someNumberPlaceholder = new byte[] { 0x0E }; // this might be the data date format MM/DD/YY
            byte[] boundryString = new byte[] { 0x0D }; // this seems to mean boundry strings and not points.
            byte[] byteFour = new byte[] { 0x30 };
            // Twelve zero bytes, the same length as one point record from PSEARoutePointArray.
            byte[] EndHeader = new byte[12];
            b_comment.CopyTo(fillMemoryBoundary, 0); // line 1
            numberOfRuns.CopyTo(fillMemoryBoundary, 49); // line 2
            someNumberPlaceholder.CopyTo(fillMemoryBoundary, 50); // line 2
            boundryString.CopyTo(fillMemoryBoundary, 51); // line 2
            surveyStartDate.CopyTo(fillMemoryBoundary, 53); // line 2
            surveyEndDate.CopyTo(fillMemoryBoundary, 62); // line 2
            program.CopyTo(fillMemoryBoundary, 72); // line 3
            // Writing the whole buffer keeps the header at 131 bytes no matter how short the
            // comment or dates are.
            stream.Write(new ReadOnlySpan<byte>(fillMemoryBoundary));

            stream.Write(new ReadOnlySpan<byte>(byteFour));

            foreach (var boundary in project.BoundaryAreas)
            {
                BoundaryPoints(boundary, stream);
            }
            stream.Write(new ReadOnlySpan<byte>(EndHeader));
            stream.Position = 0;
            return stream;
        }
        /// <summary>
        /// Returns one stream per buffer zone: all outer zones first, in GuardAreas order, then all
        /// inner zones, so list positions do not pair an area's outer and inner streams. An area
        /// with neither zone contributes nothing, and one with a single zone contributes one
        /// stream. Example: area A (outer only) and area B (both zones) give [A outer, B outer, B
        /// inner].
        /// </summary>
        public static List<MemoryStream> CreatePSEAGuardAreas(Project project)
        {
            List<MemoryStream> stream = new List<MemoryStream>();
            //There are two limits (outer and inner) for each guard area that will be written
            foreach (GuardArea area in project.GuardAreas)
            {
                if (area.OuterBufferZone != null)
                {
                    
                    MemoryStream outerStream = new MemoryStream();
                    //header
                    byte[] fillMemoryBoundary = Encoding.ASCII.GetBytes("".PadLeft(131, ' '));
                    // The comment is capped at 49 bytes so it ends before the byte written at
                    // offset 49.
                    byte[] b_comment = Encoding.UTF8.GetBytes(Geographic.OfMaxBytes($"Outer_{area.Description}", 49));
                    byte[] surveyName = Encoding.UTF8.GetBytes(Geographic.OfMaxBytes(area.Name, 49));
                    byte[] surveyStartDate = Encoding.UTF8.GetBytes(DateTime.UtcNow.ToString("MM/dd/yyyy"));
                    byte[] surveyEndDate = Encoding.UTF8.GetBytes(DateTime.UtcNow.ToString("MM/dd/yyyy"));
                    byte[] numberOfRuns = new byte[] { 0x31 };
                    byte[] numberStations = new byte[] { 0x02 };
                    byte[] surveyUnit = new byte[] { 0x06 };
                    byte[] byteFour = new byte[] { 0x30 };
                    byte[] EndHeader = new byte[12];
                    b_comment.CopyTo(fillMemoryBoundary, 0); // line 1
                    numberOfRuns.CopyTo(fillMemoryBoundary, 49); // line 2
                    numberStations.CopyTo(fillMemoryBoundary, 50); // line 2
                    surveyUnit.CopyTo(fillMemoryBoundary, 51); // line 2
                    // The ten-character date at 52 fills offsets 52 to 61 and the end date at 62
                    // fills 62 to 71, so the name can start at 72.
                    surveyStartDate.CopyTo(fillMemoryBoundary, 52); // line 2
                    surveyEndDate.CopyTo(fillMemoryBoundary, 62); // line 2
                    // With the 49-byte cap the name occupies at most offsets 72 to 120; the rest
                    // of the 131-byte buffer stays spaces.
                    surveyName.CopyTo(fillMemoryBoundary, 72); // line 3
                    outerStream.Write(new ReadOnlySpan<byte>(fillMemoryBoundary));
                    outerStream.Write(new ReadOnlySpan<byte>(byteFour));
                    // Appends one 12-byte record per coordinate of the outer zone between the
                    // header and the terminator.
                    GuardAreaPoints(area.OuterBufferZone, outerStream);
                    outerStream.Write(new ReadOnlySpan<byte>(EndHeader));
                    outerStream.Position = 0;
                    stream.Add(outerStream);
                }

            }
            // A second pass over the same collection, so inner zones are appended after every
            // outer zone rather than interleaved.
            foreach (GuardArea area in project.GuardAreas)
            {
                if (area.InnerBufferZone != null)
                {
                    MemoryStream outerStream = new MemoryStream();
                    //header
                    byte[] fillMemoryBoundary = Encoding.ASCII.GetBytes("".PadLeft(131, ' '));
                    byte[] b_comment = Encoding.UTF8.GetBytes(Geographic.OfMaxBytes($"Inner_" + area.Description, 49));
                    // The name may take 59 bytes here, and 72 plus 59 is exactly 131, so a
                    // full-length name reaches the last header byte.
                    byte[] surveyName = Encoding.UTF8.GetBytes(Geographic.OfMaxBytes(area.Name, 59));
                    byte[] surveyStartDate = Encoding.UTF8.GetBytes(DateTime.UtcNow.ToString("MM/dd/yyyy"));
                    byte[] surveyEndDate = Encoding.UTF8.GetBytes(DateTime.UtcNow.ToString("MM/dd/yyyy"));
                    byte[] numberOfRuns = new byte[] { 0x31 };
                    byte[] numberStations = new byte[] { 0x02 };
                    // Besides the byte at offset 51, the inner header differs from the outer one
                    // only in the "Inner_" prefix and the larger name cap.
                    byte[] surveyUnit = new byte[] { 0x0C };
                    byte[] byteFour = new byte[] { 0x30 };
                    byte[] EndHeader = new byte[12];
                    b_comment.CopyTo(fillMemoryBoundary, 0); // line 1
                    numberOfRuns.CopyTo(fillMemoryBoundary, 49); // line 2
                    numberStations.CopyTo(fillMemoryBoundary, 50); // line 2
                    surveyUnit.CopyTo(fillMemoryBoundary, 51); // line 2
                    surveyStartDate.CopyTo(fillMemoryBoundary, 52); // line 2
                    surveyEndDate.CopyTo(fillMemoryBoundary, 62); // line 2
                    surveyName.CopyTo(fillMemoryBoundary, 72); // line 3
                    outerStream.Write(new ReadOnlySpan<byte>(fillMemoryBoundary));
                    outerStream.Write(new ReadOnlySpan<byte>(byteFour));
                    GuardAreaPoints(area.InnerBufferZone, outerStream);
                    outerStream.Write(new ReadOnlySpan<byte>(EndHeader));
                    outerStream.Position = 0;
                    stream.Add(outerStream);
                }

            }
            
            return stream;
        }

        /// <summary>
        /// Returns one stream per boundary area, each with a header built from the project's
        /// description and name rather than the area's, so the headers carry no per-area text and
        /// only the records after them differ.
        /// </summary>
        public static List<MemoryStream> CreatePSEABoundaryAreas(Project project)
        {
            List<MemoryStream> stream = new List<MemoryStream>();
            foreach (BoundaryArea area in project.BoundaryAreas)
            {


                MemoryStream outerStream = new MemoryStream();
                //header
                byte[] fillMemoryBoundary = Encoding.ASCII.GetBytes("".PadLeft(131, ' '));
                byte[] b_comment = Encoding.UTF8.GetBytes(Geographic.OfMaxBytes(project.Description, 73));
                // The 59-byte cap lets the name reach the final header byte at offset 130.
                byte[] surveyName = Encoding.UTF8.GetBytes(Geographic.OfMaxBytes(project.Name, 59));
                byte[] surveyStartDate = Encoding.UTF8.GetBytes(DateTime.UtcNow.ToString("MM/dd/yyyy"));
                byte[] surveyEndDate = Encoding.UTF8.GetBytes(DateTime.UtcNow.ToString("MM/dd/yyyy"));
                byte[] someNumberPlaceholder = new byte[] { 0x31 };
                byte[] numberStations = new byte[] { 0x0E };
                byte[] boundryString = new byte[] { 0x0D };
                byte[] byteFour = new byte[] { 0x30 };
                byte[] EndHeader = new byte[12];
                b_comment.CopyTo(fillMemoryBoundary, 0); // line 1
                someNumberPlaceholder.CopyTo(fillMemoryBoundary, 49); // line 2
                numberStations.CopyTo(fillMemoryBoundary, 50); // line 2
                boundryString.CopyTo(fillMemoryBoundary, 51); // line 2
                surveyStartDate.CopyTo(fillMemoryBoundary, 53); // line 2
                surveyEndDate.CopyTo(fillMemoryBoundary, 62); // line 2
                surveyName.CopyTo(fillMemoryBoundary, 72); // line 3
                outerStream.Write(new ReadOnlySpan<byte>(fillMemoryBoundary));
                outerStream.Write(new ReadOnlySpan<byte>(byteFour));
                // Records come only from this area's geometry; an area whose Geometry is null
                // yields a header and terminator with nothing between them.
                BoundaryPoints(area, outerStream);
                outerStream.Write(new ReadOnlySpan<byte>(EndHeader));
                outerStream.Position = 0;
                stream.Add(outerStream);
                
                

            }
           
            return stream;
        }

        /// <summary>
        /// Returns one stream per survey line: a 72-byte header (52-byte comment, then two
        /// ten-character dates), that line's 12-byte records and a 12-byte zero terminator. Unlike
        /// the boundary formats there is no single byte after the header.
        /// </summary>
        public static List<MemoryStream> CreatePSEARoutes(Project project)
        {
            List<MemoryStream> stream = new List<MemoryStream>();
            foreach (SurveyLine lines in project.SurveyLines)
            {
                MemoryStream outerStream = new MemoryStream();
                // A 52-space buffer keeps the comment field fixed-width when the name and
                // description are short.
                byte[] comment_line1_stop = Encoding.ASCII.GetBytes("".PadLeft(52, ' '));
                // Example: name "L1" and description "North" give "L1 - North", written at offset
                // 0 and followed by 42 spaces.
                string line1LimitedComment = $"{lines.Name} - {lines.Description}";
                if (line1LimitedComment.Length >= 52)
                {
                    line1LimitedComment.Substring(0, 52);
                }
                byte[] line1LimitedCommentBytes = Encoding.UTF8.GetBytes(Geographic.OfMaxBytes(line1LimitedComment, 52));
                // The hyphens are literal in a .NET format string, so these dates do not depend on
                // the culture's date separator.
                byte[] surveyDate = Encoding.UTF8.GetBytes(DateTime.UtcNow.ToString("MM-dd-yyyy"));
                byte[] surveyDateEnd = Encoding.UTF8.GetBytes(DateTime.UtcNow.ToString("MM-dd-yyyy"));
                byte[] EndHeader = new byte[12];
                line1LimitedCommentBytes.CopyTo(comment_line1_stop, 0);
                outerStream.Write(new ReadOnlySpan<byte>(comment_line1_stop));
                outerStream.Write(new ReadOnlySpan<byte>(surveyDate));
                outerStream.Write(new ReadOnlySpan<byte>(surveyDateEnd));
                // Routes appends to outerStream after the header bytes already written, which is
                // why the header must be written first.
                Routes(lines, outerStream);
                outerStream.Write(new ReadOnlySpan<byte>(EndHeader));
                outerStream.Position = 0;
                stream.Add(outerStream);
            }
            return stream;

        }
        /// <summary>
        /// Builds a single route stream: one header from the project description, the records of
        /// every survey line back to back, then one terminator. Line boundaries are not marked, so
        /// a reader cannot tell where one line's points end and the next begin.
        /// </summary>
        public static MemoryStream CreateRoutes(Project project)
        {
            MemoryStream stream = new MemoryStream();
            //header
            byte[] comment_line1_stop = Encoding.ASCII.GetBytes("".PadLeft(52, ' '));
            byte[] line1LimitedCommentBytes = Encoding.UTF8.GetBytes(Geographic.OfMaxBytes(project.Description, 52));
            byte[] surveyDate = Encoding.UTF8.GetBytes(DateTime.UtcNow.ToString("MM-dd-yyyy"));
            byte[] surveyDateEnd = Encoding.UTF8.GetBytes(DateTime.UtcNow.ToString("MM-dd-yyyy"));
            byte[] EndHeader = new byte[12];
            line1LimitedCommentBytes.CopyTo(comment_line1_stop, 0);
            stream.Write(new ReadOnlySpan<byte>(comment_line1_stop));
            stream.Write(new ReadOnlySpan<byte>(surveyDate));
            stream.Write(new ReadOnlySpan<byte>(surveyDateEnd));

            foreach (var lines in project.SurveyLines)
            {
                Routes(lines, stream);
            }
            stream.Write(new ReadOnlySpan<byte>(EndHeader));
            stream.Position = 0;
            return stream;

        }
      
        /// <summary>
        /// Produces a text listing of all boundary areas by appending one bracketed block per area;
        /// the stream holds UTF-8 text rather than fixed binary records.
        /// </summary>
        public static MemoryStream Create_boundry(Project project)
        {
            MemoryStream stream = new MemoryStream();
            foreach (var area in project.BoundaryAreas)
            {
                BoundaryArea(area, stream);
            }
            stream.Position = 0;
            return stream;
        }
        /// <summary>
        /// Writes one block: fixed tag lines, a [start] line, one "X Y" line per coordinate, and an
        /// [end] line. Nothing is written when Geometry is null, and the stream is returned without
        /// rewinding so callers can keep appending.
        /// </summary>
        public static MemoryStream BoundaryArea(BoundaryArea bounduary, MemoryStream ms)
        {
            if (bounduary.Geometry != null)
            {
                // For a polygon, Coordinates includes the points of every ring, with each ring's
                // closing point repeated, so all of them become lines.
                var coor = bounduary.Geometry.Coordinates.ToArray();
                var numberOfBoundaryPointsNoFilter = coor.Count();
                string BoundaryStringNoFilter = "";

                // Environment.NewLine makes the line endings depend on the platform, "\r\n" on
                // Windows and "\n" elsewhere.
                BoundaryStringNoFilter = "[boundry] " + bounduary.Name + Environment.NewLine +
                    "[author] Example Survey Group" + Environment.NewLine +
                    "[filedate] 12/12/-6" + Environment.NewLine +
                    "[effective date] 1/1/07" + Environment.NewLine +
                    "[color] 10"+ Environment.NewLine +
                    "[width] 6" + Environment.NewLine +
                    "[start]" + Environment.NewLine;

                foreach (var point in coor)
                {

                    double long_x = point.X;     //x direction
                    double lat_y = point.Y;      //y direction                                                                        


                    // InvariantCulture forces a period as the decimal mark, so X 10.5 and Y -3.25
                    // become "10.5 -3.25" on any machine; longitude (X) is written before latitude
                    // (Y).
                    var stringData1 = String.Format(CultureInfo.InvariantCulture, "{0} {1}",
                        long_x, lat_y) + Environment.NewLine;
                    BoundaryStringNoFilter += stringData1;

                }
              
                BoundaryStringNoFilter += "[end]" + Environment.NewLine;
                var byteDataBoundryNoFilter = Encoding.UTF8.GetBytes(BoundaryStringNoFilter);
                ms.Write(new ReadOnlySpan<byte>(byteDataBoundryNoFilter));
            }
            return ms;
        }

        /// <summary>
        /// Writes one 105-byte text record per coordinate of the point's geometry; a
        /// multi-coordinate geometry gives several records sharing the same description, colour and
        /// type. Nothing is written for a null Geometry.
        /// </summary>
        public static MemoryStream PointsList(ProjectPoint point, MemoryStream ms)
        {
            if (point.Geometry != null)
            {
                foreach (var p in point.Geometry.Coordinates.ToArray())
                {
                    string lat = PSEALatLongConversion(p.Y);
                    string lng = PSEALatLongConversion(p.X);

                    // The description is "Description:" plus name, a space and description, cut to
                    // the 73-byte field; colour and type integers are mapped to code strings
                    // first.
                    ms.Write(new ReadOnlySpan<byte>(PSEAPointArray(lat, lng, "Description:" + point.Name + " " + point.Description , GetColour(point.Color), GetType(point.Type) )));
                }
            }

            return ms;
        }

        /// <summary>
        /// Each coordinate becomes a 12-byte binary record via the digit-string conversion;
        /// latitude comes from Y and longitude from X, but the record stores longitude first.
        /// </summary>
        public static MemoryStream Routes(SurveyLine lines, MemoryStream ms)
        {
            if (lines.Geometry != null)
            {
                foreach (var p in lines.Geometry.Coordinates.ToArray())

                {
                    string lat = PSEALatLongConversion(p.Y);
                    string lng = PSEALatLongConversion(p.X);

                    ms.Write(new ReadOnlySpan<byte>(PSEARoutePointArray(lat, lng)));
                }
            }

            return ms;
        }
        /// <summary>
        /// Same record layout as Routes, drawn from a boundary area's geometry.
        /// </summary>
        public static MemoryStream BoundaryPoints(BoundaryArea lines, MemoryStream ms)
        {
            if (lines.Geometry != null)
            {

                var p = lines.Geometry.Coordinates.ToArray();
                foreach (var point in p)

                {
                    string lat = PSEALatLongConversion(point.Y);
                    string lng = PSEALatLongConversion(point.X);

                    ms.Write(new ReadOnlySpan<byte>(PSEARoutePointArray(lat, lng)));
                }
            }

            return ms;
        }

        /// <summary>
        /// Takes a bare Geometry so it serves both the outer and inner buffer zone; the null check
        /// repeats the callers' own checks.
        /// </summary>
        public static MemoryStream GuardAreaPoints(Geometry lines, MemoryStream ms)
        {
            if (lines != null)
            {
                foreach (var p in lines.Coordinates.ToArray())

                {
                    string lat = PSEALatLongConversion(p.Y);
                    string lng = PSEALatLongConversion(p.X);

                    ms.Write(new ReadOnlySpan<byte>(PSEARoutePointArray(lat, lng)));
                }
            }

            return ms;
        }

        /// <summary>
        /// Maps colour values 1 to 9 to code strings; any other value, including 0 or negatives,
        /// gets "12", the same as 1.
        /// </summary>
        private static string GetColour(int colour)
        {
            string res = "12";
            switch (colour)
            {
                case 1:
                    res = "12";
                    break;
                case 2:
                    res = "6";
                    break;
                case 3:
                    res = "14";
                    break;
                case 4:
                    res = "2";
                    break;
                case 5:
                    res = "1";
                    break;
                case 6:
                    res = "11";
                    break;
                case 7:
                    res = "5";
                    break;
                case 8:
                    res = "8";
                    break;
                case 9:
                    res = "7";
                    break;
                default:
                    return res;
            }

            return res;
        }

        /// <summary>
        /// Values 1 to 12 select a code string and anything else falls back to "315"; several
        /// inputs share a code, so the mapping cannot be reversed.
        /// </summary>
        private static string GetType(int type)
        {
            string res = "315";
            switch (type)
            {
                case 1:
                    res = "3135"; //Telemetry
                    break;
                case 2:
                    res = "315"; //Billboard
                    break;
                case 3:
                    res = "318"; //Buoy
                    break;
                case 4:
                    res = "315"; //Sonobuoy
                    break;
                case 5:
                    res = "3136"; //CTD
                    break;
                case 6:
                    res = "315"; //Drifter
                    break;
                case 7:
                    res = "3135"; // Fixed Wing Aircraft
                    break;
                case 8:
                    res = "3135"; // Drone
                    break;
                case 9:
                    res = "315"; //Equipment Deployed
                    break;
                case 10:
                    res = "315"; //Interviewed
                    break;
                case 11:
                    res = "315"; //Nest Observed
                    break;
                case 12:
                    res = "315"; //Survey Stop
                    break;
            }

            return res; 
        }

        /// <summary>
        /// Parses each digit string back to an int and stores it as four bytes in the machine's
        /// byte order (little-endian on common platforms): longitude at 0, latitude at 4, four zero
        /// bytes at 8. Example: "2729994" parses to 2729994, hex 0x29A80A, written as 0A A8 29 00.
        /// </summary>
        private static byte[] PSEARoutePointArray(string lat, string lng)
        {

            byte[] result_e = BitConverter.GetBytes(int.Parse(lat));
            byte[] result_l = BitConverter.GetBytes(int.Parse(lng));                  


            byte[] unknown = new byte[4];
            byte[] allBytes = new byte[12];
            result_l.CopyTo(allBytes, 0);
            result_e.CopyTo(allBytes, 4);
            unknown.CopyTo(allBytes, 8);
            return allBytes;
        }

        /// <summary>
        /// Drops the sign, scales the absolute value by 100/1.66667 (about 59.99988), then formats
        /// the integer part with at least four digits followed by three digits of the fraction.
        /// Example: 45.5 scales to about 2729.99454, giving 2729 and 994, so "2729994"; -45.5 gives
        /// the same string, so the sign is lost. Values under about 166.67 give seven characters,
        /// larger ones eight.
        /// </summary>
        private static string PSEALatLongConversion(double latitude)
        {
            // The truncated part plus its fractional remainder rebuilds the absolute value, so
            // whole_Latitude equals Math.Abs(latitude).
            double l_1 = Math.Abs(Math.Truncate(latitude));
            double decimal_l = Math.Abs(latitude) - l_1;
            double whole_Latitude = l_1 + decimal_l;
            double CleanLatitude = (whole_Latitude / 1.66667D) * 100D;
            //to truncate the 1/1000 decimal remainder in a string use decimal_1 and multiply by 1000.
            double lat = Math.Truncate((whole_Latitude / 1.66667D) * 100D);
            // Truncating the scaled fraction times 1000 keeps three digits without rounding up,
            // which could otherwise carry into the integer part.
            double decimal_1 = Math.Truncate((CleanLatitude - lat) * 1000D);

            //convert whole lat to integer to use as a string.
            Int32 lat_truc_convert = (int)lat;


            String latstringformat = string.Format(CultureInfo.InvariantCulture, "{0:0000}{1:000}", lat_truc_convert, decimal_1);

            return latstringformat;
        }


        /// <summary>
        /// Assembles a 105-byte record: space at 0, latitude text at 1, three spaces at 8,
        /// longitude text at 11, two spaces at 18, type code at 20, space at 24, colour code at 25,
        /// space at 27, space-padded description at 28, five tail bytes at 100. Unfilled bytes in
        /// shorter fields stay zero, so a three-character type like "315" leaves byte 23 zero and a
        /// one-digit colour leaves byte 26 zero.
        /// </summary>
        private static byte[] PSEAPointArray(string lat, string lng, string description, string newColor, string newType)
        {
            byte[] result_e = Encoding.UTF8.GetBytes(lat);
            byte[] result_l =  Encoding.UTF8.GetBytes(lng);
            byte[] firstSpace = new byte[1] { 0x20 };
            byte[] lat_descriptor = { 0x20, 0x20, 0x20 };
            byte[] type = Encoding.UTF8.GetBytes(newType);
            byte[] color = Encoding.UTF8.GetBytes(newColor);
            byte[] space2 = new byte[] { 0x20, 0x20 };
            byte[] FullSize = new byte[105];
            byte[] byteDescription = Encoding.ASCII.GetBytes("".PadLeft(73, ' '));
            byte[] unknown = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x30 };
            byte[] descriptorString = Encoding.UTF8.GetBytes(Geographic.OfMaxBytes(description, 73));

            FullSize[0] = (Byte)' ';
            result_e.CopyTo(FullSize, 1);
            lat_descriptor.CopyTo(FullSize, 8);
            result_l.CopyTo(FullSize, 11);
            space2.CopyTo(FullSize, 18);
            type.CopyTo(FullSize, 20);
            firstSpace.CopyTo(FullSize, 24);
            color.CopyTo(FullSize, 25);
            firstSpace.CopyTo(FullSize, 27);
            descriptorString.CopyTo(byteDescription, 0);
            // The 73-byte description slot runs to offset 100, and the tail written next starts at
            // 100, so that last byte comes from the tail.
            byteDescription.CopyTo(FullSize, 28);
            unknown.CopyTo(FullSize, 100);
            
            return FullSize;
        }
        /// <summary>
        /// MemoryStream.WriteTo copies the whole buffer regardless of Position, and FileMode.Create
        /// replaces any existing file. The memory stream is disposed here, so callers must not use
        /// it afterward.
        /// </summary>
        public static void SaveWindplots(MemoryStream ms, string filename)
        {
            using (FileStream fileStream = System.IO.File.Open(filename, FileMode.Create, FileAccess.ReadWrite))
            {
                ms.WriteTo(fileStream);
                ms.Dispose();
            }
        }


    }
}
