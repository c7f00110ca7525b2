/*
 * Writes plain-text route data for the Olex chart format into a MemoryStream from the guard areas,
 * boundary areas, project points and survey lines of a project. Each geometry becomes a block: a
 * route header, one line per coordinate holding latitude and longitude in minutes (degrees times
 * 60), a Unix timestamp and a point symbol name, then a Navn line and MTekst lines, ending in a
 * blank line. CreateFileFromProject passes one stream through every writer in a fixed order, and
 * each writer appends at the current position and returns the same stream. The Save methods then
 * write a finished stream to a file, optionally with a gzip copy.
 */
using System;
using System.IO;
using System.Globalization;
using System.Linq;
using WatchfulModels;
using NetTopologySuite.Geometries;
using WatchfulModels.ProjectAreas;
using System.IO.Compression;

namespace WatchfulCore.Reports
{
    public class OLEX
    {
        const string OriginalFileName = "original";
        const string CompressedFileName = "Olex_compressed.gz";

        /// <summary>
        /// Appends every block to one stream in this order: guard areas, boundary areas, project
        /// points that have a geometry, then survey lines. An empty project yields an empty stream.
        /// </summary>
        public static MemoryStream CreateFileFromProject(Project project)
        {
            MemoryStream ms = new MemoryStream();

            foreach (var area in project.GuardAreas)
                ms = GuardArea(area, ms);

            foreach (var area in project.BoundaryAreas)
                ms = BoundaryArea(area, ms);

            // OlexPoints reads Geometry without checking it, so points with no geometry must be
            // removed here.
            foreach (var point in project.ProjectPoints.Where(p => p.Geometry != null))
                ms = OlexPoints(point, ms);

            foreach (var line in project.SurveyLines)
                ms = CreateSurveyLine(line, ms);

            // Each writer leaves the position at the end of what it wrote, so the stream is
            // rewound for readers.
            ms.Position = 0;
            return ms;
        }

        /// <summary>
        /// Appends one route block for the survey line. When the line has no geometry, nothing is
        /// written and the stream is returned unchanged.
        /// </summary>
        private static MemoryStream CreateSurveyLine(SurveyLine line, MemoryStream ms)
        {
            string navn = $"Navn Survey Line{Environment.NewLine}";

            string MTekst = "" +
                $"MTekst 0:Issue: \"Coastline Works Inc\"{Environment.NewLine}" +
                $"MTekst 1:Object: Survey Line{Environment.NewLine}" +
                $"MTekst 2:Detail: {line.Name}{Environment.NewLine}" +
                $"MTekst 3:Contact: Lookout Marine{Environment.NewLine}" +
                $"MTekst 4:Status: ACTIVE{Environment.NewLine}" +
                $"MTekst 5:Tel: +44 (0) 20 7946 0000" +
                $"{Environment.NewLine}";

            string END = $"{Environment.NewLine}{Environment.NewLine}";

            // Whole seconds since the Unix epoch, taken once and repeated on every point line of
            // this block.
            TimeSpan t = DateTime.UtcNow - new DateTime(1970, 1, 1);
            int secondsSinceEpoch = (int)t.TotalSeconds;

            if (line.Geometry != null)
            {
                Coordinate[] coordinates = line.Geometry.Coordinates.ToArray();
               string retningAngivelse = "";
                retningAngivelse = $"Rute Survey Line{Environment.NewLine}" +
                       $"Rutetype Linje{Environment.NewLine}" +
                       $"Linjefarge Lilla{Environment.NewLine}" +
                       $"Fikspos{Environment.NewLine}";

                // For a geometry with no coordinates this is -1, so no index matches, and the
                // header, name and text are written with no point lines.
                int endIndex = coordinates.Count() - 1;
                int index = 0;
                string punktType = "Brunsirkel";
                foreach (Coordinate coord in coordinates)
                {
                    // Only the last coordinate gets the other symbol: with three coordinates,
                    // endIndex is 2, so points 0 and 1 are written as Brunsirkel and point 2 as
                    // Spørsmål.
                    if (index == endIndex)
                    {
                        punktType = "Spørsmål";
                    }
                    double lat = coord.Y;
                    double lon = coord.X;


                    // Degrees are turned into minutes and written with seven decimals and
                    // invariant culture, so a latitude of 58.5 becomes 3510.0000000 whatever the
                    // machine locale.
                    retningAngivelse += $"{((lat * 60).ToString("0.0000000", CultureInfo.InvariantCulture))} {((lon * 60).ToString("0.0000000", CultureInfo.InvariantCulture))} {secondsSinceEpoch} {punktType}";
                    retningAngivelse += Environment.NewLine;
                    index++;
                }
                // The name and text lines follow the point list, and the extra blank line
                // separates this block from the next one in the stream.
                retningAngivelse += navn;
                retningAngivelse += MTekst;
                retningAngivelse += END;
                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(retningAngivelse);
                ms.Write(bytes);
            }



            return ms;
        }




