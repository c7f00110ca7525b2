using System.Text;
using NetTopologySuite.Geometries;
using WatchfulModels;
using WatchfulModels.Utilities;

namespace WatchfulCore.Reports;

/// <summary>
/// Lowrance USR (format version 2) file of a project: points as waypoints, survey lines and guard
/// areas as routes, boundary areas as trails. Positions are Lowrance Mercator metres (sphere of
/// radius 6356752.3142 m) in 32-bit little-endian integers, northing before easting.
/// </summary>
public static class USR
{
    private const double Radius = 6356752.3142;
    private static readonly DateTime Epoch = new(2000, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    public static MemoryStream? CreateUSR(Project project)
    {
        var ms = new MemoryStream();
        using (var writer = new BinaryWriter(ms, Encoding.UTF8, true))
        {
            writer.Write((short)2);
            writer.Write((short)1); // data-stream version: altitude in feet

            var points = project.ProjectPoints.Where(p => p.Geometry != null).ToList();
            writer.Write((short)points.Count);
            short number = 0;
            foreach (var point in points)
            {
                writer.Write(number++);
                Waypoint(writer, point.Geometry.Coordinate, point.Name);
            }

            var routes = project.SurveyLines.Where(l => l.Geometry != null).Select(l => (l.Name, (Geometry)l.Geometry))
                .Concat(project.GuardAreas.Where(a => a.Geometry != null).Select(a => (a.Name, (Geometry)a.Geometry))).ToList();
            writer.Write((short)routes.Count);
            foreach (var (name, geometry) in routes)
            {
                Name(writer, name);
                writer.Write((short)geometry.NumPoints);
                writer.Write((byte)0); // not reversed
                int leg = 1;
                foreach (var coordinate in geometry.Coordinates)
                    Waypoint(writer, coordinate, $"{name}{leg++}");
            }

            // No event markers.
            writer.Write((short)0);

            var trails = project.BoundaryAreas.Where(a => a.Geometry != null).ToList();
            writer.Write((short)trails.Count);
            foreach (var area in trails)
            {
                Name(writer, area.Name);
                writer.Write((byte)1); // visible
                writer.Write((short)area.Geometry.NumPoints);
                writer.Write((short)area.Geometry.NumPoints); // maximum trail size
                writer.Write((short)area.Geometry.NumPoints); // one section
                foreach (var coordinate in area.Geometry.Coordinates)
                {
                    Position(writer, coordinate);
                    writer.Write((byte)1); // continuous
                }
            }
        }
        ms.Position = 0;
        return ms;
    }

    private static void Waypoint(BinaryWriter writer, Coordinate coordinate, string name)
    {
        Position(writer, coordinate);
        writer.Write(0); // altitude
        Name(writer, name);
        writer.Write(0); // no comment
        writer.Write((int)(DateTime.UtcNow - Epoch).TotalSeconds);
        writer.Write(10001); // symbol (a reader takes 0 as an extra field)
        writer.Write((short)0); // type
    }

    private static void Position(BinaryWriter writer, Coordinate coordinate)
    {
        writer.Write((int)Math.Round(Radius * Math.Log(Math.Tan(Math.PI / 4 + Geographic.DegreesToRadians(coordinate.Y) / 2))));
        writer.Write((int)Math.Round(Radius * Geographic.DegreesToRadians(coordinate.X)));
    }

    private static void Name(BinaryWriter writer, string name)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(Geographic.OfMaxBytes(name ?? "", 13));
        writer.Write(bytes.Length);
        writer.Write(bytes);
    }
}
