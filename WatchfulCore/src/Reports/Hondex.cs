/*
 * Exports project points as comma-separated rows. Waypoints fills one TemplateHondex per point
 * that has a geometry, numbering the points and converting coordinates through Geographic; it then
 * writes every row to the given StreamWriter and flushes it. CreateWaypoints wraps a single
 * MemoryStream in that writer, rewinds it and returns it alone in a list, and SaveCSV copies such
 * a stream to a file.
 */
using WatchfulModels;
using WatchfulModels.Utilities;

namespace WatchfulCore.Reports;

/// <summary>
/// Holds one output row as strings, in the column order that Waypoints writes them.
/// </summary>
class TemplateHondex
{
    public string id { get; set; }
    public string icon { get; set; }
    public string color { get; set; }
    public string datetimeString { get; set; }
    public string latitude { get; set; }
    public string latitudeHemisphere { get; set; }
    public string longitude { get; set; }
    public string longitudeHemisphere { get; set; }
    public string n3 { get; set; }
    public string n4 { get; set; }
    public string depth { get; set; }
    public string units { get; set; }
    public string description { get; set; }
    public string datum { get; set; }
    public string r15 { get; set; }
    public string r16 { get; set; }
    public string r17 { get; set; }
    public string r18 { get; set; }

    public void setDate(DateTime datetime)
    {
        // "HH" is the 24-hour clock, so 14:05 is written as 14:05. "/" takes
        // the current culture's date separator.
        datetimeString = datetime.ToString("yyyy/MM/dd HH:mm:ss");
    }
}

public class HONDEX_CSV
{
    public static List<MemoryStream> CreateWaypoints(Project project)
    {
        var memoryStreams = new List<MemoryStream>();
        
        var ms = new MemoryStream();
        
        // Wrap the MemoryStream in a StreamWriter to make writing text easier
        var writer = new StreamWriter(ms);
        
        // The writer is never disposed, so the stream stays open. Bytes reach ms only through the
        // Flush in Waypoints, and with no points the stream stays empty.
        if (project.ProjectPoints.Count > 0)
        {
            Waypoints(project, writer);
        }
        
        // reset stream after writing everything to it
        ms.Position = 0;
        memoryStreams.Add(ms);
        
        return memoryStreams;
    }

    /// <summary>
    /// Ids count only points that have geometry, so they run 1, 2, 3 without gaps even when points
    /// are skipped.
    /// </summary>
    public static void Waypoints(Project project, StreamWriter writer)
    {
        var list = new List<TemplateHondex>();
        var counter = 1;
        foreach (var item in project.ProjectPoints)
        {
            if (item.Geometry == null)
            {
                continue;
            }
            var ob = new TemplateHondex();
            var datetime = item.CreatedDate;
            ob.id = counter.ToString();
            // Icon, colour, depth, units and datum are the same fixed values for every row.
            ob.icon = "5";
            ob.color = "13";
            
            // Points without geometry are skipped above, as they have no position to write.
            var latitude = Geographic.LatitudeDec2HONDEX(item.Geometry.Y, 4);
            var longitude = Geographic.LongitudeDec2HONDEX(item.Geometry.X, 4);
            
            // Each conversion returns a pair: the first item goes to the coordinate column and the
            // second to the hemisphere column beside it.
            ob.latitude = latitude.Item1;
            ob.latitudeHemisphere = latitude.Item2;
            ob.longitude = longitude.Item1;
            ob.longitudeHemisphere = longitude.Item2;
            ob.n3 = "";
            ob.n4 = "";
            ob.depth = "0";
            ob.units = "ft";
            ob.description = item.Description;
            ob.datum = "WGS84";
            
            // The row's time is the point's creation time, not the export time.
            ob.setDate(datetime);
            counter++;
            
            list.Add(ob);
        }
        foreach (var item in list)
        {
            // The description is quoted when it holds a comma, quote or line break.
            // WriteLine ends each row with the platform's newline.
            writer.WriteLine($"{item.id},{item.icon},{item.color},{item.datetimeString},{item.latitude},{item.latitudeHemisphere},{item.longitude},{item.longitudeHemisphere},{item.n3},{item.n4},{item.depth},{item.units},{EXPORT_CSV.CsvField(item.description)},{item.datum},,,,,,,,,,,,,,");
        }
        writer.Flush();
    }
    
    /// <summary>
    /// Copies from the stream's current position. A stream fresh from CreateWaypoints is already at
    /// 0 and is copied whole, while one already read to the end gives an empty file. An existing
    /// file is replaced, and the stream is disposed afterwards.
    /// </summary>
    public static void SaveCSV(MemoryStream ms, string filename)
    {
        using (var file = new FileStream(filename, FileMode.Create, FileAccess.ReadWrite))
        {
            ms.CopyTo(file);
            ms.Dispose();
        }
    }
}
