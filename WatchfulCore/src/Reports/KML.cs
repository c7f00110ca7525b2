using System;
using System.IO;
using System.Collections.Generic;
using System.Xml;
using WatchfulCore.Reports.WS_KML;
using WatchfulModels;

namespace WatchfulCore.Reports
{
    /// <summary>
    /// Builds KML documents in memory. Each method returns a stream rewound to the start for the
    /// caller to read or to pass to Save.
    /// </summary>
    public class KML
    {
        public static MemoryStream CreateProjectKML(Project project)
        {
            XmlWriterSettings settings = new()
            {
                Indent = true,
            };

            MemoryStream ms = new MemoryStream();

            // Disposing the writer flushes its buffer into ms. The stream stays open because
            // CloseOutput defaults to false, so ms can only be read after this block.
            using (XmlWriter writer = XmlWriter.Create(ms, settings))
            {
                // Passing true adds standalone="yes" to the XML declaration.
                writer.WriteStartDocument(true);
                writer.WriteStartElement("kml", "http://www.opengis.net/kml/2.2");
                writer.WriteStartElement("Document");
                writer.WriteAttributeString("id", "root_doc");

                KML_Project.Report(writer, project);
                // Styles follow the content. KML finds styles by id within the document, so they
                // can come after the features that use them.
                KML_Styles(writer);

                // This closes Document; WriteEndDocument then closes the kml element that is still
                // open.
                writer.WriteEndElement();
                writer.WriteEndDocument();
            }

            // The writer leaves the position at the end, so rewind before handing the stream back.
            ms.Position = 0;
            return ms;
        }

        private static XmlWriter KML_Styles(XmlWriter writer)
        {
            // Line Styles
            Create_LineStyle(writer, "Orange", "641478FF", 2);
            // Colours are KML aabbggrr hex, not rgb. In "641478FF" the alpha is 64, blue 14, green
            // 78 and red FF. All five share alpha 64, so every line is partly transparent.
            Create_LineStyle(writer, "Green", "6414B400", 2);
            Create_LineStyle(writer, "Blue", "64F08214", 2);
            Create_LineStyle(writer, "Yellow", "6414F0FF", 2);
            Create_LineStyle(writer, "Red", "641400FF", 2);

            // Marker Styles
            Create_Style(writer, "Turbine", "1_turbine.png", 4, 0.50, 0.75);
            // Hotspot fractions are measured from the icon's left and bottom edges. So 0.50, 0.75
            // anchors the point at the horizontal centre, three quarters of the way up.
            Create_Style(writer, "Substation", "2_substation.png", 4, 0.50, 0.75);
            Create_Style(writer, "UXO", "3_uxo.png", 4, 0.50, 0.75);
            Create_Style(writer, "Seabed", "4_seabed.png", 4, 0.50, 0.75);
            Create_Style(writer, "Fishing", "5_fishing.png", 4, 0.50, 0.75);
            Create_Style(writer, "Sound", "6_sound.png", 4, 0.50, 0.75);
            Create_Style(writer, "Weather", "3_weather.png", 4, 0.50, 0.75);
            Create_Style(writer, "Radar", "3_radar.png", 4, 0.50, 0.75);
            Create_Style(writer, "OrangeBuoy", "orangeBuoy.png", 4, 0.50, 0.50);

            // Fishing gear icons use scale 2, half the size of the project markers above.
            Create_Style(writer, "FG_Red", "5_fishing-red.png", 2, 0.50, 0.75);
            Create_Style(writer, "FG_Orange", "5_fishing-orange.png", 2, 0.50, 0.75);
            Create_Style(writer, "FG_Yellow", "5_fishing-yellow.png", 2, 0.50, 0.75);
            Create_Style(writer, "FG_Green", "5_fishing-green.png", 2, 0.50, 0.75);
            Create_Style(writer, "FG_Blue", "5_fishing-blue.png", 2, 0.50, 0.75);
            Create_Style(writer, "FG_Indigo", "5_fishing-indigo.png", 2, 0.50, 0.75);
            Create_Style(writer, "FG_Violet", "5_fishing-violet.png", 2, 0.50, 0.75);
            Create_Style(writer, "FG_Removed", "5_fishing-deleted.png", 2, 0.50, 0.75);

            return writer;
        }

        /// <summary>
        /// Uses the same document shell as CreateProjectKML, with gear and vessel content in place
        /// of the project.
        /// </summary>
        public static MemoryStream CreateFishingGearKML(DateTime utcStartDate, DateTime utcEndDate, List<FishingGear> fishingGearList, List<VesselHistory> vesselHistoryList)
        {
            XmlWriterSettings settings = new()
            {
                Indent = true,
            };

            MemoryStream ms = new MemoryStream();

            using (XmlWriter writer = XmlWriter.Create(ms, settings))
            {
                writer.WriteStartDocument(true);
                writer.WriteStartElement("kml", "http://www.opengis.net/kml/2.2");
                writer.WriteStartElement("Document");
                writer.WriteAttributeString("id", "root_doc");

                KML_FishingGear.Report(writer, fishingGearList, vesselHistoryList);
                KML_Styles(writer);

                writer.WriteEndElement();
                writer.WriteEndDocument();
            }

            ms.Position = 0;
            return ms;
        }

        private static void Create_Style(XmlWriter writer, string name, string icon, double scale, double x, double y)
        {
            writer.WriteStartElement("Style");
            writer.WriteAttributeString("id", name);

            writer.WriteStartElement("IconStyle");

            writer.WriteElementString("scale", scale.ToString());

            writer.WriteStartElement("Icon");
            // Icons are linked by URL rather than embedded, so the viewer must fetch them to draw
            // the markers.
            writer.WriteElementString("href", "https://www.quaribex.example/assets/img/markers/" + icon);
            writer.WriteEndElement();

            writer.WriteStartElement("hotSpot");
            writer.WriteAttributeString("x", x.ToString());
            writer.WriteAttributeString("y", y.ToString());
            writer.WriteAttributeString("xunits", "fraction");
            writer.WriteAttributeString("yunits", "fraction");
            writer.WriteEndElement();

            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        private static void Create_LineStyle(XmlWriter writer, string name, string colour, double width)
        {
            writer.WriteStartElement("Style");
            writer.WriteAttributeString("id", name);

            writer.WriteStartElement("LineStyle");
            writer.WriteElementString("color", colour);
            writer.WriteElementString("width", width.ToString());
            writer.WriteEndElement();

            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes to the current user's desktop and replaces any file with that name. WriteTo
        /// copies the whole buffer whatever its Position. The stream is disposed here, so callers
        /// must not use it afterwards.
        /// </summary>
        public static void Save(MemoryStream ms, string fileName)
        {
            using (FileStream file = File.Open(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), fileName), FileMode.Create, FileAccess.ReadWrite))
            {
                ms.WriteTo(file);
                ms.Dispose();
            }
        }
    }
}
