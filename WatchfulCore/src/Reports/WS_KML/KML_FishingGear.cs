/*
 * Writes fishing gear and the own-vessel track as KML into a caller-supplied XmlWriter. Report
 * splits the gear by its Deleted flag, nests active gear in one subfolder per gear type and
 * removed gear in a separate folder, then adds one line-string track for the vessel history.
 * CreateFolder opens a Folder and leaves it open, so each call in Report is paired with a
 * WriteEndElement after the contents are written.
 */
using System.Xml;
using Microsoft.IdentityModel.Tokens;
using WatchfulModels;
using WatchfulModels.Enums;

namespace WatchfulCore.Reports.WS_KML;

public class KML_FishingGear
{
    /// <summary>
    /// Returns the same writer it was given. An empty gear list or an empty history list writes
    /// nothing for that part, but a non-empty gear list always writes the Active Fishing Gear
    /// folder, even if it ends up empty.
    /// </summary>
    public static XmlWriter Report(XmlWriter writer,
    List<FishingGear> fishingGearList, List<VesselHistory> vesselHistoryList)
    {
        if (fishingGearList.Count > 0)
        {
            bool foundRemoved = false;

            // Grouping by Deleted gives at most two keys: false for active gear and true for
            // removed gear, so a count above one means both kinds are present.
            var fishingGearListDict = fishingGearList.GroupBy(obj => obj.Deleted).ToDictionary(g => g.Key, g => g.ToList());
            if (fishingGearListDict.Count > 1)
            {
                foundRemoved = true;
            }
            // Adding an empty false entry keeps the per-type grouping and the Count check below
            // from hitting a missing key when every item is deleted.
            if (!fishingGearListDict.ContainsKey(false))
            {
                fishingGearListDict[false] = new List<FishingGear>();
            }
            var activeFishingGearListDict = fishingGearListDict[false].GroupBy(obj => obj.GearType).ToDictionary(g => g.Key, g => g.ToList());

            CreateFolder(writer, $"Active Fishing Gear");

            // Walking the enum values instead of the dictionary keys puts the subfolders in the
            // enum's declaration order and skips types with no items.
            foreach (var value in Enum.GetValues(typeof(FishingGearType)).Cast<FishingGearType>())
            {
                if (activeFishingGearListDict.TryGetValue(value, out var list))
                {
                    CreateFolder(writer, $"{value} Fishing Gear");
                    CreateFishingGearPlacemarks(writer, activeFishingGearListDict[value]);
                    writer.WriteEndElement();
                }
            }
            writer.WriteEndElement();
            // foundRemoved is only set when active gear also exists, so a list holding only
            // deleted gear writes no Removed folder.
            if (foundRemoved)
            {
                //Donot Create Folder of there are no removed fishing gear entries
                if (!fishingGearListDict[true].IsNullOrEmpty() && fishingGearListDict[false].Count > 0)
                {
                    CreateFolder(writer, $"Removed Fishing Gear");
                    CreateFishingGearPlacemarks(writer, fishingGearListDict[true]);
                    writer.WriteEndElement();
                }
            }

        }

        if (vesselHistoryList.Count > 0)
        {
            CreateFolder(writer, $"Own Vessel Tracks");
            CreateVesselHistoryPlacemarks(writer, vesselHistoryList);
            writer.WriteEndElement();
        }

        return writer;
    }

    /// <summary>
    /// Writes one Point placemark per item, in list order. Active and removed items differ only in
    /// the name prefix before the Id (fg_ or X_) and the style reference.
    /// </summary>
    private static XmlWriter CreateFishingGearPlacemarks(XmlWriter writer, List<FishingGear> fishingGearList)
    {
        foreach (FishingGear fishingGear in fishingGearList)
        {
            writer.WriteStartElement("Placemark");
            if (!fishingGear.Deleted)
            {
                writer.WriteElementString("name", $"fg_{fishingGear.Id}");
                writer.WriteElementString("styleUrl", $"#{GetType(fishingGear.GearType.ToString())}");
            }
            else
            {
                writer.WriteElementString("name", $"X_{fishingGear.Id}");
                writer.WriteElementString("styleUrl", $"#FG_Removed");
            }
            writer.WriteElementString("description", $"Gear Type: {fishingGear.GearType}\n" +
            $"Description: {fishingGear.Description}\n" +
            $"Logged On: {fishingGear.DateTime.ToLocalTime().ToString("MM/dd/yyyy HH:mm:ss")}");
            writer.WriteStartElement("Point");
            // The invariant culture keeps a dot as the decimal separator under any locale, and
            // longitude comes first because KML reads longitude,latitude,altitude, with altitude
            // fixed at 0.
            writer.WriteElementString("coordinates", string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0},{1},0", fishingGear.Longitude, fishingGear.Latitude));
            writer.WriteEndElement();
            writer.WriteEndElement();
        }
        return writer;
    }

    /// <summary>
    /// Joins the history points into one LineString in list order, one coordinate per line. A point
    /// is dropped when its latitude is above 90 or its longitude above 180. If every point is
    /// dropped, the coordinates element is written empty.
    /// </summary>
    private static XmlWriter CreateVesselHistoryPlacemarks(XmlWriter writer, List<VesselHistory> vesselHistoryList)
    {
        writer.WriteStartElement("Placemark");
        writer.WriteElementString("name", $"Own Vessel");
        writer.WriteElementString("description", $"Own Vessel Track");
        writer.WriteStartElement("LineString");
        string coordinatesString = "";
        foreach (VesselHistory vesselHistory in vesselHistoryList)
        {
            if (!(vesselHistory.Latitude > 90) && !(vesselHistory.Longitude > 180))
            {
                coordinatesString += string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0},{1},0", vesselHistory.Longitude, vesselHistory.Latitude) + Environment.NewLine;
            }
        }
        writer.WriteElementString("coordinates", coordinatesString);
        writer.WriteEndElement();
        writer.WriteEndElement();
        return writer;
    }

    private static XmlWriter CreateFolder(XmlWriter writer, string name)
    {
        writer.WriteStartElement("Folder");
        writer.WriteStartElement("name");
        writer.WriteString(name);
        writer.WriteEndElement();
        return writer;
    }

    /// <summary>
    /// Maps a gear type name to a style id, for example Crab to FG_Green. Longlines and Other share
    /// FG_Indigo, and an unlisted name falls back to FG_Blue.
    /// </summary>
    private static string GetType(string type)
    {
        string Color = "FG_Blue";
        switch (type)
        {
            case "Unidentified":
                Color = "FG_Blue"; break;
            case "Crab":
                Color = "FG_Green"; break;
            case "Lobster":
                Color = "FG_Yellow"; break;
            case "Prawn":
                Color = "FG_Orange"; break;
            case "Longlines":
                Color = "FG_Indigo"; break;
            case "Traps":
                Color = "FG_Red"; break;
            case "ProjectRelated":
                Color = "FG_Violet"; break;
            case "Other":
                Color = "FG_Indigo"; break;
            default:
                return Color;
        }
        return Color;
    }
}