        /// <summary>
        /// Builds a standalone route stream from a polygon given as WKT text, with fixed header
        /// lines and the fixed name "Test Name". Parse errors from malformed input are not caught
        /// and propagate to the caller.
        /// </summary>
        public static MemoryStream SaveOlexEmail(string inPoly)
        {
            TimeSpan t = DateTime.UtcNow - new DateTime(1970, 1, 1);
            int secondsSinceEpoch = (int)t.TotalSeconds;

            // Splitting on both parentheses puts the first ring at index 2. For example, "POLYGON
            // ((1 2, 3 4))" splits into "POLYGON ", "", "1 2, 3 4" and so on, giving the points "1
            // 2" and "3 4". Coordinates must be separated by a comma and one space.
            string[] pointsArr = inPoly.Split(new char[] { '(', ')' })[2].Split(", ");

            string points = "";

            string name = "Test Name";

            points = "'\"Test\"" + Environment.NewLine + Environment.NewLine +
                "Rute uten navn" + Environment.NewLine +
                "Rutetype Linjen" + Environment.NewLine +
                "Linjefarge Rod" + Environment.NewLine +
                "Plottsett 2048" + Environment.NewLine;

            foreach (var point in pointsArr)
            {
                var arr = point.Split(" ");

                // WKT lists x before y, so the second value is the latitude and the first the
                // longitude.
                double dirLat = double.Parse(arr[1], CultureInfo.InvariantCulture);
                double dirLong = double.Parse(arr[0], CultureInfo.InvariantCulture);

                points += $"{((Math.Round(dirLat * 60, 7)).ToString("0.00000", CultureInfo.InvariantCulture))} " 
                    + $"{((Math.Round(dirLong * 60, 7)).ToString("0.0000000", CultureInfo.InvariantCulture))} " 
                    + $"{secondsSinceEpoch} " 
                    + $"Brunsirkel" + Environment.NewLine;
            }

            points += $"Navn {name}" + Environment.NewLine + Environment.NewLine;

            // A new stream over the bytes is returned, starting at position 0, and no other stream
            // is touched.
            return new MemoryStream(System.Text.Encoding.UTF8.GetBytes(points)) { Position = 0 };
        }

        /// <summary>
        /// Appends one single-point route block per coordinate of the point's geometry, using the
        /// symbol chosen by GetType from the point's Type. Geometry must not be null, because it is
        /// dereferenced directly.
        /// </summary>
        public static MemoryStream OlexPoints(ProjectPoint inPoint, MemoryStream ms)
        {
            TimeSpan t = DateTime.UtcNow - new DateTime(1970, 1, 1);
            int secondsSinceEpoch = (int)t.TotalSeconds;

            Coordinate[] coordinates = inPoint.Geometry.Coordinates.ToArray();

            string points = "";
            string baseName = inPoint.Name;
            int i = 1;

            foreach (Coordinate coord in coordinates)
            {
                double lat = coord.Y;
                double lon = coord.X;

                // Each coordinate is written as its own unnamed route with one point, rather than
                // as one route with several points.
                points += "Rute uten navn" + Environment.NewLine +
                "Plottsett 512" + Environment.NewLine;

                points += $"{((Math.Round(lat * 60, 7)).ToString("0.0000000", CultureInfo.InvariantCulture))} {((Math.Round(lon * 60, 7)).ToString("0.0000000", CultureInfo.InvariantCulture))} {secondsSinceEpoch} {GetType(inPoint.Type)}{Environment.NewLine}";
               
                // Names are numbered from 1, so a point named "Buoy" with two coordinates yields
                // "Buoy1" and "Buoy2".
                points += $"Navn {baseName + i.ToString()}" + Environment.NewLine + Environment.NewLine;
                i++;
            }
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(points);
            ms.Write(bytes);

            return ms;
        }


