/*
 * Builds comma-separated exports of a project's points and boundary areas into in-memory streams,
 * returning each stream rewound to position 0 inside a list. CreateFiles and CreateWaypoints each
 * open one MemoryStream with a StreamWriter over it and hand that writer to Waypoints, which
 * writes the rows and flushes. Tracks builds and returns its own stream. Each export starts with a
 * three-field header row and a "#Date:" row stamped with the current UTC time, then one Template
 * row per point, with fields joined by commas. SaveCSV copies a finished stream to a file and
 * disposes the stream.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using WatchfulModels.Utilities;
using WatchfulModels;
using WatchfulModels.ProjectAreas;
using NetTopologySuite.Geometries;

namespace WatchfulCore.Reports
{
    public class FURNO_CSV 
    {
        /// <summary>
        /// Returns a list holding exactly one stream; with no project points the stream is empty.
        /// The writer is never disposed, because disposing a StreamWriter also closes the
        /// MemoryStream the caller still needs to read.
        /// </summary>
        public static List<MemoryStream> CreateFiles(Project project)
        {
            List<MemoryStream> arr = new List<MemoryStream>();
            
            //
            // create MemoryStream
            //
            MemoryStream mem = new MemoryStream();

            //
            // create the writer
            //
            StreamWriter writer = new StreamWriter(mem);

            if (project.ProjectPoints.Count > 0)
            {
                Waypoints(project, writer);
            }

            // Writing leaves the position at the end of the data, so without this rewind a caller
            // reading or copying the stream would get nothing.
            mem.Position = 0;
            arr.Add(mem);
            return arr;
        }

        /// <summary>
        /// Produces the same output as CreateFiles: a single stream with the waypoint rows.
        /// </summary>
        public static List<MemoryStream> CreateWaypoints(Project project)
        {
            List<MemoryStream> arr = new List<MemoryStream>();

            //
            // create MemoryStream
            //
            MemoryStream mem = new MemoryStream();

            //
            // create the writer
            //
            StreamWriter writer = new StreamWriter(mem);

            if (project.ProjectPoints.Count > 0)
            {
                Waypoints(project, writer);
            }

            mem.Position = 0;
            arr.Add(mem);
            return arr;
        }


        /// <summary>
        /// Unlike the waypoint exports, this returns an empty list rather than a list holding an
        /// empty stream when there are no boundary areas.
        /// </summary>
        public static List<MemoryStream> CreateTracks(Project project)
        {
            List<MemoryStream> arr = new List<MemoryStream>();

            if (project.BoundaryAreas.Count > 0)
            {
                arr = Tracks(project);
            }

            return arr;
        }


        /// <summary>
        /// Each row has 18 positional fields, r1 to r18. The header and date rows set only their
        /// first fields, and string.Format writes the unset nulls as empty text, so those rows end
        /// in a run of commas.
        /// </summary>
        public static void Waypoints(Project project, StreamWriter writer)
        {
            List<Template> arr = new List<Template>();

            //
            // add the header, three fields
            //
            Template templateHeader = new Template();
            templateHeader.r1 = "WP";
            templateHeader.r2 = "1";
            templateHeader.r3 = "2";
            arr.Add(templateHeader);

            //
            // add the date time stamp status row
            //
            Template dateTimeStamp = new Template();
            // In a custom format string, "MMM" and "/" follow the current culture, so the month
            // name and separator can vary between machines.
            dateTimeStamp.r1 = string.Format("#Date:{0}", DateTime.UtcNow.ToString("yyyy/MMM/dd HH:mm:ss"));
            arr.Add(dateTimeStamp);

            //
            // process the rows
            //
            int count = 1;
            // Points without geometry are skipped entirely and produce no row.
            foreach (ProjectPoint waypoint in project.ProjectPoints.Where(p => p.Geometry != null))
            {

                Template pp = new Template();

                //
                // set the date
                //
                DateTime date = waypoint.CreatedDate;

                pp.r1 = waypoint.Id.ToString();
                pp.r2 = "1";
                pp.r3 = "1";
                // Geometry Y is taken as latitude and X as longitude. The 4 passed here differs
                // from the 3 that Tracks passes to the same converters.
                pp.r4 = Geographic.LatitudeDec2Furuno(waypoint.Geometry.Y, 4);
                pp.r5 = Geographic.LongitudeDec2Furuno(waypoint.Geometry.X, 4);
                pp.r6 = "10";
                // Commas and line breaks become spaces so a description can't split into extra
                // fields or rows. A null description leaves r7 null, which is written as an empty
                // field.
                pp.r7 = waypoint.Description?.Replace(',', ' ').Replace('\r', ' ').Replace('\n', ' ');
                pp.r8 = "0";
                pp.r9 = "0";
                pp.r10 = "0";
                pp.r11 = "0";
                pp.r12 = "0";
                pp.setDate(date);

                count++;

                arr.Add(pp);
            }

            foreach (Template template in arr)
            {
                writer.WriteLine(string.Format("{0},{1},{2},{3},{4},{5},{6},{7},{8},{9},{10},{11},{12},{13},{14},{15},{16},{17}",
                    template.r1, 
                    template.r2, 
                    template.r3,
                    template.r4,
                    template.r5,
                    template.r6,
                    template.r7,
                    template.r8,
                    template.r9,
                    template.r10,
                    template.r11,
                    template.r12,
                    template.r13,
                    template.r14,
                    template.r15,
                    template.r16,
                    template.r17,
                    template.r18));
            }
            // The flush pushes buffered text into the MemoryStream before the caller rewinds it;
            // without it the stream could be short or empty.
            writer.Flush();

        }

        /// <summary>
        /// Builds rows exactly as Waypoints does, from the same project points, and writes them to
        /// the caller's writer. Only the header row differs: "RT,1,1" instead of "WP,1,2".
        /// </summary>
        public static void Routes(Project project, StreamWriter writer)
        {
            List<Template> arr = new List<Template>();

            //
            // add the header, three fields
            //
            Template templateHeader = new Template();
            templateHeader.r1 = "RT";
            templateHeader.r2 = "1";
            templateHeader.r3 = "1";
            arr.Add(templateHeader);

            //
            // add the date time stamp status row
            //
            Template dateTimeStamp = new Template();
            dateTimeStamp.r1 = string.Format("#Date:{0}", DateTime.UtcNow.ToString("yyyy/MMM/dd HH:mm:ss"));
            arr.Add(dateTimeStamp);

            //
            // process the rows
            //
            int count = 1;
            foreach (ProjectPoint waypoint in project.ProjectPoints.Where(p => p.Geometry != null))
            {

                Template pp = new Template();

                //
                // set the date
                //
                DateTime date = waypoint.CreatedDate;

                pp.r1 = waypoint.Id.ToString();
                pp.r2 = "1";
                pp.r3 = "1";
                pp.r4 = Geographic.LatitudeDec2Furuno(waypoint.Geometry.Y, 4);
                pp.r5 = Geographic.LongitudeDec2Furuno(waypoint.Geometry.X, 4);
                pp.r6 = "10";
                pp.r7 = waypoint.Description?.Replace(',', ' ').Replace('\r', ' ').Replace('\n', ' ');
                pp.r8 = "0";
                pp.r9 = "0";
                pp.r10 = "0";
                pp.r11 = "0";
                pp.r12 = "0";
                pp.setDate(date);

                count++;

                arr.Add(pp);
            }

            foreach (Template template in arr)
            {
                writer.WriteLine(string.Format("{0},{1},{2},{3},{4},{5},{6},{7},{8},{9},{10},{11},{12},{13},{14},{15},{16},{17}",
                    template.r1,
                    template.r2,
                    template.r3,
                    template.r4,
                    template.r5,
                    template.r6,
                    template.r7,
                    template.r8,
                    template.r9,
                    template.r10,
                    template.r11,
                    template.r12,
                    template.r13,
                    template.r14,
                    template.r15,
                    template.r16,
                    template.r17,
                    template.r18));
            }
            writer.Flush();
        }

        /// <summary>
        /// Writes every boundary area into one stream under a single header and date row. Each
        /// vertex of an area's ring becomes one row, and the point counter restarts at 1 for each
        /// area.
        /// </summary>
        public static List<MemoryStream> Tracks(Project project)
        {
            List<MemoryStream> arr = new List<MemoryStream>();
            //
            // create MemoryStream
            //
            MemoryStream mem = new MemoryStream();

            //
            // create the writer
            //
            StreamWriter writer = new StreamWriter(mem);
            List<Template> tracklist = new List<Template>();

            //
            // add the header, three fields
            //
            Template templateHeader = new Template();
            templateHeader.r1 = "TK";
            templateHeader.r2 = "1";
            templateHeader.r3 = "1";
            tracklist.Add(templateHeader);

            //
            // add the date time stamp status row
            //
            Template dateTimeStamp = new Template();
            dateTimeStamp.r1 = string.Format("#Date:{0}", DateTime.UtcNow.ToString("yyyy/MMM/dd HH:mm:ss"));
            tracklist.Add(dateTimeStamp);

            //
            // process the rows
            //
            foreach (BoundaryArea boundaryArea in project.BoundaryAreas)
            {
                // The geometry's well-known text is split on parentheses, and piece 2 is taken as
                // the first ring. For example, "POLYGON ((10 20, 30 40, 10 20))" splits into
                // "POLYGON ", "", "10 20, 30 40, 10 20", "", "", and splitting piece 2 on ", "
                // gives three vertices. For a polygon with holes, only the outer ring is exported.
                string[] coordinates = boundaryArea.Geometry.AsText().Split(new[] { '(', ')' })[2].Split(", ");

                int count = 1;
                // lastrecord is 1 only on an area's first vertex and 0 on every later one. It is
                // written to r15, so the three vertices above yield 1, 0, 0.
                int lastrecord = 1;

                foreach (string pt in coordinates)
                {
                    if (count > 1)
                    {
                        lastrecord = 0;
                    }
                    // Well-known text lists each vertex as "x y", so latLong[0] is longitude and
                    // latLong[1] is latitude. The invariant culture matches its "." decimal point.
                    string[] latLong = pt.Trim().Split(" ");

                    Template trackpoint = new Template();

                    //
                    // set the date
                    //
                    DateTime date = boundaryArea.CreatedDate;

                    // r1 is the vertex's 1-based position within its area, not a project-wide
                    // identifier.
                    trackpoint.r1 = count.ToString();
                    trackpoint.r2 = "0";
                    trackpoint.r3 = Geographic.LatitudeDec2Furuno(Double.Parse(latLong[1], CultureInfo.InvariantCulture), 3);
                    trackpoint.r4 = Geographic.LongitudeDec2Furuno(Double.Parse(latLong[0], CultureInfo.InvariantCulture), 3);
                    trackpoint.r5 = "0";
                    trackpoint.r6 = "0";
                    trackpoint.r7 = "0";
                    trackpoint.r8 = "0";
                    trackpoint.setDateTrk(date);
                    trackpoint.r15 = lastrecord.ToString();
                    trackpoint.r16 = "0";
                    trackpoint.r17 = "10";

                    tracklist.Add(trackpoint);

                    count++;
                }
            }

            foreach (Template template in tracklist)
            {
                // Track rows have 17 fields, one fewer than waypoint rows, because r18 is never
                // written.
                writer.WriteLine(string.Format("{0},{1},{2},{3},{4},{5},{6},{7},{8},{9},{10},{11},{12},{13},{14},{15},{16}",
                    template.r1,
                    template.r2,
                    template.r3,
                    template.r4,
                    template.r5,
                    template.r6,
                    template.r7,
                    template.r8,
                    template.r9,
                    template.r10,
                    template.r11,
                    template.r12,
                    template.r13,
                    template.r14,
                    template.r15,
                    template.r16,
                    template.r17));
            }
            writer.Flush();

            //
            // save it
            //
            mem.Position = 0;
            arr.Add(mem);
            return arr;
        }

        /// <summary>
        /// The copy starts at the stream's current position, so a stream from the Create methods,
        /// already rewound, copies in full. FileMode.Create overwrites any existing file.
        /// </summary>
        public static void SaveCSV(MemoryStream ms, string filename)
        {
            using (var fileStream = File.Open(filename, FileMode.Create, FileAccess.ReadWrite))
            {
                ms.CopyTo(fileStream);
                // After the copy the stream is disposed and can't be read again. If File.Open
                // throws, this line is never reached and the stream stays open.
                ms.Dispose();
            }
        }

    }
}
