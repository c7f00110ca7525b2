using System.Globalization;
using System.Xml;
using NetTopologySuite.Geometries;
using WatchfulModels;
using WatchfulModels.ProjectAreas;

namespace WatchfulCore.Reports.WS_KML;

public class KML_Project
{
    /// <summary>
    /// The project must be non-null. Each non-null collection becomes one folder, in the order
    /// points, guard areas, boundaries, survey lines. An empty but non-null collection still
    /// produces an empty folder.
    /// </summary>
    public static XmlWriter Report(XmlWriter writer, Project project)
    {
        // project Points
        if (project.ProjectPoints != null)
        {
            // CreateFolder leaves the Folder element open. Each WriteEndElement right after the
            // helper call closes it, so keep them paired.
            CreateFolder(writer, "Project Points");
            placemarks(writer, project.ProjectPoints);
            writer.WriteEndElement();
        }

        // Guard Areas
        if (project.GuardAreas != null)
        {
            CreateFolder(writer, "Project Guard Areas");
            KML_GuardAreas(writer, project.GuardAreas);
            writer.WriteEndElement();

        }
        // Boundary Areas
        if (project.BoundaryAreas != null)
        {

            CreateFolder(writer, "Project Boundarys");
            KML_BoundaryAreas(writer, project.BoundaryAreas);
            writer.WriteEndElement();
        }

        // Survey Lines 
        if (project.SurveyLines != null)
        {
            CreateFolder(writer, "Project Survey Lines");
            KML_SurveyLines(writer, project.SurveyLines);
            writer.WriteEndElement();
        }
        return writer;
    }

