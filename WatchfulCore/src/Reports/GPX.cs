/*
 * Builds GPX 1.1 documents in memory. CreateGPX turns a project's points, guard areas, survey
 * lines and boundary areas into waypoints, tracks and coloured routes. CreateFishingReportGPX
 * turns fishing gear and vessel history into waypoints and one track. Both open an XmlWriter over
 * a fresh MemoryStream, write the root and metadata, then hand that one writer to private helpers
 * that each append whole elements in a fixed order; finally they close the root and rewind the
 * stream. Geometry reaches the helpers as WKT text, parsed either by string splitting or by
 * NetTopologySuite's WKTReader, and Save copies a finished stream to a file on the desktop.
 */
using System.Collections;
using System.Globalization;
using System.Xml;
using WatchfulModels;
using WatchfulModels.Enums;
using WatchfulModels.ProjectAreas;
using NetTopologySuite.IO;

namespace WatchfulCore.Reports;

public class GPX
{
    /// <summary>
    /// Each section is written only when its collection is non-empty, in this order: waypoints,
    /// guard-area tracks, inner zones, outer zones, survey-line routes, boundary routes. Each guard
    /// area therefore yields one trk and two rte elements. The returned stream is rewound to 0 and
    /// belongs to the caller.
    /// </summary>
    public static MemoryStream CreateGPX(Project project)
    {
        var settings = new XmlWriterSettings()
        {
            Indent = true,
        };

        var ms = new MemoryStream();
        // Disposing the writer at the end of this block flushes the buffered XML into ms. The
        // stream itself stays open, because XmlWriterSettings leaves CloseOutput false by default.
        using (var writer = XmlWriter.Create(ms, settings))
        {
            writer.WriteStartDocument();

            // Passing the namespace without a prefix makes it the default namespace of the root
            // element.
            writer.WriteStartElement("gpx", "http://www.topografix.com/GPX/1/1");
            writer.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
            writer.WriteAttributeString("xmlns", "xsd", null, "http://www.w3.org/2001/XMLSchema");
            writer.WriteAttributeString("version", "1.1");

            // Write the metadata tag
            writer.WriteStartElement("metadata");
            writer.WriteStartElement("link");
            writer.WriteAttributeString("href", "https://www.quaribex.com");
            writer.WriteStartElement("text");
            writer.WriteString("Created by Quaribex");
            writer.WriteEndElement();
            // The desc text is a fixed prefix followed by the project name, a colon and the
            // description; name "Harbour" and description "Phase 2" end it with "Harbour: Phase
            // 2".
            writer.WriteElementString("desc", $"{"GPX file created by Quaribex for "}{project.Name}: {project.Description}");
            writer.WriteEndElement();
            writer.WriteEndElement();

            // Each helper below writes complete elements and returns with the writer back at root
            // level, so the next section can follow directly.
            var points = project.ProjectPoints;
            if (points.Count > 0)
            {
                GPX_waypoint(writer, points);
            }

            var guardAreas = project.GuardAreas;
            if (guardAreas.Count > 0)
            {
                GPX_track(writer, guardAreas);
                GPX_InnerZone(writer, guardAreas);
                GPX_OuterZone(writer, guardAreas);
            }

            var surveyLines = project.SurveyLines;
            if (surveyLines.Count > 0)
            {
                GPX_surveyline(writer, surveyLines);
            }

            var boundaryAreas = project.BoundaryAreas;
            if (boundaryAreas.Count > 0)
            {
                GPX_route(writer, boundaryAreas);
            }

            writer.WriteEndElement();
            writer.WriteEndDocument();
        }

        // Writing left the position at the end of the data, so without this rewind a caller
        // reading the stream would get no bytes.
        ms.Position = 0;
        return ms;
    }

