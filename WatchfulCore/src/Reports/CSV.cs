/*
 * Builds an in-memory XML document rather than comma-separated text. Its only content is a
 * standalone declaration and an empty parentelement root, and the stream is returned rewound to
 * its start.
 */
using System.IO;
using System.Xml;
using static WatchfulCore.Reports.PDF;
using WatchfulModels;
using WatchfulModels.ProjectAreas;
using NetTopologySuite.Geometries;
using WatchfulModels.Utilities.LoranCFunctions;
using WatchfulModels.Utilities;
using System.Resources;
using WatchfulLocalSqliteDatabase.Repositories;

namespace WatchfulCore.Reports
{
    public class CSV
    {
        public static MemoryStream CreateCSV()
        {
            XmlWriterSettings settings = new XmlWriterSettings
            {
                Indent = true
            };

            MemoryStream m = new MemoryStream();
            using (XmlWriter writer = XmlWriter.Create(m, settings))
            {
                writer.WriteStartDocument(true);
                writer.WriteStartElement("parentelement");
                writer.WriteEndElement();
                writer.WriteEndDocument();
            }
            // The using block has already flushed the writer, and rewinding lets callers read from
            // the first byte.
            m.Position = 0;

            return m;
        }
    }
}
