/*
 * Builds PDF reports in memory with iText and returns them as rewound MemoryStreams. Each builder
 * opens a writer over a new stream and starts an A4 document with its first page already added. It
 * then passes the document through section builders in a fixed order, each returning the document
 * for the next step. It closes the document while keeping the stream open, and sets the position
 * to zero so the caller reads from the start. The daily report also registers a page-end handler
 * for alternating running headers, and it stamps "Page n of m" footers once all content is laid
 * out.
 */
using iText.IO.Image;
using iText.Kernel.Colors;
using iText.Kernel.Font;
using iText.Kernel.Pdf;
using iText.Kernel.Pdf.Canvas;
using iText.Kernel.Pdf.Xobject;
using iText.Kernel.Events;
using WatchfulCore.Reports.WS_PDF;
using System;
using System.Collections.Generic;
using System.IO;
using iText.Layout;
using iText.Kernel.Geom;
using iText.Layout.Properties;
using iText.Layout.Element;
using WatchfulModels;
namespace WatchfulCore.Reports
{
    public class PDF
    {
        /// <summary>
        /// Bundles an image stream with its width and height so the front cover can receive them as
        /// one value.
        /// </summary>
        public class MapImage
        {
            public MapImage(int width, int height, MemoryStream stream)
            {
                Width = width;
                Height = height;
                Stream = stream;
            }