    /// <summary>
    /// Writes one wpt for each point that has a geometry, and writes nothing for points whose
    /// geometry is null. Only the first coordinate in the geometry's WKT is used.
    /// </summary>
    private static XmlWriter GPX_waypoint(XmlWriter writer, ICollection<ProjectPoint> points)
    {
        foreach (var point in points)
        {
            if (point.Geometry is not null)
            {
                writer.WriteStartElement("wpt");
                
                // This takes the text inside the first parentheses, keeps the part before the
                // first comma and splits it on spaces. For "POINT (4.5 52.1)" that gives ["4.5",
                // "52.1"]; WKT lists X (longitude) first, so index 1 is the latitude.
                var latLonData = point.Geometry.AsText().Split(new[] { '(', ')' })[1].Split(",")[0].Split(" ");
                
                writer.WriteAttributeString("lat", latLonData[1]);
                writer.WriteAttributeString("lon", latLonData[0]);
                
                writer.WriteStartElement("ele");
                writer.WriteString("0");
                writer.WriteEndElement();

                writer.WriteStartElement("time");
                // The time is the moment of export in UTC, written in round-trip ISO 8601 form,
                // not when the point was recorded.
                writer.WriteString(DateTime.UtcNow.ToString("o"));
                writer.WriteEndElement();
                
                writer.WriteStartElement("name");
                // Names get a "wpt_" prefix, so point "Buoy7" becomes "wpt_Buoy7".
                writer.WriteString("wpt_"+point.Name);
                writer.WriteEndElement();
                
                writer.WriteStartElement("desc");
                writer.WriteString(point.Description);
                writer.WriteEndElement();

                writer.WriteStartElement("sym");
                // The point Type feeds both this sym element and the extension symbol below, and
                // Color feeds the extension colour; each mapping falls back to a default for
                // values it does not list.
                writer.WriteString(GetSymbol(point.Type));
                writer.WriteEndElement();
                
                writer.WriteStartElement("extensions");

                writer.WriteStartElement("MxTimeZeroSymbol");
                writer.WriteString(GetTypeTZ(point.Type));
                writer.WriteEndElement();
                
                writer.WriteStartElement("T0Color");
                writer.WriteString(GetColourTZ(point.Color));
                writer.WriteEndElement();
                
                writer.WriteEndElement();
                
                writer.WriteEndElement();
            }
        }
        return writer;
    }
    
    /// <summary>
    /// Writes one trk per guard area, each with a single trkseg. An area with no geometry still
    /// produces a named trk with an empty trkseg.
    /// </summary>
    private static XmlWriter GPX_track(XmlWriter writer, ICollection<GuardArea> guardAreas)
    {
        foreach (var guardArea in guardAreas)
        {
            writer.WriteStartElement("trk");
                
            writer.WriteStartElement("name");
            writer.WriteString(guardArea.Name);
            writer.WriteEndElement();
                
            writer.WriteStartElement("desc");
            writer.WriteString(guardArea.Description);
            writer.WriteEndElement();
            
            writer.WriteStartElement("trkseg");
            if (guardArea.Geometry is not null)
            {
                GPX_trackPoint(writer, guardArea.Geometry.AsText());
            }
            writer.WriteEndElement();
                
            writer.WriteEndElement();
        }
        return writer;
    }

    /// <summary>
    /// Parses WKT by hand: the text inside the first parentheses is split on commas, then each pair
    /// on a space. For "LINESTRING (1 2, 3 4)" the pieces are "1 2" and " 3 4". Trim drops the
    /// space after each comma; without it " 3 4" would split into ["", "3", "4"] and swap the
    /// values.
    /// </summary>
    private static XmlWriter GPX_trackPoint(XmlWriter writer, string linestring)
    {
        var getCoords = linestring.Split(new[] { '(', ')' })[1].Split(",");
            
        foreach (var item in getCoords)
        {
            var onlyCoords = item.Trim().Split(" ");

            writer.WriteStartElement("trkpt");

            // Longitude comes first in each WKT pair, so index 1 is latitude and index 0 is
            // longitude; the values are copied as text exactly as they appear in the WKT.
            writer.WriteAttributeString("lat", onlyCoords[1]);
            writer.WriteAttributeString("lon", onlyCoords[0]);

            writer.WriteStartElement("ele");
            writer.WriteString("0");
            writer.WriteEndElement();

            writer.WriteStartElement("time");
            writer.WriteString(DateTime.UtcNow.ToString("o"));
            writer.WriteEndElement();
                
            writer.WriteEndElement();
        }
        return writer;
    }
    
