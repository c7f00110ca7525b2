/*
 * Builds a route document in XML in memory from a project's points. It writes a `route` root
 * holding a fixed `routeInfo` element and, when the project has points, a `waypoints` list.
 * Coordinates are read by splitting each geometry's well-known text (WKT) on parentheses, commas
 * and spaces; x becomes `lon` and y becomes `lat`. Private GPX helpers write `trk`/`rte` elements
 * with a colour extension for guard areas, boundaries, survey lines and buffer zones, using the
 * same text splitting. `SaveGPX` copies a finished stream to a file and then disposes that stream.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.IO;

using WatchfulModels;
using WatchfulModels.ProjectAreas;


namespace WatchfulCore.Reports
{
    public class RTZ
    {
        /// <summary>
        /// Returns the stream rewound to position 0, and the caller owns it.
        /// `project.ProjectPoints` must not be null, because `Count` is read on it directly.
        /// </summary>
        public static System.IO.MemoryStream CreateRtz(WatchfulModels.Project project)
        {
            var settings = new XmlWriterSettings { Indent = true };
            var ms = new MemoryStream();
            // Disposing the writer at the end of this block flushes its buffered output into `ms`.
            // With default settings the writer does not close `ms`, so the stream can still be
            // rewound and returned.
            using (XmlWriter xmlWriter = XmlWriter.Create(ms, settings))
            {
                xmlWriter.WriteStartDocument();

                xmlWriter.WriteStartElement("route", "http://www.cirm.org/RTZ/1/2");
                // Declares the `re` prefix for the same namespace the root already uses as its
                // default, so that namespace is reachable both unprefixed and through `re`.
                xmlWriter.WriteAttributeString("xmlns", "re", null, "http://www.cirm.org/RTZ/1/2");
                xmlWriter.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
                xmlWriter.WriteAttributeString("version", "1.2");

                xmlWriter.WriteStartElement("routeInfo");
                xmlWriter.WriteAttributeString("routeName", "BasicRoute");
                xmlWriter.WriteEndElement();

                var projectPoints = project.ProjectPoints;
                // With no points, no `waypoints` element is written, leaving only `routeInfo`
                // inside `route`.
                if (projectPoints.Count > 0)
                {
                    RTZ_waypoint(xmlWriter, projectPoints);
                }
                var guardAreas = project.GuardAreas;


                xmlWriter.WriteEndElement();

                xmlWriter.WriteEndDocument();
            }
            ms.Position = 0;
            return ms;
        }

        /// <summary>
        /// Writes one `waypoint` per point that has a geometry, using only the first coordinate of
        /// that geometry's text. Returns the same writer it was given.
        /// </summary>
        private static XmlWriter RTZ_waypoint(XmlWriter writer, ICollection<ProjectPoint> points)
        {
            writer.WriteStartElement("waypoints");

            // The counter advances only when a waypoint is written, so ids stay consecutive. For
            // points [A, null geometry, B], A gets id 1 and B gets id 2.
            int counter = 1;

            foreach (var item in points)
            {
                if (item.Geometry != null)
                {
                    writer.WriteStartElement("waypoint");

                    // For "POINT (10 20)", splitting on parentheses gives ["POINT ", "10 20", ""].
                    // Element 1 is "10 20", the text before the first comma is "10 20", and the
                    // final split gives ["10", "20"]. Text with no parenthesis has no element 1
                    // and throws here.
                    var pos = item.Geometry.AsText().Split(new char[] { '(', ')' })[1].Split(",")[0].Split(" ");

                    writer.WriteAttributeString("id", counter.ToString());
                    writer.WriteAttributeString("revision", "0");

                    writer.WriteStartElement("position");
                    // WKT orders each pair as x then y, so the second token is the latitude.
                    writer.WriteAttributeString("lat", pos[1]);
                    writer.WriteAttributeString("lon", pos[0]);
                    writer.WriteEndElement();

                    writer.WriteEndElement();
                    counter += 1;
                }
            }

            writer.WriteEndElement();

            return writer;
        }
        /// <summary>
        /// Emits one `trk` per guard area, named from its `Description`. Its points come from
        /// `GPX_trackPoint`, which reads the first parenthesised group.
        /// </summary>
        private static XmlWriter GPX_track(XmlWriter writer, ICollection<GuardArea> guardAreas)
        {
            foreach (var item in guardAreas)
            {
                writer.WriteStartElement("trk");
                writer.WriteStartElement("name");
                writer.WriteString(item.Description);
                writer.WriteEndElement();

                // The `trkseg` element is written even when the geometry is null, leaving an empty
                // segment.
                writer.WriteStartElement("trkseg");
                if (item.Geometry != null)
                {
                    GPX_trackPoint(writer, item.Geometry.AsText());
                }
                writer.WriteEndElement();
                writer.WriteEndElement();
            }

            return writer;
        }
        /// <summary>
        /// Expects a single-group geometry such as "LINESTRING (1 2, 3 4)". Element 1 after the
        /// parenthesis split is "1 2, 3 4", and each comma-separated pair becomes one `trkpt`.
        /// </summary>
        private static XmlWriter GPX_trackPoint(XmlWriter writer, string linestring)
        {
            foreach (var item in linestring.Split(new char[] { '(', ')' })[1].Split(","))
            {
                // `Trim` removes the space that follows each comma, turning " 3 4" into "3 4" so
                // the split yields exactly x and y. Without it, `cord[0]` would be empty and
                // `cord[1]` would hold x.
                var cord = item.Trim().Split(" ");

                writer.WriteStartElement("trkpt");
                writer.WriteAttributeString("lat", cord[1]);
                writer.WriteAttributeString("lon", cord[0]);
                writer.WriteStartElement("ele");
                writer.WriteString("0");
                writer.WriteEndElement();
                writer.WriteStartElement("time");
                // The time text is a constant, so every track point carries the same timestamp,
                // and `ele` is written as 0 for each point.
                writer.WriteString("2022-06-17T23:41:03Z");
                writer.WriteEndElement();
                writer.WriteEndElement();
            }

            return writer;
        }
        /// <summary>
        /// Emits one `rte` per boundary, in the colour Magenta, named "boundary_", then a
        /// zero-based index, then the boundary's name. For example, the second boundary named
        /// "Dock" becomes "boundary_1_Dock". Its points come from the polygon reader
        /// `GPX_routePoint`.
        /// </summary>
        private static XmlWriter GPX_route(XmlWriter writer, ICollection<BoundaryArea> boundarys)
        {
            int count = 0;
            foreach (var item in boundarys)
            {
                writer.WriteStartElement("rte");

                // Within each `rte`, the extension block is written before `name`, so that order
                // is fixed by the write sequence.
                writer.WriteStartElement("extensions");
                writer.WriteStartElement("RouteExtension", "http://www.garmin.com/xmlschemas/GpxExtensions/v3");
                writer.WriteElementString("DisplayColor", "http://www.garmin.com/xmlschemas/GpxExtensions/v3", "Magenta");
                writer.WriteEndElement();
                writer.WriteEndElement();

                writer.WriteStartElement("name");
                writer.WriteString("boundary_" + count.ToString() + "_" + item.Name);
                writer.WriteEndElement();


                if (item.Geometry != null)
                {
                    GPX_routePoint(writer, item.Geometry.AsText());
                }
                writer.WriteEndElement();
                count += 1;
            }
            return writer;
        }
        /// <summary>
        /// Same layout as the boundary routes, but in Green with names
        /// "route_&lt;index&gt;_&lt;name&gt;". Points are read with the single-group reader, so
        /// each geometry must be linestring-shaped.
        /// </summary>
        private static XmlWriter GPX_surveyline(XmlWriter writer, ICollection<SurveyLine> surveylines)
        {
            int count = 0;
            foreach (var item in surveylines)
            {
                writer.WriteStartElement("rte");

                writer.WriteStartElement("extensions");
                writer.WriteStartElement("RouteExtension", "http://www.garmin.com/xmlschemas/GpxExtensions/v3");
                writer.WriteElementString("DisplayColor", "http://www.garmin.com/xmlschemas/GpxExtensions/v3", "Green");
                writer.WriteEndElement();
                writer.WriteEndElement();

                writer.WriteStartElement("name");
                writer.WriteString("route_" + count.ToString() + "_" + item.Name);
                writer.WriteEndElement();

                if (item.Geometry != null)
                {
                    GPX_surveyRoutePoint(writer, item.Geometry.AsText());
                }
                writer.WriteEndElement();
                count += 1;
            }
            return writer;
        }
        /// <summary>
        /// Writes each guard area's `InnerBufferZone` as a Red route. For Name "A", AreaNumber 3
        /// and AreaSubNumber 1, the route name is "InnerZone_A_3.1".
        /// </summary>
        private static XmlWriter GPX_InnerZone(XmlWriter writer, ICollection<GuardArea> guardAreas)
        {
            int count = 0;
            foreach (var item in guardAreas)
            {
                writer.WriteStartElement("rte");

                writer.WriteStartElement("extensions");
                writer.WriteStartElement("RouteExtension", "http://www.garmin.com/xmlschemas/GpxExtensions/v3");
                writer.WriteElementString("DisplayColor", "http://www.garmin.com/xmlschemas/GpxExtensions/v3", "Red");
                writer.WriteEndElement();
                writer.WriteEndElement();

                writer.WriteStartElement("name");
                writer.WriteString($"InnerZone_{item.Name}_{item.AreaNumber}.{item.AreaSubNumber}");
                writer.WriteEndElement();

                if (item.InnerBufferZone != null)
                {
                    GPX_routePoint(writer, item.InnerBufferZone.AsText());
                }
                writer.WriteEndElement();
                count += 1;
            }
            return writer;
        }
        /// <summary>
        /// Mirrors the inner-zone writer, using `OuterBufferZone`, the colour Yellow and the
        /// "OuterZone_" prefix.
        /// </summary>
        private static XmlWriter GPX_OuterZone(XmlWriter writer, ICollection<GuardArea> guardAreas)
        {
            int count = 0;
            foreach (var item in guardAreas)
            {
                writer.WriteStartElement("rte");

                writer.WriteStartElement("extensions");
                writer.WriteStartElement("RouteExtension", "http://www.garmin.com/xmlschemas/GpxExtensions/v3");
                writer.WriteElementString("DisplayColor", "http://www.garmin.com/xmlschemas/GpxExtensions/v3", "Yellow");
                writer.WriteEndElement();
                writer.WriteEndElement();

                writer.WriteStartElement("name");
                writer.WriteString($"OuterZone_{item.Name}_{item.AreaNumber}.{item.AreaSubNumber}");
                writer.WriteEndElement();

                if (item.OuterBufferZone != null)
                {
                    GPX_routePoint(writer, item.OuterBufferZone.AsText());
                }
                writer.WriteEndElement();
                count += 1;
            }
            return writer;
        }
        /// <summary>
        /// Reads polygon text. "POLYGON ((1 2, 3 4, 1 2))" splits into ["POLYGON ", "", "1 2, 3 4,
        /// 1 2", "", ""], so element 2 is the outer ring. Any inner rings come later in the array
        /// and are not written. Linestring text has no element 2 and throws.
        /// </summary>
        private static XmlWriter GPX_routePoint(XmlWriter writer, string linestring)
        {
            foreach (var item in linestring.Split(new char[] { '(', ')' })[2].Split(","))
            {
                var cord = item.Trim().Split(" ");

                writer.WriteStartElement("rtept");
                writer.WriteAttributeString("lat", cord[1]);
                writer.WriteAttributeString("lon", cord[0]);
                writer.WriteStartElement("ele");
                writer.WriteString("0");
                writer.WriteEndElement();
                writer.WriteStartElement("time");
                // Stamps each point with the current UTC time to the minute, without seconds. 'T'
                // and 'Z' are not format specifiers, so they appear as literal characters.
                writer.WriteString(DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mmZ"));
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
            return writer;
        }
        /// <summary>
        /// Same as `GPX_trackPoint` except that it writes `rtept` elements, so survey lines are
        /// read from their first parenthesised group.
        /// </summary>
        private static XmlWriter GPX_surveyRoutePoint(XmlWriter writer, string linestring)
        {
            foreach (var item in linestring.Split(new char[] { '(', ')' })[1].Split(","))
            {
                var cord = item.Trim().Split(" ");

                writer.WriteStartElement("rtept");
                writer.WriteAttributeString("lat", cord[1]);
                writer.WriteAttributeString("lon", cord[0]);
                writer.WriteStartElement("ele");
                writer.WriteString("0");
                writer.WriteEndElement();
                writer.WriteStartElement("time");
                writer.WriteString("2022-06-17T23:41:03Z");
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
            return writer;
        }

        /// <summary>
        /// Accepts any finished stream, including the one returned by `CreateRtz`.
        /// `FileMode.Create` replaces an existing file of the same name.
        /// </summary>
        public static void SaveGPX(MemoryStream ms, string filename)
        {
            using (var fileStream = System.IO.File.Open(filename, FileMode.Create, FileAccess.ReadWrite))
            {
                // `WriteTo` copies the stream's whole buffer regardless of its current `Position`.
                ms.WriteTo(fileStream);
                // The caller's stream is disposed here, so it must not be used after this call
                // returns.
                ms.Dispose();
            }
        }

    }
}