        /// <summary>
        /// Writes three blocks for the guard area, always in this order: its own outline, then the
        /// inner buffer zone, then the outer buffer zone.
        /// </summary>
        public static MemoryStream GuardArea(GuardArea area, MemoryStream ms)
        {
            ms = guardAreaLine(area, ms);
            ms = innerGuardArea(area, ms);
            ms = outerGuardArea(area, ms);

            return ms;
        }

        /// <summary>
        /// Writes the guard area's own geometry as a route block using the same layout as
        /// CreateSurveyLine.
        /// </summary>
        private static MemoryStream guardAreaLine(GuardArea area, MemoryStream ms)
        {
            string navn = $"Navn Boundary Line{Environment.NewLine}";

            string MTekst = "" +
                $"MTekst 0:Issue: \"Coastline Works Inc\"" + Environment.NewLine +
                $"MTekst 1:Object: Guard Area Line {area.Name}" + Environment.NewLine +
                $"MTekst 2:Detail: {area.Description}" + Environment.NewLine +
                $"MTekst 3:Contact: Quaribex" + Environment.NewLine +
                $"MTekst 4:Status: ACTIVE" + Environment.NewLine +
                $"MTekst 5:Tel: +44 (0) 20 7946 0000" +
                $"{Environment.NewLine}";

            string END = $"{Environment.NewLine}{Environment.NewLine}";

            TimeSpan t = DateTime.UtcNow - new DateTime(1970, 1, 1);
            int secondsSinceEpoch = (int)t.TotalSeconds;

            NetTopologySuite.IO.WKTReader wktReader = new NetTopologySuite.IO.WKTReader();

            // Unlike the buffer-zone writers, this line dereferences Geometry directly, so a guard
            // area with no geometry throws here.
            Coordinate[] coordinates = area.Geometry.Coordinates.ToArray();
            string retningAngivelse = "";
            retningAngivelse = $"Rute Boundary Line{Environment.NewLine}" +
                   $"Rutetype Linje{Environment.NewLine}" +
                   $"Linjefarge Lilla{Environment.NewLine}" +
                   $"Fikspos{Environment.NewLine}";

            // Nullable because coordinates may be null; null never equals an index, so no point is
            // switched to the last-point symbol in that case.
            int? endIndex = coordinates?.Count() - 1;
            int index = 0;
            string punktType = "Brunsirkel";
            if (coordinates != null)
            {
                foreach (Coordinate coord in coordinates)
                {
                    if (index == endIndex)
                    {
                        punktType = "Spørsmål";
                    }
                    double lat = coord.Y;
                    double lon = coord.X;


                    retningAngivelse += $"{((lat * 60).ToString("0.0000000", CultureInfo.InvariantCulture))} {((lon * 60).ToString("0.0000000", CultureInfo.InvariantCulture))} {secondsSinceEpoch} {punktType}";
                    retningAngivelse += Environment.NewLine;
                    index++;
                }
            }

            retningAngivelse += navn;
            retningAngivelse += MTekst;
            retningAngivelse += END;
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(retningAngivelse);
            ms.Write(bytes);

            return ms;
        }

        /// <summary>
        /// Writes the inner buffer zone as a route block. When InnerBufferZone is null, the header,
        /// name and text lines are still written, with no point lines.
        /// </summary>
        private static MemoryStream innerGuardArea(GuardArea area, MemoryStream ms)
        {
            string navn = $"Navn Boundary Line{Environment.NewLine}";

            string MTekst = "" +
                $"MTekst 0:Issue: \"Coastline Works Inc\"" + Environment.NewLine +
                $"MTekst 1:Object: Inner Guard Area {area.Name}" + Environment.NewLine +
                $"MTekst 2:Detail: {area.Description}" + Environment.NewLine +
                $"MTekst 3:Contact: Quaribex" + Environment.NewLine +
                $"MTekst 4:Status: ACTIVE" + Environment.NewLine +
                $"MTekst 5:Tel: +44 (0) 20 7946 0000" +
                $"{Environment.NewLine}";

            string END = $"{Environment.NewLine}{Environment.NewLine}";

            TimeSpan t = DateTime.UtcNow - new DateTime(1970, 1, 1);
            int secondsSinceEpoch = (int)t.TotalSeconds;

            var wBuffer = area.InnerBufferZone;

            Coordinate[] coordinates = wBuffer?.Coordinates.ToArray();
            string retningAngivelse = "";
            retningAngivelse = $"Rute Boundary Line{Environment.NewLine}" +
                   $"Rutetype Linje{Environment.NewLine}" +
                   $"Linjefarge Lilla{Environment.NewLine}" +
                   $"Fikspos{Environment.NewLine}";

            int? endIndex = coordinates?.Count() - 1;
            int index = 0;
            string punktType = "Brunsirkel";
            if (coordinates != null)
            {
                foreach (Coordinate coord in coordinates)
                {
                    if (index == endIndex)
                    {
                        punktType = "Spørsmål";
                    }
                    double lat = coord.Y;
                    double lon = coord.X;


                    retningAngivelse += $"{((lat * 60).ToString("0.0000000", CultureInfo.InvariantCulture))} {((lon * 60).ToString("0.0000000", CultureInfo.InvariantCulture))} {secondsSinceEpoch} {punktType}";
                    retningAngivelse += Environment.NewLine;
                    index++;
                }
            }

            retningAngivelse += navn;
            retningAngivelse += MTekst;
            retningAngivelse += END;
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(retningAngivelse);
            ms.Write(bytes);

            return ms;
        }