    /// <summary>
    /// Writes one rte per boundary area, with a magenta display colour in the extensions block,
    /// followed by name, desc and the route points. A null geometry yields a route with no rtept.
    /// </summary>
    private static XmlWriter GPX_route(XmlWriter writer, ICollection<BoundaryArea> boundarys)
    {
        var counter = 0;
        foreach (var boundary in boundarys)
        {
            writer.WriteStartElement("rte");
                
            // needed for MxTimeZero to start a new route in a route block.
            writer.WriteStartElement("extensions");
            writer.WriteStartElement("RouteExtension", "http://www.garmin.com/xmlschemas/GpxExtensions/v3");
            writer.WriteElementString("DisplayColor",   "http://www.garmin.com/xmlschemas/GpxExtensions/v3", "Magenta");
            writer.WriteEndElement();
            writer.WriteEndElement();
                
            writer.WriteStartElement("name");
            // The counter advances for every boundary, including those without geometry, so
            // repeated names still differ by index; two boundaries named "A" become "boundary_0_A"
            // and "boundary_1_A".
            writer.WriteString("boundary_" + counter + "_"+boundary.Name);
            writer.WriteEndElement();
                
            writer.WriteStartElement("desc");
            writer.WriteString(boundary.Description);
            writer.WriteEndElement();
            
            if (boundary.Geometry is not null)
            {
                GPX_routePoint(writer, boundary.Geometry.AsText());
            }
            
            //end route element
            writer.WriteEndElement();
            counter++;
        }
        return writer;
    }
    
    /// <summary>
    /// Uses the same layout as GPX_route, but coloured green and named
    /// "route_&lt;index&gt;_&lt;name&gt;", starting at route_0.
    /// </summary>
    private static XmlWriter GPX_surveyline(XmlWriter writer, ICollection<SurveyLine> surveylines)
    {
        var counter = 0;
        foreach (var route in surveylines)
        {
            writer.WriteStartElement("rte");
                
            // needed for MxTimeZero to start a new route in a route block.
            writer.WriteStartElement("extensions");
            writer.WriteStartElement("RouteExtension", "http://www.garmin.com/xmlschemas/GpxExtensions/v3");
            writer.WriteElementString("DisplayColor",   "http://www.garmin.com/xmlschemas/GpxExtensions/v3", "Green");
            writer.WriteEndElement();
            writer.WriteEndElement();
                
            writer.WriteStartElement("name");
            writer.WriteString("route_" + counter + "_" + route.Name);
            writer.WriteEndElement();
                
            writer.WriteStartElement("desc");
            writer.WriteString(route.Description);
            writer.WriteEndElement();
            
            if (route.Geometry is not null)
            {
                GPX_surveyRoutePoint(writer, route.Geometry.AsText());
            }
            
            //end route element
            writer.WriteEndElement();
            counter++;
        }
        return writer;
    }

    /// <summary>
    /// Writes a red route per guard area from its InnerBufferZone. The name joins Name, AreaNumber
    /// and AreaSubNumber, so area "North" numbered 3 and 1 gives "InnerZone_North_3.1". Every guard
    /// area gets a route, which is empty when the buffer zone is null.
    /// </summary>
    private static XmlWriter GPX_InnerZone(XmlWriter writer, ICollection<GuardArea> guardAreas)
    {
        foreach (var guardArea in guardAreas)
        {
            writer.WriteStartElement("rte");

            // needed for MxTimeZero to start a new route in a route block.
            writer.WriteStartElement("extensions");
            writer.WriteStartElement("RouteExtension", "http://www.garmin.com/xmlschemas/GpxExtensions/v3");
            writer.WriteElementString("DisplayColor", "http://www.garmin.com/xmlschemas/GpxExtensions/v3", "Red");
            writer.WriteEndElement();
            writer.WriteEndElement();

            writer.WriteStartElement("name");
            writer.WriteString($"InnerZone_{guardArea.Name}_{guardArea.AreaNumber}.{guardArea.AreaSubNumber}");
            writer.WriteEndElement();

            writer.WriteStartElement("desc");
            writer.WriteString(guardArea.Description);
            writer.WriteEndElement();

            if (guardArea.InnerBufferZone is not null)
            {
                GPX_routePoint(writer, guardArea.InnerBufferZone.AsText());
            }

            writer.WriteEndElement();
        }
        return writer;
    }

