/*
 * Produces an Excel XML Spreadsheet (SpreadsheetML) workbook in a memory stream. CreateEXCEL opens
 * one XmlWriter over the stream and writes the declaration, the mso-application instruction and
 * the ss:Workbook root with a Styles element. It then hands the same writer to the weather
 * worksheet builder and after that to the logging worksheet builder, so their output lands inside
 * the elements still open. The stream is returned rewound so it can be read or saved directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using WatchfulLocalSqliteDatabase.Repositories;
using WatchfulModels;
using WatchfulModels.ProjectAreas;
using WatchfulModels.Utilities;
using static WatchfulLocalSqliteDatabase.Repositories.LocalVesselHistoryRepository;

using Microsoft.Extensions.Logging;
using static WatchfulCore.Reports.PDF;
using WatchfulModels.Wildlife;
using System.Resources;
using WatchfulCore.Reports.WS_EXCEL;

namespace WatchfulCore.Reports
{
    public class EXCEL
    {
        public static MemoryStream CreateEXCEL(
            DateTime                                     utcDateTime, 
            List<Communication>                          commsEvents, 
            List<ReportVessel>                           reportAisVessels, 
            List<FishingGear>                            fishingGear, 
            List<WeatherEvent>                           weatherEvents, 
            List<Wildlife>                               wildelife, 
            List<HealthSafetyEnvironmentEvent>           healthAndSafetyEvents, 
            List<Communication>                          vesselCommunications, 
            List<ARPAVessel>                             arpaVessels, 
            List<LoggedVessel>                           vesselLogs, 
            MapImage                                     mapImage, 
            byte[]                                       logoImage, 
            string                                       mmsi, 
            string                                       vesselName, 
            string                                       projectName, 
            IActivatableArea                             activeArea,
            Microsoft.Extensions.Logging.ILogger         logger)
        {
            XmlWriterSettings settings = new XmlWriterSettings
            {
                Indent = true
            };

            MemoryStream m = new MemoryStream();

            // XmlWriterSettings leaves CloseOutput false by default, so disposing the writer at
            // the end of this block flushes it without closing m.
            using (XmlWriter writer = XmlWriter.Create(m, settings))
            {
                // Each workbook element written here uses this namespace URI, and the same value
                // is handed to each worksheet builder.
                string spreadsheetURLn = "urn:schemas-microsoft-com:office:spreadsheet";

                writer.WriteStartDocument(true);

                string progId = "progid='Excel.Sheet'";
                // The mso-application instruction with this progid marks the XML file as an Excel
                // workbook for Office.
                writer.WriteProcessingInstruction("mso-application", progId);

                // Binds the ss prefix to the spreadsheet namespace, so later elements written with
                // the same URI reuse that prefix.
                writer.WriteStartElement("ss", "Workbook", spreadsheetURLn);

                writer.WriteStartElement("Styles", spreadsheetURLn);

                Weather_Worksheet.WeatherReport(writer, spreadsheetURLn);

                // Runs after the weather sheet on the same writer, so the worksheets appear in
                // that order in the output.
                logging_Worksheet.LoggingReport(writer, spreadsheetURLn, vesselLogs);

                // Ending tag
                writer.WriteEndElement();

                // WriteEndDocument closes every element that is still open, so the Workbook root
                // is closed here even though this method writes only one explicit end tag.
                writer.WriteEndDocument();
            }
            // The writer was disposed and flushed above, so rewinding hands the caller the
            // complete document from its first byte.
            m.Position = 0;

            return m;
        }
    }
}
