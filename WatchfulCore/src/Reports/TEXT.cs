/*
 * Builds a plain-text area conversion report for a project into a MemoryStream. The text starts
 * with a fixed header, then has up to three sections in a fixed order: project points, guard areas
 * and boundary areas. Each geometry is read back from its WKT text. Every coordinate is printed as
 * latitude and longitude in degrees and decimal minutes, along with Loran-C time differences on
 * the NorthEastUsChain. SaveTEXT then copies a finished stream to disk.
 */
using NetTopologySuite.Geometries;
using WatchfulModels;
using WatchfulModels.ProjectAreas;
using WatchfulModels.Utilities;

namespace WatchfulCore.Reports
{
    using LoranCFunctions = WatchfulModels.Utilities.LoranCFunctions;
    public class TEXT
    {
        public static MemoryStream CreateText(Project project)
        {
            MemoryStream ms = new();
            // The writer is never disposed, so the memory stream stays open for the caller. Text
            // reaches the stream only through the Flush near the end.
            StreamWriter sw = new(ms);

            sw.WriteLine("Area Conversion File");
            sw.WriteLine("Latitude and Longitude in WGS84 Datum - Degrees and Decimal Minutes");
            sw.WriteLine("Estimated Loran-C positions are for reference with approximately 15 metres accuracy.");
            sw.WriteLine(" ");

            ICollection<ProjectPoint> points = project.ProjectPoints;

            // Only output if having a project point
            if (points.Count > 0)
            {
                TEXT_waypoint(sw, points);
            }

            ICollection<GuardArea> guardAreas = project.GuardAreas;

            // Only output if having a guard area
            if (guardAreas.Count > 0)
            {
                TEXT_guardAreas(sw, guardAreas);
            }

            // Only output if having a boundary area
            ICollection<BoundaryArea> boundarys = project.BoundaryAreas;
            if (boundarys.Count > 0)
            {
                TEXT_route(sw, boundarys);
            }

            // Flush moves the buffered text into ms, and resetting Position to 0 lets a reader
            // such as SaveTEXT copy from the start. Without both steps the saved file would be
            // truncated or empty.
            sw.Flush();
            ms.Position = 0;

            return ms;
        }