    /// <summary>
    /// Mirrors GPX_InnerZone for OuterBufferZone, coloured yellow and prefixed "OuterZone_".
    /// </summary>
    private static XmlWriter GPX_OuterZone(XmlWriter writer, ICollection<GuardArea> guardAreas)
    {
        foreach (var guardArea in guardAreas)
        {
            writer.WriteStartElement("rte");

            writer.WriteStartElement("extensions");
            writer.WriteStartElement("RouteExtension", "http://www.garmin.com/xmlschemas/GpxExtensions/v3");
            writer.WriteElementString("DisplayColor", "http://www.garmin.com/xmlschemas/GpxExtensions/v3", "Yellow");
            writer.WriteEndElement();
            writer.WriteEndElement();

            writer.WriteStartElement("name");
            writer.WriteString($"OuterZone_{guardArea.Name}_{guardArea.AreaNumber}.{guardArea.AreaSubNumber}");
            writer.WriteEndElement();

            writer.WriteStartElement("desc");
            writer.WriteString(guardArea.Description);
            writer.WriteEndElement();

            if (guardArea.OuterBufferZone is not null)
            {
                GPX_routePoint(writer, guardArea.OuterBufferZone.AsText());
            }

            writer.WriteEndElement();
        }
        return writer;
    }
    
