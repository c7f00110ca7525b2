using System.Globalization;
using NetTopologySuite.Geometries;
using WatchfulModels;

namespace WatchfulCore.Reports;

/// <summary>
/// TRAX user database files of a project, one per kind of object that the project holds: Points,
/// Lines (survey lines and guard areas) and Areas (boundary areas). Each file is text with one
/// object a line, "name;description;lat lon,lat lon,...", positions in decimal degrees (WGS84).
/// </summary>
public static class TRAX
{
    public static IEnumerable<FileList> CreateUDB(Project project)
    {
        var kinds = new (string fileName, IEnumerable<(string name, string description, Geometry? geometry)> items)[]
        {
            ("Points", project.ProjectPoints.Select(p => (p.Name, p.Description, (Geometry?)p.Geometry))),
            ("Lines", project.SurveyLines.Select(l => (l.Name, l.Description, (Geometry?)l.Geometry))
                .Concat(project.GuardAreas.Select(a => (a.Name, a.Description, (Geometry?)a.Geometry)))),
            ("Areas", project.BoundaryAreas.Select(a => (a.Name, a.Description, (Geometry?)a.Geometry))),
        };
        foreach (var (fileName, items) in kinds)
        {
            var objects = items.Where(i => i.geometry != null).ToList();
            if (objects.Count == 0)
                continue;

            var ms = new MemoryStream();
            using (var writer = new StreamWriter(ms, leaveOpen: true))
            {
                foreach (var (name, description, geometry) in objects)
                {
                    var positions = geometry!.Coordinates.Select(c => string.Format(CultureInfo.InvariantCulture, "{0:0.000000} {1:0.000000}", c.Y, c.X));
                    writer.WriteLine($"{Clean(name)};{Clean(description)};{string.Join(",", positions)}");
                }
            }
            ms.Position = 0;
            yield return new FileList(ms, fileName, ".udb");
        }
    }

    private static string Clean(string text) => (text ?? "").Replace(';', ',').Replace('\n', ' ').Replace('\r', ' ');
}