        /// <summary>
        /// Same as innerGuardArea, but it reads OuterBufferZone and labels the text as the outer
        /// guard area.
        /// </summary>
        private static MemoryStream outerGuardArea(GuardArea area, MemoryStream ms)
        {
            string navn = $"Navn Boundary Line{Environment.NewLine}";

            string MTekst = "" +
                $"MTekst 0:Issue: \"Coastline Works Inc\"" + Environment.NewLine +
                $"MTekst 1:Object: Outer Guard Area {area.Name}" + Environment.NewLine +
                $"MTekst 2:Detail: {area.Description}" + Environment.NewLine +
                $"MTekst 3:Contact: Quaribex" + Environment.NewLine +
                $"MTekst 4:Status: ACTIVE" + Environment.NewLine +
                $"MTekst 5:Tel: +44 (0) 20 7946 0000" +
                $"{Environment.NewLine}";

            string END = $"{Environment.NewLine}{Environment.NewLine}";

            TimeSpan t = DateTime.UtcNow - new DateTime(1970, 1, 1);
            int secondsSinceEpoch = (int)t.TotalSeconds;

            var wBuffer = area.OuterBufferZone;

            Coordinate[] coordinates = wBuffer?.Coordinates.ToArray();
            string retningAngivelse = "";
            retningAngivelse = $"Rute Boundary Line{Environment.NewLine}" +
                   $"Rutetype Linje{Environment.NewLine}" +
                   $"Linjefarge Lilla{Environment.NewLine}" +
                   $"Fikspos{Environment.NewLine}";

            int? endIndex = coordinates?.Count() - 1;
            int index = 0;
            string punktType = "Brunsirkel";
            if (coordinates != null)
            {
                foreach (Coordinate coord in coordinates)
                {
                    if (index == endIndex)
                    {
                        punktType = "Spørsmål";
                    }
                    double lat = coord.Y;
                    double lon = coord.X;


                    retningAngivelse += $"{((lat * 60).ToString("0.0000000", CultureInfo.InvariantCulture))} {((lon * 60).ToString("0.0000000", CultureInfo.InvariantCulture))} {secondsSinceEpoch} {punktType}";
                    retningAngivelse += Environment.NewLine;
                    index++;
                }
            }

            retningAngivelse += navn;
            retningAngivelse += MTekst;
            retningAngivelse += END;
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(retningAngivelse);
            ms.Write(bytes);

            return ms;
        }