    /// <summary>
    /// Re-parses the WKT with WKTReader and writes every coordinate of the geometry in order, so
    /// polygons and multi-part shapes are handled as well. A polygon ring repeats its first vertex
    /// at the end, giving one more rtept than it has distinct corners.
    /// </summary>
    private static XmlWriter GPX_routePoint(XmlWriter writer, string linestring)
    {
        var reader = new NetTopologySuite.IO.WKTReader();
        var geometry = reader.Read(linestring);
        var points = geometry.Coordinates.ToArray();
            
        foreach (var item in points)
        {
            writer.WriteStartElement("rtept");

            // X holds longitude and Y holds latitude. The invariant culture keeps a dot as the
            // decimal separator, so 52.1 is written as "52.1" on every machine.
            writer.WriteAttributeString("lat", item.Y.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("lon", item.X.ToString(CultureInfo.InvariantCulture));

            writer.WriteStartElement("ele");
            writer.WriteString("0");
            writer.WriteEndElement();

            writer.WriteStartElement("time");
            writer.WriteString(DateTime.UtcNow.ToString("o"));
            writer.WriteEndElement();
                
            writer.WriteEndElement();
        }
        
        return writer;
    }
    
    /// <summary>
    /// Writes the same rtept sequence as GPX_routePoint, here from a survey line's WKT.
    /// </summary>
    private static XmlWriter GPX_surveyRoutePoint(XmlWriter writer, string linestring)
    {
        var reader = new NetTopologySuite.IO.WKTReader();
        var geometry = reader.Read(linestring);
        var points = geometry.Coordinates.ToArray();
            
        foreach (var item in points)
        {
            writer.WriteStartElement("rtept");

            writer.WriteAttributeString("lat", item.Y.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("lon", item.X.ToString(CultureInfo.InvariantCulture));

            writer.WriteStartElement("ele");
            writer.WriteString("0");
            writer.WriteEndElement();

            writer.WriteStartElement("time");
            writer.WriteString(DateTime.UtcNow.ToString("o"));
            writer.WriteEndElement();
                
            writer.WriteEndElement();
        }
        
        return writer;
    }
    
    /// <summary>
    /// Builds a second kind of GPX: gear positions as waypoints, followed by one track of the
    /// vessel's own positions. Each section is written only when its list is non-empty, and the
    /// stream is returned rewound to the start.
    /// </summary>
    public static MemoryStream CreateFishingReportGPX(DateTime utcStartDate,
        DateTime utcEndDate,
        List<FishingGear> fishingGearList,
        List<VesselHistory> vesselHistoryList)
    {
        var settings = new XmlWriterSettings()
        {
            Indent = true,
        };

        var ms = new MemoryStream();
        using (var writer = XmlWriter.Create(ms, settings))
        {
            writer.WriteStartDocument();

            writer.WriteStartElement("gpx", "http://www.topografix.com/GPX/1/1");
            writer.WriteAttributeString("version", "1.1");
            writer.WriteAttributeString("creator", "Watchful App");
            writer.WriteAttributeString("xmlns", "wa", null, "http://www.topografix.com/GPX/1/1");
            writer.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
            writer.WriteAttributeString("xmlns", "gpxx", null, "http://www.garmin.com/xmlschemas/GpxExtensions/v3");
            // xsi:schemaLocation is read as a whitespace-separated list of namespace/schema pairs,
            // so the line breaks inside this raw string separate the entries just as spaces would.
            writer.WriteAttributeString("xsi", "schemaLocation", null, """
                                                                        http://www.topografix.com/GPX/1/1 
                                                                                                                                                     http://www.topografix.com/GPX/1/1/gpx.xsd 
                                                                                                                                                     http://www.garmin.com/xmlschemas/GpxExtensions/v3 
                                                                                                                                                     http://www8.garmin.com/xmlschemas/GpxExtensionsv3.xsd
                                                                        """);
            writer.WriteAttributeString("xmlns", "gpxtpx", null, "http://www.garmin.com/xmlschemas/TrackPointExtension/v1");

            // Write the metadata tag
            writer.WriteStartElement("metadata");
            writer.WriteStartElement("link");
            writer.WriteAttributeString("href", "https://www.quaribex.com");
            writer.WriteStartElement("text");
            writer.WriteString("Created by Quaribex");
            writer.WriteEndElement();
            // Both dates are shifted to local time and printed in the current culture's short date
            // pattern, so the same report reads differently on machines with other settings.
            writer.WriteElementString("desc", $@"Fishing Gear Report Vessel Track {utcStartDate.ToLocalTime():d} - {utcEndDate.ToLocalTime():d}");
            writer.WriteEndElement();
            writer.WriteEndElement();

            if (fishingGearList.Count > 0)
            {
                GpxFishingGearWaypoint(writer, fishingGearList);
            }
            
            if (vesselHistoryList.Count > 0)
            {
                GPXFishingGearOwnVesselTrack(writer, vesselHistoryList);
            }
            
            writer.WriteEndElement();
            writer.WriteEndDocument();
        }

        ms.Position = 0;
        return ms;
    }

    /// <summary>
    /// Writes one wpt per gear item, taking the item's stored latitude, longitude and timestamp
    /// rather than parsing a geometry.
    /// </summary>
    private static XmlWriter GpxFishingGearWaypoint(XmlWriter writer, List<FishingGear> fishingGearList)
    {
        foreach (var item in fishingGearList)
        {
            writer.WriteStartElement("wpt");

            writer.WriteAttributeString("lat", item.Latitude.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("lon", item.Longitude.ToString(CultureInfo.InvariantCulture));

            writer.WriteStartElement("ele");
            writer.WriteString("0");
            writer.WriteEndElement();

            writer.WriteStartElement("time");
            // Unlike the project export, this time is the gear's own logged time, not the export
            // time.
            writer.WriteString(item.DateTime.ToString("o"));
            writer.WriteEndElement();

            writer.WriteStartElement("name");
            // Comparing with true means only a Deleted value of true selects "removed_"; Id 42
            // becomes either "removed_42" or "fg_42".
            writer.WriteString(item.Deleted == true ? $"removed_{item.Id}" : $"fg_{item.Id}");
            writer.WriteEndElement();

            writer.WriteStartElement("desc");
            // The three description lines are separated by \n, and the log time is shown converted
            // to local time.
            writer.WriteString($"Gear Type: {item.GearType}\n" +
                               $"Description: {item.Description}\n" +
                               $"Logged On: {item.DateTime.ToLocalTime().ToString("MM/dd/yyyy HH:mm:ss")}");
            writer.WriteEndElement();

            writer.WriteEndElement();
        }

        return writer;
    } 
    
    /// <summary>
    /// Writes a single trk holding one trkseg, with one point per history entry in list order. The
    /// trk and trkseg are written even if every entry is filtered out.
    /// </summary>
    private static XmlWriter GPXFishingGearOwnVesselTrack(XmlWriter writer, ICollection<VesselHistory> vesselHistoryList)
    {
        writer.WriteStartElement("trk");
    
        writer.WriteStartElement("name");
        writer.WriteString("Own Vessel Track");
        writer.WriteEndElement();
    
        writer.WriteStartElement("trkseg");
    
        foreach (var item in vesselHistoryList)
        {
            // Entries with latitude above 90 or longitude above 180 are left out, so (95, 10) is
            // skipped; only these upper bounds are tested.
            if (item.Latitude <= 90 && item.Longitude <= 180)
            {
                GPXFishingGearOwnVesselTrackPoints(writer, item.CreatedDate, item.Latitude, item.Longitude);
            }
        }
    
        writer.WriteEndElement();
        writer.WriteEndElement();
    
        return writer;
    }
    
    /// <summary>
    /// Writes one trkpt with elevation fixed at 0 and the given time in round-trip format.
    /// </summary>
    private static XmlWriter GPXFishingGearOwnVesselTrackPoints(XmlWriter writer, DateTime dateTime, 
        double latitude, double longitude)
    {
        writer.WriteStartElement("trkpt");

        writer.WriteAttributeString("lat", latitude.ToString(CultureInfo.InvariantCulture));
        writer.WriteAttributeString("lon", longitude.ToString(CultureInfo.InvariantCulture));

        writer.WriteStartElement("ele");
        writer.WriteString("0");
        writer.WriteEndElement();

        writer.WriteStartElement("time");
        writer.WriteString(dateTime.ToString("o"));
        writer.WriteEndElement();
            
        writer.WriteEndElement();
        return writer;
    }
    
    /// <summary>
    /// Maps a point type to a sym name. Types 7 and 8 share one symbol and types 9 to 13 share
    /// another; any other value falls back to "circle".
    /// </summary>
    private static string GetSymbol(int type) => type switch
    {
        1 => "Hazard-Wind-Farm",
        2 => "platform",
        3 => "Hazard-Warning",
        4 => "Symbol-X-Large-Blue",
        5 => "Marks-Race-Start",
        6 => "Symbol-Square-Blue",
        7 => "Symbol-Star-Blue",
        8 => "Symbol-Star-Blue",
        9 => "triangle",
        10 => "triangle",
        11 => "triangle",
        12 => "triangle",
        13 => "triangle",
        _ => "circle"
    };

    /// <summary>
    /// Maps the point type to the value written into the MxTimeZeroSymbol extension. Any value not
    /// listed, 13 included, gives "0".
    /// </summary>
    private static string GetTypeTZ(int type) => type switch
    {
        1 => "61",
        2 => "19",
        3 => "17",
        4 => "50",
        5 => "20",
        6 => "1",
        7 => "3",
        8 => "3",
        9 => "4",
        10 => "4",
        11 => "4",
        12 => "4",
        _ => "0",
    };

    /// <summary>
    /// Maps the point colour to the extension colour value; colours not listed give "1", the same
    /// as colour 1.
    /// </summary>
    private static string GetColourTZ(int colour) => colour switch
    {
        1 => "1",
        2 => "11",
        3 => "9",
        4 => "2",
        5 => "3",
        6 => "14",
        7 => "15",
        8 => "18",
        9 => "6",
        _ => "1",
    };
            
    /// <summary>
    /// Writes the stream to fileName in the user's desktop folder, replacing any existing file,
    /// then disposes the stream, so the caller must not use ms afterwards. WriteTo copies the whole
    /// buffer regardless of Position.
    /// </summary>
    public static void Save(MemoryStream ms, string fileName)
    {
        using (var file = new FileStream(Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.Desktop), 
            fileName), FileMode.Create, FileAccess.ReadWrite))
        {
            ms.WriteTo(file);
            ms.Dispose();
        }
    } 
}