    // Project Points
    private static XmlWriter placemarks(XmlWriter writer, ICollection<ProjectPoint> PointsList)
    {
        foreach (var coords in PointsList)
        {
            if (coords.Geometry != null)
            {
                // Only the geometry's first coordinate is used, which for a point geometry is the
                // point itself.
                Coordinate c = coords.Geometry.Coordinate;
                writer.WriteStartElement("Placemark");
                writer.WriteElementString("name", coords.Name);
                writer.WriteElementString("description", coords.Description);
                // The point's Type goes to the int overload of GetType. Codes outside 1 to 10 fall
                // back to the "OrangeBuoy" style.
                writer.WriteElementString("styleUrl", "#" + GetType(coords.Type));
                writer.WriteStartElement("Point");
                // X is written as longitude and Y as latitude, so project geometries must hold
                // longitude in X. A point at X 2.1, Y 52.4 gives "2.1,52.4,0".
                writer.WriteElementString("coordinates", string.Format(CultureInfo.InvariantCulture, "{0},{1},0", c.X, c.Y));
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
        }

        return writer;
    }

    // Guard Areas and Buffer Zone Areas
    private static XmlWriter KML_GuardAreas(XmlWriter writer, ICollection<GuardArea> GuardAreaList)
    {
        var GAList = GuardAreaList.ToList();
        foreach (GuardArea GA in GAList)
        {
            // Geometry is dereferenced without a null check, so every guard area needs one. Unlike
            // buffer zones, it is not optional.
            Coordinate[] c = GA.Geometry.Coordinates.ToArray();
            string coordinatesString = "";
            if (c != null)
            {
                foreach (Coordinate co in c)
                {
                    // Areas are written as LineString, so only the outline is drawn. For a
                    // polygon, NetTopologySuite repeats the first point at the end, which closes
                    // the drawn outline.
                    coordinatesString += string.Format(CultureInfo.InvariantCulture, "{0},{1},0", co.X, co.Y) + Environment.NewLine;
                }
            }

            // Each guard area yields up to three placemarks that share the area's name: the area
            // in Green, the inner buffer in Red and the outer buffer in Orange. Only the area
            // itself uses the name as its description.
            writer.WriteStartElement("Placemark");
            writer.WriteElementString("name", GA.Name);
            writer.WriteElementString("description", GA.Name);
            writer.WriteElementString("styleUrl", "#Green");
            writer.WriteStartElement("LineString");
            writer.WriteElementString("coordinates", coordinatesString);
            writer.WriteEndElement();
            writer.WriteEndElement();

            // Buffer zones are optional. Each is written only when present, directly after its
            // guard area.
            if (GA.InnerBufferZone != null)
            {
                c = GA.InnerBufferZone.Coordinates.ToArray();
                coordinatesString = "";
                foreach (Coordinate co in c)
                {
                    coordinatesString += string.Format(CultureInfo.InvariantCulture, "{0},{1},0", co.X, co.Y) + Environment.NewLine;
                }
                writer.WriteStartElement("Placemark");
                writer.WriteElementString("name", GA.Name);
                writer.WriteElementString("description", GA.Description);
                writer.WriteElementString("styleUrl", "#Red");
                writer.WriteStartElement("LineString");
                writer.WriteElementString("coordinates", coordinatesString);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
            if (GA.OuterBufferZone != null)
            {
                c = GA.OuterBufferZone.Coordinates.ToArray();
                coordinatesString = "";
                foreach (Coordinate co in c)
                {
                    coordinatesString += string.Format(CultureInfo.InvariantCulture, "{0},{1},0", co.X, co.Y) + Environment.NewLine;
                }
                writer.WriteStartElement("Placemark");
                writer.WriteElementString("name", GA.Name);
                writer.WriteElementString("description", GA.Description);
                writer.WriteElementString("styleUrl", "#Orange");
                writer.WriteStartElement("LineString");
                writer.WriteElementString("coordinates", coordinatesString);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }

        }

        return writer;
    }

    // Boundarys
    private static XmlWriter KML_BoundaryAreas(XmlWriter writer, ICollection<BoundaryArea> boundaryareas)
    {
        foreach (BoundaryArea boundaryArea in boundaryareas)
        {
            // Boundaries without geometry are skipped silently, with no placemark or name written.
            if (boundaryArea.Geometry != null)
            {
                Coordinate[] coords = boundaryArea.Geometry.Coordinates.ToArray();
                string coordinatesString = "";
                foreach (Coordinate c in coords)
                {
                    coordinatesString += string.Format(CultureInfo.InvariantCulture, "{0},{1},0", c.X, c.Y) + Environment.NewLine;
                }
                writer.WriteStartElement("Placemark");
                writer.WriteElementString("name", boundaryArea.Name);
                writer.WriteElementString("description", boundaryArea.Description);
                // Boundaries use the same Orange style as outer buffer zones, so they look alike
                // on the map.
                writer.WriteElementString("styleUrl", "#Orange");
                writer.WriteStartElement("LineString");
                writer.WriteElementString("coordinates", coordinatesString);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
        }

        return writer;
    }

    // Survey Lines
    private static XmlWriter KML_SurveyLines(XmlWriter writer, ICollection<SurveyLine> surveylines)
    {
        foreach (SurveyLine surveyline in surveylines)
        {
            if (surveyline.Geometry != null)
            {
                Coordinate[] coords = surveyline.Geometry.Coordinates.ToArray();
                string coordinatesString = "";
                foreach (Coordinate c in coords)
                {
                    coordinatesString += string.Format(CultureInfo.InvariantCulture, "{0},{1},0", c.X, c.Y) + Environment.NewLine;
                }
                writer.WriteStartElement("Placemark");
                writer.WriteElementString("name", surveyline.Name);
                writer.WriteElementString("description", surveyline.Name);
                // Survey lines use the Yellow style, and their description repeats the name.
                writer.WriteElementString("styleUrl", "#Yellow");
                writer.WriteStartElement("LineString");
                writer.WriteElementString("coordinates", coordinatesString);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
        }
        return writer;
    }


    /// <summary>
    /// Writes a KML Schema named "Fishing Gear" with id FG001. SchemaData elements refer to it as
    /// "#FG001". Unlike CreateFolder, this helper closes its own element.
    /// </summary>
    private static XmlWriter SchemaFG(XmlWriter writer)
    {
        writer.WriteStartElement("Schema");
        writer.WriteAttributeString("name", "Fishing Gear");
        writer.WriteAttributeString("id", "FG001");

        writer.WriteStartElement("SimpleField");
        writer.WriteAttributeString("name", "update_count");
        writer.WriteAttributeString("type", "int");
        writer.WriteEndElement();

        writer.WriteStartElement("SimpleField");
        writer.WriteAttributeString("name", "uid");
        writer.WriteAttributeString("type", "float");
        writer.WriteEndElement();

        writer.WriteStartElement("SimpleField");
        writer.WriteAttributeString("name", "mmsi");
        writer.WriteAttributeString("type", "int");
        writer.WriteEndElement();

        writer.WriteStartElement("SimpleField");
        writer.WriteAttributeString("name", "longitude");
        writer.WriteAttributeString("type", "float");
        writer.WriteEndElement();

        writer.WriteStartElement("SimpleField");
        writer.WriteAttributeString("name", "latitude");
        writer.WriteAttributeString("type", "float");
        writer.WriteEndElement();

        writer.WriteStartElement("SimpleField");
        writer.WriteAttributeString("name", "datetime");
        writer.WriteAttributeString("type", "string");
        writer.WriteEndElement();

        writer.WriteStartElement("SimpleField");
        writer.WriteAttributeString("name", "datetime");
        writer.WriteAttributeString("type", "string");
        writer.WriteEndElement();

        writer.WriteStartElement("SimpleField");
        writer.WriteAttributeString("name", "gear_type");
        writer.WriteAttributeString("type", "string");
        writer.WriteEndElement();

        writer.WriteStartElement("SimpleField");
        writer.WriteAttributeString("name", "vessel_name");
        writer.WriteAttributeString("type", "string");
        writer.WriteEndElement();

        writer.WriteStartElement("SimpleField");
        writer.WriteAttributeString("name", "removed");
        writer.WriteAttributeString("type", "int");
        writer.WriteEndElement();

        writer.WriteStartElement("SimpleField");
        writer.WriteAttributeString("name", "rid");
        writer.WriteAttributeString("type", "string");
        writer.WriteEndElement();

        writer.WriteStartElement("SimpleField");
        writer.WriteAttributeString("name", "project");
        writer.WriteAttributeString("type", "int");
        writer.WriteEndElement();

        writer.WriteStartElement("SimpleField");
        writer.WriteAttributeString("name", "client");
        writer.WriteAttributeString("type", "int");
        writer.WriteEndElement();

        writer.WriteStartElement("SimpleField");
        writer.WriteAttributeString("name", "timestamp");
        writer.WriteAttributeString("type", "string");
        writer.WriteEndElement();
        writer.WriteEndElement();
        return writer;

    }

    /// <summary>
    /// Maps point type codes to style ids that must exist in the same KML document. Any other
    /// value, including 0 and negatives, returns "OrangeBuoy".
    /// </summary>
    private static string GetType(int type)

    {
        string color = "OrangeBuoy";
        switch (type)
        {
            case 1:
                color = "Turbine"; break;
            case 2:
                color = "Substation"; break;
            case 3:
                color = "UXO"; break;
            case 4:
                color = "Seabed"; break;
            case 5:
                color = "Fishing"; break;
            case 6:
                color = "Sound"; break;
            case 7:
                color = "Weather"; break;
            case 8:
                color = "Radar"; break;
            case 9:
                color = "Other1"; break;
            case 10:
                color = "Other2"; break;
            default:
                return color;
        }
        return color;
    }

    /// <summary>
    /// Opens a Folder and writes its name, but leaves the Folder open for the caller to close.
    /// </summary>
    private static XmlWriter CreateFolder(XmlWriter writer, string name)
    {
        writer.WriteStartElement("Folder");
        writer.WriteStartElement("name");
        writer.WriteString(name);
        writer.WriteEndElement();
        return writer;
    }
}