        /// <summary>
        /// Writes a boundary area as a route block. A null Geometry is tolerated and yields a block
        /// with no point lines. The MTekst 0 line shows StartDate as a short date in the current
        /// culture, so its format depends on the machine locale.
        /// </summary>
        public static MemoryStream BoundaryArea(BoundaryArea area, MemoryStream ms)
        {
            string navn = $"Navn Boundary Line{Environment.NewLine}";

            string MTekst = "" +
                $"MTekst 0:Issue: {area.StartDate.ToShortDateString()}" + Environment.NewLine +
                $"MTekst 1:Object: Boundary Line {area.Name}" + Environment.NewLine +
                $"MTekst 2:Detail: {area.Description}" + Environment.NewLine +
                $"MTekst 3:Contact: Quaribex" + Environment.NewLine +
                $"MTekst 4:Status: ACTIVE" + Environment.NewLine +
                $"MTekst 5:Tel: +1 (555) 010 0000" +
                $"{Environment.NewLine}";

            string END = $"{Environment.NewLine}{Environment.NewLine}";

            TimeSpan t = DateTime.UtcNow - new DateTime(1970, 1, 1);
            int secondsSinceEpoch = (int)t.TotalSeconds;

            Coordinate[] coordinates = area.Geometry?.Coordinates.ToArray();
            string retningAngivelse = "";
            retningAngivelse = $"Rute Boundary Line{Environment.NewLine}" +
                   $"Rutetype Linje{Environment.NewLine}" +
                   $"Linjefarge Lilla{Environment.NewLine}" +
                   $"Fikspos{Environment.NewLine}";

            int? endIndex = coordinates?.Count() - 1;
            int index = 0;
            string punktType = "Brunsirkel";

            if (coordinates != null)
            {
                foreach (Coordinate coord in coordinates)
                {
                    if (index == endIndex)
                    {
                        punktType = "Spørsmål";
                    }
                    double lat = coord.Y;
                    double lon = coord.X;

                    retningAngivelse += $"{((lat * 60).ToString("0.0000000", CultureInfo.InvariantCulture))} {((lon * 60).ToString("0.0000000", CultureInfo.InvariantCulture))} {secondsSinceEpoch} {punktType}";
                    retningAngivelse += Environment.NewLine;
                    index++;
                }
            }

            retningAngivelse += navn;
            retningAngivelse += MTekst;
            retningAngivelse += END;
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(retningAngivelse);
            ms.Write(bytes);

            return ms;
        }

        /// <summary>
        /// Returns a new empty stream and writes nothing.
        /// </summary>
        public static MemoryStream SinglePoint()
        {
            return new MemoryStream();
        }

        /// <summary>
        /// Saves a copy of the file and a gzip-compressed copy to the given paths
        /// </summary>
        public static FileStream SaveCompressedFile(MemoryStream ms, string fileName, string compressedFileName)
        {
            // Rewinding matters for CopyTo below. WriteTo ignores Position and does not move it,
            // so both copies start from the first byte.
            ms.Position = 0;
            using (FileStream file = File.Open(fileName, FileMode.Create, FileAccess.ReadWrite))
            {
                ms.WriteTo(file);

                using (FileStream compressedFile = File.Open(compressedFileName, FileMode.Create, FileAccess.ReadWrite))
                {
                    // Disposing the GZipStream finishes the compressed data and also closes
                    // compressedFile.
                    using (GZipStream compressionStream = new GZipStream(compressedFile, CompressionMode.Compress))
                    {
                        ms.CopyTo(compressionStream);
                        // Returning from inside the using blocks disposes all three streams before
                        // the caller receives the FileStream, so it comes back already closed.
                        return compressedFile;
                    }
                }
            }
        }

        /// <summary>
        /// Maps a marker type value to an Olex symbol name. Unmatched values fall back to Gulkryss,
        /// and several types share a symbol: Black and Pelagic both give Grønnpyramide, and Benthic
        /// and Piles give Gulkryss.
        /// </summary>
        private static string GetType(int type)
        {
            string asset = "Gulkryss";
            switch (type)
            {
                case (int)OlexMarkerType.Blue:
                    asset = "Blakryss";
                    break;
                case (int)OlexMarkerType.Green:
                    asset = "Grønnramme";
                    break;
                case (int)OlexMarkerType.Red:
                    asset = "Kryss";
                    break;
                case (int)OlexMarkerType.Orange:
                    asset = "Rødpyramide";
                    break;
                case (int)OlexMarkerType.Yellow:
                    asset = "Garnstart";
                    break;
                case (int)OlexMarkerType.White:
                    asset = "Gulfare";
                    break;
                case (int)OlexMarkerType.Black:
                    asset = "Grønnpyramide";
                    break;
                case (int)OlexMarkerType.Pelagic:
                    asset = "Grønnpyramide";
                    break;
                case (int)OlexMarkerType.Benthic:
                    asset = "Gulkryss";
                    break;
                case (int)OlexMarkerType.Piles:
                    asset = "Gulkryss";
                    break;
            }
            return asset;
        }

        /// <summary>
        /// Writes the whole stream to the given path, replacing any existing file, then disposes
        /// the stream, so callers must not reuse it.
        /// </summary>
        public static void SaveOlex(MemoryStream ms, string filename)
        {
            using (FileStream file = File.Open(filename, FileMode.Create, FileAccess.ReadWrite))
            {
                ms.WriteTo(file);
                ms.Dispose();
            }
        }
    }

}