            public int Width { get; }
            public int Height { get; }
            public MemoryStream Stream { get; }
        }
        /// <summary>
        /// Sections run in this order: front cover, introduction, weather, logs, radio, fishing
        /// gear, wildlife, AIS vessels, ARPA vessels and back cover. Each section except the back
        /// cover is followed by an AreaBreak, so the next one starts on a fresh page. The ARPA
        /// section is added only when arpaVessels has at least one entry.
        /// </summary>
        public static MemoryStream CreateDailyReport(DateTime utcDateTime,  List<Communication> commsEvents, List<WatchfulLocalSqliteDatabase.Repositories.LocalVesselHistoryRepository.ReportVessel> reportAisVessels, List<FishingGear> fishingGear, List<WeatherEvent> weatherEvents, List<WatchfulModels.Wildlife.Wildlife> wildelife,
            List<HealthSafetyEnvironmentEvent> healthAndSafetyEvents, List<Communication> vesselCommunications, List<ARPAVessel> arpaVessels, List<LoggedVessel> vesselLogs, MapImage mapImage, byte[] logoImage, string mmsi, string vesselName, string projectName, WatchfulModels.ProjectAreas.IActivatableArea activeArea, Microsoft.Extensions.Logging.ILogger logger)
        {
            MemoryStream ms = new MemoryStream();
            PdfWriter writer = new PdfWriter(ms);
            PdfDocument pdf = new PdfDocument(writer);
            // Passing false for immediate flush keeps finished pages in memory. The footer loop
            // below relies on this to write onto pages that were laid out earlier.
            Document document = new Document(pdf, PageSize.A4, false);
            PdfFont font = PdfFontFactory.CreateFont();
            PdfFont fontBold = PdfFontFactory.CreateFont("Helvetica-Bold");
            var fontNormal = PdfFontFactory.CreateFont("Helvetica");
            var fontBoldMono = PdfFontFactory.CreateFont("Courier-Bold");
            // The handler runs as each page ends, so every page of this report passes through it,
            // including both covers.
            pdf.AddEventHandler(PdfDocumentEvent.END_PAGE, new MyEventThisHandler());

            document.GetPdfDocument().AddNewPage();
            document = DPR_FrontCover.FrontCover(document, font,mapImage, logoImage, vesselName, utcDateTime, logger);
            document.Add(new AreaBreak());
            document = DPR_Introduction.Introduction(document, "Introduction", utcDateTime, vesselName, projectName, healthAndSafetyEvents,activeArea );
            document.Add(new AreaBreak());
            if (weatherEvents.Count >= 0) {
                document = DPR_Weather.Weather(document, weatherEvents, weatherEvents.Count);
                document.Add(new AreaBreak()); }
            if (vesselLogs.Count >= 0)
            {
                document = DPR_Logging.Logs(document, vesselLogs, vesselLogs.Count);
                document.Add(new AreaBreak());
            }
            if (vesselCommunications.Count >= 0) {
                document = DPR_Radio.Radio(document, fontBold, fontNormal, fontBoldMono, commsEvents, vesselCommunications.Count);
                document.Add(new AreaBreak()); }
            if (fishingGear.Count >= 0) {
                document = DPR_FishingGear.FishingGearSection(document, fishingGear);
                document.Add(new AreaBreak()); }
            if (wildelife.Count >= 0) {
                document = DPR_Wildlife.WildlifeSection(document, wildelife, mmsi);
                document.Add(new AreaBreak()); }
            if (reportAisVessels.Count >= 0) {
                document = DPR_Vessels.Vessels(document, fontBold, fontNormal, fontBoldMono, reportAisVessels);
                document.Add(new AreaBreak()); }
            if (arpaVessels.Count > 0) {
                document = DPR_VesselsARPA.Vessels(document, fontBold, fontNormal, fontBoldMono);
                document.Add(new AreaBreak()); }
            document = DPR_BackCover.Back(document);
            // Without this, closing the document would also close ms, and the rewind and return
            // below would act on a closed stream.
            writer.SetCloseStream(false);
            // The page count is read only after the back cover has been added, so every footer
            // shows the final total; in an 8-page report, page 3 reads "Page 3 of 8".
            int numberOfPages = pdf.GetNumberOfPages();
            for (int i = 1; i <= numberOfPages; i++) {
                var p = new Paragraph(String.Format("Page {0} of {1}", i, numberOfPages)).SetFontSize(9);
                // An A4 page is 595 points wide, so x = 297.5 centres the footer horizontally, 20
                // points above the bottom edge of page i.
                document.ShowTextAligned(p, 595f / 2, 20, i, TextAlignment.CENTER, VerticalAlignment.MIDDLE, 0);
            }
            document.Close();

            // Rewind so a reader starts at the beginning of the PDF rather than at the end of the
            // written data.
            ms.Position = 0;
            return ms;
        }
        /// <summary>
        /// Lays out an introduction that carries the date range, then adds the fishing gear section
        /// only when at least one gear entry exists. This report gets no running headers and no
        /// page footers.
        /// </summary>
        public static MemoryStream CreateFishingGearReport(DateTime utcStartDate, DateTime utcEndDate, uint vesselMmsi, string vesselName, string projectName, List<FishingGear> fishingGear, List<VesselHistory> vesselHistoryList)
        {
            PdfFont fontBold = PdfFontFactory.CreateFont("Helvetica-Bold");
            var fontNormal = PdfFontFactory.CreateFont("Helvetica");
            var fontBoldMono = PdfFontFactory.CreateFont("Courier-Bold");

            MemoryStream ms = new MemoryStream();
            PdfWriter writer = new PdfWriter(ms);
            PdfDocument pdf = new PdfDocument(writer);
            Document document = new Document(pdf, PageSize.A4, false);
            document.GetPdfDocument().AddNewPage();
            document = DPR_Introduction.Introduction(document, "Fishing Gear Report Introduction", vesselName, projectName, utcStartDate, utcEndDate);
            document.Add(new AreaBreak());
            if (fishingGear.Count > 0)
            {
                document = DPR_FishingGear.FishingGearSection(document, fishingGear);
            }

            writer.SetCloseStream(false);
            document.Close();
            ms.Position = 0;
            return ms;
        }
        /// <summary>
        /// Matching on the plotter name is exact and case-sensitive. An unrecognised name falls
        /// through the switch and yields a document with only the blank first page.
        /// </summary>
        public static MemoryStream CreatePlotterInstructions(string plotter)
        {
            MemoryStream ms = new MemoryStream();
            PdfWriter writer = new PdfWriter(ms);
            PdfDocument pdf = new PdfDocument(writer);
            Document document = new Document(pdf, PageSize.A4, false);
            document.GetPdfDocument().AddNewPage();
            switch (plotter)
            {
                case "navnet":
                    document = INS_Plotters.NavNet(document);
                    break;
                case "windplots":
                    document = INS_Plotters.Windplots(document);
                    break;
                case "olex":
                    document = INS_Plotters.Olex(document);
                    break;
                case "timezero":
                    document = INS_Plotters.TimeZero(document);
                    break;
                case "hondex":
                    document = INS_Plotters.Hondex(document);
                    break;
                case "ecdis":
                    document = INS_Plotters.Ecdis(document);
                    break;
                case "haiyang":
                    document = INS_Plotters.Haiyang(document);
                    break;
                case "sodena":
                    document = INS_Plotters.Sodena(document);
                    break;
            }


            writer.SetCloseStream(false);
            document.Close();
            ms.Position = 0;
            return ms;
        }
        /// <summary>
        /// Writes the file to the current user's desktop folder, and FileMode.Create overwrites any
        /// file of the same name. The stream is disposed after writing, so the caller must not use
        /// ms afterwards.
        /// </summary>
        public static void Save(MemoryStream ms, string fileName)
        {
            using (FileStream fileStream = File.Open(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), fileName), FileMode.Create, FileAccess.ReadWrite))
            {
                ms.WriteTo(fileStream);
                ms.Dispose();
            }
        }
    }
    /// <summary>
    /// Page-end handler that draws a small 9-point running header with the default font.
    /// </summary>
    class MyEventThisHandler : IEventHandler
    {
        public PdfFont fontOne = PdfFontFactory.CreateFont();
        public virtual void HandleEvent(Event @event) {
            PdfDocumentEvent docEvent = (PdfDocumentEvent)@event;
            PdfDocument pdfDoc = docEvent.GetDocument();
            PdfPage page = docEvent.GetPage();
            int pageNumber = pdfDoc.GetPageNumber(page);
            Rectangle pageSize = page.GetPageSize();
            // The canvas draws into a content stream placed before the page's existing content, so
            // the header sits beneath anything the sections drew at the same spot.
            PdfCanvas pdfCanvas = new PdfCanvas(page.NewContentStreamBefore(), page.GetResources(), pdfDoc);
            // Page 1, the front cover, gets no header.
            if (pageNumber > 1)
            {
                // Odd pages show "Watchful App" 120 points in from the right edge. Even pages show
                // "Daily Progress Report" 40 points in from the left edge. Both sit 20 points
                // below the top, so the header alternates sides from page to page.
                if (pageNumber % 2 == 1) { 
                    pdfCanvas
                        .BeginText()
                        .SetFontAndSize(fontOne, 9)
                        .MoveText(pageSize.GetRight() - 120, pageSize.GetTop() - 20)
                        .ShowText("Watchful App")
                        .EndText();
                }
                else
                {
                    pdfCanvas
                    .BeginText()
                    .SetFontAndSize(fontOne, 9)
                    .MoveText(pageSize.GetLeft() + 40, pageSize.GetTop() - 20)
                    .ShowText("Daily Progress Report")
                    .EndText();
                }
            }
            // Release the canvas once the header is drawn or skipped.
            pdfCanvas.Release();
        }
    }
}
