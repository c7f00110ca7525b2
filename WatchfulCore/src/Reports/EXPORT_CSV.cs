/*
 * Exports a project's points and boundary areas as comma-separated text in memory streams.
 * Waypoints and Routes write one row per point that has geometry, and Tracks writes one row per
 * vertex of each boundary area. Every row carries decimal-degree and degree-decimal-minute
 * coordinates plus four Loran-C times from the north-east US chain. Each writer builds a header
 * row and the data rows as Template objects, then prints them all through the same column layout
 * and CsvField. The Create methods wrap the output in a rewound stream, and SaveCSV copies a
 * stream to a file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using static WatchfulCore.Reports.PDF;
using WatchfulModels;
using System.Globalization;
using WatchfulModels.ProjectAreas;
using NetTopologySuite.Geometries;
using WatchfulModels.Utilities.LoranCFunctions;
using WatchfulModels.Utilities;
using System.Resources;
using WatchfulLocalSqliteDatabase.Repositories;

namespace WatchfulCore.Reports
{
    public class EXPORT_CSV
    {
        /// <summary>
        /// Returns a one-element list holding the waypoint CSV. When the project has no points the
        /// stream is empty, without even a header row, because Waypoints is skipped.
        /// </summary>
        public static List<MemoryStream> CreateFiles(Project project)
        {
            List<MemoryStream> memoryStreams = new List<MemoryStream>{ };

            MemoryStream m = new MemoryStream();
            // The writer is never disposed, because disposing a StreamWriter closes its underlying
            // stream and would leave m unreadable for the caller.
            StreamWriter sw = new StreamWriter(m);

            if (project.ProjectPoints.Count > 0)
            {
                Waypoints(project, sw);

            }

            // Waypoints has flushed the writer, so the bytes are already in m, and rewinding lets
            // the caller read or copy from the start.
            m.Position = 0;
            memoryStreams.Add(m);

            return memoryStreams;
        }

        /// <summary>
        /// Behaves the same as CreateFiles: one stream, which is empty when there are no project
        /// points.
        /// </summary>
        public static List<MemoryStream> CreateWaypoints(Project project)
        {
            List<MemoryStream> memoryStreams = new List<MemoryStream> { };
            MemoryStream m = new MemoryStream();
            StreamWriter sw = new StreamWriter(m);

            if (project.ProjectPoints.Count > 0)
            {
                Waypoints(project, sw);
            }

            m.Position = 0;
            memoryStreams.Add(m);

            return memoryStreams;
        }

        /// <summary>
        /// Unlike the waypoint methods, this returns an empty list, not a list holding an empty
        /// stream, when the project has no boundary areas.
        /// </summary>
        public static List<MemoryStream> CreateTracks(Project project)
        {
            List<MemoryStream> memoryStreams = new List<MemoryStream> { };

            if (project.BoundaryAreas.Count > 0)
            {
                memoryStreams = Tracks(project);
            }

            return memoryStreams;
        }

        /// <summary>
        /// Writes a header row and then one row per project point with non-null geometry, numbering
        /// the rows from 1 in enumeration order. The caller owns writer, and it is flushed but not
        /// closed.
        /// </summary>
        public static void Waypoints(Project project, StreamWriter writer)
        {   
            // Template here resolves to the nested eleven-column EXPORT_CSV.Template, not to the
            // namespace-level class that has date fields.
            List<Template> templates = new List<Template>();
            Template template = new Template();
            // The first row holds the column titles and goes through the same format string as the
            // data, so the W, X, Y and Z titles also come out quoted.
            template.r1 = "id";
            template.r2 = "Latitude dd";
            template.r3 = "longitude dd";
            template.r4 = "Name";
            template.r5 = "Description";
            template.r6 = "Latitude ddm";
            template.r7 = "Longitude ddm";
            template.r8 = "W";
            template.r9 = "X";
            template.r10 = "Y";
            template.r11 = "Z";
            templates.Add(template);
            // Only points that pass the geometry filter are counted, so a skipped point leaves no
            // gap in the numbering.
            int id = 1;

            foreach (ProjectPoint point in project.ProjectPoints.Where(p => p.Geometry != null))
            {
                // Geometry Y is passed as latitude and X as longitude, matching the column titles.
                GroupRepetitionInterval interval = WatchfulModels.Utilities.LoranCFunctions.LoranC.LatLongtoLoranC(point.Geometry.Y, point.Geometry.X, LoranChains.NorthEastUsChain);

                // Stations entries 1 to 4 fill the W, X, Y and Z columns, and entry 0 is not
                // written. Rounding to two places with the invariant n format adds group
                // separators, so 14123.456 becomes "14,123.46", which is why these four fields are
                // always wrapped in quotes.
                string usWhiskeyTime = String.Format(CultureInfo.InvariantCulture, "{0:n}", Math.Round(interval.Stations[1].TimeInSeconds, 2));
                string usXrayTime = String.Format(CultureInfo.InvariantCulture, "{0:n}", Math.Round(interval.Stations[2].TimeInSeconds, 2));
                string usYankeeTime = String.Format(CultureInfo.InvariantCulture, "{0:n}", Math.Round(interval.Stations[3].TimeInSeconds, 2));
                string usZuluTime = String.Format(CultureInfo.InvariantCulture, "{0:n}", Math.Round(interval.Stations[4].TimeInSeconds, 2));
                Template template1 = new Template();
                template1.r1 = id.ToString();
                template1.r2 = point.Geometry.Y.ToString(CultureInfo.InvariantCulture);
                template1.r3 = point.Geometry.X.ToString(CultureInfo.InvariantCulture);
                // Name must be non-null because ToString is called on it. A null Description is
                // allowed and prints as an empty field.
                template1.r4 = point.Name.ToString();
                template1.r5 = point.Description;
                template1.r6 = Geographic.LatitudeDDM(point.Geometry.Y);
                template1.r7 = Geographic.LongitudeDDM(point.Geometry.X);
                template1.r8 = usWhiskeyTime;
                template1.r9 = usXrayTime;
                template1.r10 = usYankeeTime;
                template1.r11 = usZuluTime;
                id++;
                templates.Add(template1);

            }
            foreach (Template template2 in templates)
            {
                // The last four fields are always quoted. Name and description are quoted when they need it.
                writer.WriteLine(string.Format("{0},{1},{2},{3},{4},{5},{6},\"{7}\",\"{8}\",\"{9}\",\"{10}\""
                    , template2.r1, template2.r2, template2.r3, CsvField(template2.r4), CsvField(template2.r5), template2.r6, template2.r7, template2.r8, template2.r9, template2.r10, template2.r11));
            }
            // StreamWriter buffers its output, and without this flush the caller's stream could
            // lack the last rows or be empty.
            writer.Flush();
        }

        /// <summary>
        /// Quotes a field only when it holds a comma, a double quote, a carriage return or a line
        /// feed, doubling any inner quotes, so Bay "A", north becomes "Bay ""A"", north". Null and
        /// plain values pass through unchanged, and string.Format prints null as an empty field.
        /// </summary>
        internal static string CsvField(string value)
        {
            if (value != null && value.IndexOfAny(new char[] { ',', '"', '\r', '\n' }) >= 0)
            {
                return "\"" + value.Replace("\"", "\"\"") + "\"";
            }
            return value;
        }
        /// <summary>
        /// Produces the same columns and rows as Waypoints, except that the id column holds each
        /// point's own Id rather than a running row number.
        /// </summary>
        public static void Routes(Project project, StreamWriter writer)
        {
            List<Template> templates = new List<Template>();
            Template template = new Template();
            template.r1 = "id";
            template.r2 = "Latitude dd";
            template.r3 = "longitude dd";
            template.r4 = "Name";
            template.r5 = "Description";
            template.r6 = "Latitude ddm";
            template.r7 = "Longitude ddm";
            template.r8 = "W";
            template.r9 = "X";
            template.r10 = "Y";
            template.r11 = "Z";
            templates.Add(template);
            int id = 1;

            foreach (ProjectPoint point in project.ProjectPoints.Where(p => p.Geometry != null))
            {
                GroupRepetitionInterval interval = WatchfulModels.Utilities.LoranCFunctions.LoranC.LatLongtoLoranC(point.Geometry.Y, point.Geometry.X, LoranChains.NorthEastUsChain);

                string usWhiskeyTime = String.Format(CultureInfo.InvariantCulture, "{0:n}", Math.Round(interval.Stations[1].TimeInSeconds, 2));
                string usXrayTime = String.Format(CultureInfo.InvariantCulture, "{0:n}", Math.Round(interval.Stations[2].TimeInSeconds, 2));
                string usYankeeTime = String.Format(CultureInfo.InvariantCulture, "{0:n}", Math.Round(interval.Stations[3].TimeInSeconds, 2));
                string usZuluTime = String.Format(CultureInfo.InvariantCulture, "{0:n}", Math.Round(interval.Stations[4].TimeInSeconds, 2));
                Template template1 = new Template();
                template1.r1 = point.Id.ToString();
                template1.r2 = point.Geometry.Y.ToString(CultureInfo.InvariantCulture);
                template1.r3 = point.Geometry.X.ToString(CultureInfo.InvariantCulture);
                template1.r4 = point.Name.ToString();
                template1.r5 = point.Description;
                template1.r6 = Geographic.LatitudeDDM(point.Geometry.Y);
                template1.r7 = Geographic.LongitudeDDM(point.Geometry.X);
                template1.r8 = usWhiskeyTime;
                template1.r9 = usXrayTime;
                template1.r10 = usYankeeTime;
                template1.r11 = usZuluTime;
                id++;
                templates.Add(template1);

            }

            foreach (Template template2 in templates)
            {
                writer.WriteLine(string.Format("{0},{1},{2},{3},{4},{5},{6},\"{7}\",\"{8}\",\"{9}\",\"{10}\""
                    , template2.r1, template2.r2, template2.r3, CsvField(template2.r4), CsvField(template2.r5), template2.r6, template2.r7, template2.r8, template2.r9, template2.r10, template2.r11));
            }
            writer.Flush();
        }

        /// <summary>
        /// Writes every boundary area into a single stream. It puts one header row first, then one
        /// row per vertex, with the id restarting at 1 for each area, so ids repeat across areas
        /// and only Name and Description tell the areas apart.
        /// </summary>
        public static List<MemoryStream> Tracks(Project project)
        {
            List<MemoryStream> memoryStreams = new List<MemoryStream>{ };

            MemoryStream m = new MemoryStream();
            StreamWriter sw = new StreamWriter(m);

            List<Template> templates = new List<Template>();
            Template template = new Template();
            template.r1 = "id";
            template.r2 = "Latitude dd";
            template.r3 = "longitude dd";
            template.r4 = "Name";
            template.r5 = "Description";
            template.r6 = "Latitude ddm";
            template.r7 = "Longitude ddm";
            template.r8 = "W";
            template.r9 = "X";
            template.r10 = "Y";
            template.r11 = "Z";
            templates.Add(template);

            foreach (BoundaryArea track in project.BoundaryAreas)
            {
                // Pulls the first coordinate list out of the geometry's WKT text. For POLYGON ((1
                // 2, 3 4, 1 2)), splitting on both parentheses gives "POLYGON ", "", "1 2, 3 4, 1
                // 2" and so on, so element 2 is the outer ring and any inner rings are not
                // exported. The closing vertex repeats the first, giving a repeated row.
                string[] pointStrings = track.Geometry.AsText().Split(new char[] { '(', ')' })[2].Split(", ");
                int secondaryId = 1;
                foreach (string pointString in pointStrings)
                {
                    // WKT lists x before y, so split[0] is longitude and split[1] is latitude.
                    // Both are parsed with the invariant culture to match the dot decimal
                    // separator.
                    string[] split = pointString.Trim().Split(" ");

                    GroupRepetitionInterval interval = WatchfulModels.Utilities.LoranCFunctions.LoranC.LatLongtoLoranC(double.Parse(split[1], CultureInfo.InvariantCulture), double.Parse(split[0], CultureInfo.InvariantCulture), LoranChains.NorthEastUsChain);

                    string usWhiskeyTime = String.Format(CultureInfo.InvariantCulture, "{0:n}", Math.Round(interval.Stations[1].TimeInSeconds, 2));
                    string usXrayTime = String.Format(CultureInfo.InvariantCulture, "{0:n}", Math.Round(interval.Stations[2].TimeInSeconds, 2));
                    string usYankeeTime = String.Format(CultureInfo.InvariantCulture, "{0:n}", Math.Round(interval.Stations[3].TimeInSeconds, 2));
                    string usZuluTime = String.Format(CultureInfo.InvariantCulture, "{0:n}", Math.Round(interval.Stations[4].TimeInSeconds, 2));
                    Template template1 = new Template();
                    template1.r1 = secondaryId.ToString();
                    // Parsing and printing again normalises the number text, so "41.500" becomes
                    // "41.5".
                    template1.r2 = double.Parse(split[1], CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
                    template1.r3 = double.Parse(split[0], CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
                    template1.r4 = track.Name.ToString();
                    template1.r5 = track.Description;
                    template1.r6 = Geographic.LatitudeDDM(double.Parse(split[1], CultureInfo.InvariantCulture));
                    template1.r7 = Geographic.LongitudeDDM(double.Parse(split[0], CultureInfo.InvariantCulture));
                    template1.r8 = usWhiskeyTime;
                    template1.r9 = usXrayTime;
                    template1.r10 = usYankeeTime;
                    template1.r11 = usZuluTime;
                    secondaryId++;
                    templates.Add(template1);
                }
            }

            // Each row uses the Waypoints layout: id, coordinates, Name and Description quoted
            // when needed, the ddm coordinates, then the four always-quoted times.
            foreach (Template template2 in templates)
            {
                sw.WriteLine(string.Format("{0},{1},{2},{3},{4},{5},{6},\"{7}\",\"{8}\",\"{9}\",\"{10}\""
                    , template2.r1, template2.r2, template2.r3, CsvField(template2.r4), CsvField(template2.r5), template2.r6, template2.r7, template2.r8, template2.r9, template2.r10, template2.r11));
            }
            // The data must be flushed before rewinding, and the writer stays undisposed so that m
            // remains open for the caller.
            sw.Flush();

            m.Position = 0;

            memoryStreams.Add(m);
            return memoryStreams;
        }

        /// <summary>
        /// Creates or overwrites filename and copies ms into it from the stream's current position,
        /// so a stream from the Create methods should be passed before it has been read. ms is
        /// disposed afterwards and cannot be reused by the caller.
        /// </summary>
        public static void SaveCSV(MemoryStream ms, string filename)
        {
            using (FileStream fileStream = System.IO.File.Open(filename, FileMode.Create, FileAccess.ReadWrite))
            {
                ms.CopyTo(fileStream);
                ms.Dispose();
            }
        }
        /// <summary>
        /// The eleven properties map in order to the eleven CSV columns, with r1 as the id and r8
        /// to r11 as the W to Z times.
        /// </summary>
        internal class Template
        {
            public string r1 { get; set; }
            public string r2 { get; set; }
            public string r3 { get; set; }   
            public string r4 { get; set; }
            public string r5 { get; set; }
            public string r6 { get; set; }
            public string r7 { get; set; }
            public string r8 { get; set; }
            public string r9 { get; set; }
            public string r10 { get; set; }
            public string r11 { get; set; }
        }


    }
    /// <summary>
    /// Row holder with eighteen columns and date helpers. Inside EXPORT_CSV the name Template
    /// resolves to the nested class instead of this one.
    /// </summary>
    internal class Template
    {
        public string r1 { get; set; }
        public string r2 { get; set; }
        public string r3 { get; set; }
        public string r4 { get; set; }
        public string r5 { get; set; }
        public string r6 { get; set; }
        public string r7 { get; set; }
        public string r8 { get; set; }
        public string r9 { get; set; }
        public string r10 { get; set; }
        public string r11 { get; set; }        
        public string r12 { get; set; }
        public string r13 { get; set; }
        public string r14 { get; set; }
        public string r15 { get; set; }
        public string r16 { get; set; }
        public string r17 { get; set; }
        public string r18 { get; set; }

        /// <summary>
        /// Puts the year, the two-digit month and the two-digit day in r13 to r15 and zeros in r16
        /// to r18, so a date in March gives r14 = "03" and the time of day is dropped. Formatting
        /// uses the current culture.
        /// </summary>
        public void setDate(DateTime datetime)
        {
            r13 = datetime.ToString("yyyy");
            r14 = datetime.ToString("MM");
            r15 = datetime.ToString("dd");
            r16 = "0";
            r17 = "0";
            r18 = "0";
        }
        /// <summary>
        /// Same split as setDate, shifted four columns earlier into r9 to r14.
        /// </summary>
        public void setDateTrk(DateTime datetime)
        {
            r9 = datetime.ToString("yyyy");
            r10 = datetime.ToString("MM");
            r11 = datetime.ToString("dd");
            r12 = "0";
            r13 = "0";
            r14 = "0";
        }
    }
}