        // Create waypoint
        private static StreamWriter TEXT_waypoint(StreamWriter writer, ICollection<ProjectPoint> points)
        {
            // Write header
            writer.WriteLine(string.Format("Number of Project points {0}.",
            points.Count()));
            writer.WriteLine(" ");


            // The count in the header includes points whose geometry is null, even though those
            // points produce no lines in this loop.
            foreach (ProjectPoint w in points)
            {
                // A null geometry is skipped below.
                Point pnt = w.Geometry;

                if (pnt != null)
                {
                    writer.WriteLine("Point_Name: " + w.Name);
                    writer.WriteLine("Point_Description: " + w.Description);

                    // For WKT "POINT (-70.5 41.2)", splitting on the parentheses gives "-70.5
                    // 41.2" at index 1, and the space split gives ["-70.5", "41.2"]. The code
                    // treats index 1 as latitude and index 0 as longitude.
                    string[] latLng = pnt.AsText().Split(new char[] { '(', ')' })[1].Split(", ")[0].Split(" ");

                    // calculate different positioning system and output
                    string lat = Geographic.LatitudeDDM(double.Parse(latLng[1], System.Globalization.CultureInfo.InvariantCulture), 3);
                    // The invariant culture matches the '.' decimal point that WKT uses. Under a
                    // culture with a comma decimal separator, the parse would misread or reject
                    // the coordinate.
                    string lng = Geographic.LongitudeDDM(double.Parse(latLng[0], System.Globalization.CultureInfo.InvariantCulture), 3);


                    writer.WriteLine("Latitude and Longitude");
                    writer.WriteLine("  lat: " + lat);
                    writer.WriteLine("  lon: " + lng);


                    // loran
                    writer.WriteLine("LORAN C");

                    // Every conversion in this class uses the NorthEastUsChain, whatever the
                    // point's location.
                    var gri = LoranCFunctions.LoranC.LatLongtoLoranC(double.Parse(latLng[1], System.Globalization.CultureInfo.InvariantCulture), double.Parse(latLng[0], System.Globalization.CultureInfo.InvariantCulture), LoranCFunctions.LoranChains.NorthEastUsChain);

                    // Rounding to two places and then applying the invariant "n" format turns
                    // 13797.234 into "13,797.23", with a thousands separator and exactly two
                    // decimals.
                    string s1 = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:n}", Math.Round(gri.Stations[1].TimeInSeconds, 2));
                    string s2 = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:n}", Math.Round(gri.Stations[3].TimeInSeconds, 2));
                    string output = $"{gri.Stations[1]._designation} - {s1}, {gri.Stations[3]._designation} - {s2}";

                    // Only stations 1 and 3 of the conversion result are printed for a project
                    // point, labelled W and Y on a single indented line.
                    writer.WriteLine("  chain 9960 (accuracy <15m)");
                    writer.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, $"    W: {s1} Y: {s2}"));
                    writer.WriteLine(" ");
                }
            }

            return writer;
        }



        // Create track
        private static StreamWriter TEXT_guardAreas(StreamWriter writer, ICollection<GuardArea> guardAreas)
        {
            // Write header
            writer.WriteLine(string.Format("Number of Guard Areas {0}.",
            guardAreas.Count()));
            writer.WriteLine(" ");

            foreach (var guardArea in guardAreas)
            {
                // The name, description and "List of points" lines are written even when the
                // geometry is null; such an area then gets no point lines and no trailing blank
                // line.
                writer.WriteLine(string.Format("Guard Area: {0}", guardArea.Name));
                writer.WriteLine(guardArea.Description);
                writer.WriteLine("List of points");

                LineString line = guardArea.Geometry;

                if (line != null)
                {
                    TEXT_trackPoint(writer, line.AsText());
                }
            }

            return writer;
        }

        // Create trkpt inside track
        private static StreamWriter TEXT_trackPoint(StreamWriter writer, string linestring)
        {

            // Splitting "LINESTRING (-70.1 41.0, -70.2 41.1)" on '(' and ')' puts the coordinate
            // list at index 1, and ", " separates the vertices.
            var track = linestring.Split(new char[] { '(', ')' })[1].Split(", ");
            // Numbering restarts at 1 for each guard area, because each area calls this method
            // separately.
            int i = 1;
            foreach (var item in track)
            {
                // Trim removes any space left around a vertex before it is split into its
                // longitude and latitude parts.
                string[] latLng = item.Trim().Split(" ");

                // calculate different positioning system and output
                string lat = Geographic.LatitudeDDM(double.Parse(latLng[1], System.Globalization.CultureInfo.InvariantCulture), 3);
                string lng = Geographic.LongitudeDDM(double.Parse(latLng[0], System.Globalization.CultureInfo.InvariantCulture), 3);

                // loran
                var gri = LoranCFunctions.LoranC.LatLongtoLoranC(double.Parse(latLng[1], System.Globalization.CultureInfo.InvariantCulture), double.Parse(latLng[0], System.Globalization.CultureInfo.InvariantCulture), LoranCFunctions.LoranChains.NorthEastUsChain);

                string s1 = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:n}", Math.Round(gri.Stations[1].TimeInSeconds, 2));
                string s2 = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:n}", Math.Round(gri.Stations[3].TimeInSeconds, 2));
                string output = $"{gri.Stations[1]._designation} - {s1}, {gri.Stations[3]._designation} - {s2}";


                // Print output
                writer.WriteLine(string.Format("Point {0} - Lat: {1} - Long: {2} ({3})",
                i,
                lat,
                lng,
                output));

                i++;
            }

            writer.WriteLine(" ");

            return writer;
        }

        // Create route
        private static StreamWriter TEXT_route(StreamWriter writer, ICollection<BoundaryArea> boundarys)
        {
            // Write header
            writer.WriteLine(string.Format("Number of Boundary Areas {0}.",
            boundarys.Count()));
            writer.WriteLine(" ");

            // The counter is zero-based and counts every boundary, including those with null
            // geometry, so the first label is "boundary_0_" followed by the name.
            int r = 0;
            foreach (var rte in boundarys)
            {
                // Start - Route
                writer.WriteLine("Boundary");
                writer.WriteLine("boundary_" + r.ToString() + "_" + rte.Name);
                if (rte.Geometry != null)
                {
                    TEXT_routePoint(writer, rte.Geometry.AsText());
                }

                r++;
            }

            return writer;
        }

        // Create rtept inside route
        private static StreamWriter TEXT_routePoint(StreamWriter writer, string linestring)
        {

            // In a WKT such as "POLYGON ((x y, x y))", the doubled opening bracket leaves an empty
            // entry at index 1, so the first coordinate list is at index 2.
            var track = linestring.Split(new char[] { '(', ')' })[2].Split(", ");
            int i = 1;
            foreach (var item in track)
            {
                string[] latLng = item.Trim().Split(" ");

                // calculate different positioning system and output
                string lat = Geographic.LatitudeDDM(double.Parse(latLng[1], System.Globalization.CultureInfo.InvariantCulture), 3);
                string lng = Geographic.LongitudeDDM(double.Parse(latLng[0], System.Globalization.CultureInfo.InvariantCulture), 3);


                var gri = LoranCFunctions.LoranC.LatLongtoLoranC(double.Parse(latLng[1], System.Globalization.CultureInfo.InvariantCulture), double.Parse(latLng[0], System.Globalization.CultureInfo.InvariantCulture), LoranCFunctions.LoranChains.NorthEastUsChain);

                string s1 = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:n}", Math.Round(gri.Stations[1].TimeInSeconds, 2));
                // Boundary points list four stations (1 to 4), whereas project points and guard
                // area points list only stations 1 and 3.
                string s2 = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:n}", Math.Round(gri.Stations[2].TimeInSeconds, 2));
                string s3 = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:n}", Math.Round(gri.Stations[3].TimeInSeconds, 2));
                string s4 = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:n}", Math.Round(gri.Stations[4].TimeInSeconds, 2));
                string output = $"{gri.Stations[1]._designation} - {s1}, {gri.Stations[2]._designation} - {s2}, {gri.Stations[3]._designation} - {s3}," +
                $" {gri.Stations[4]._designation} - {s4}";

                // Print output
                writer.WriteLine(string.Format("Point {0} - Lat: {1} - Long: {2} ({3})", i, lat, lng, output));
                i++;
            }

            // A single blank line follows each boundary's point list; a boundary with null
            // geometry gets none.
            writer.WriteLine(" ");


            return writer;
        }


        public static void SaveTEXT(MemoryStream ms, String filename)
        {
            // FileMode.Create replaces any existing file with this name.
            using (FileStream file = File.Open(filename, FileMode.Create, FileAccess.ReadWrite))
            {
                // CopyTo reads from the stream's current position, so it depends on CreateText
                // having rewound it. The memory stream is disposed here and can't be reused after
                // saving.
                ms.CopyTo(file);
                ms.Dispose();
            }
        }
    }
}
