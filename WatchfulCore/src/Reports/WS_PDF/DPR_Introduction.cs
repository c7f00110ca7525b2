/*
 * Builds the opening part of a report. The daily overload writes a two-column project overview
 * table followed by an HSE events section. In that table the active area is described either by
 * the start and end of a line or by its bounding box. The date-range overload writes a shorter
 * four-column overview instead. Both start with a centred heading and return the same Document for
 * chaining, and the daily table names the local time zone used for its dates.
 */
using iText.Kernel.Font;
using iText.Layout;
using iText.Layout.Element;
using iText.Layout.Properties;
using NetTopologySuite.Geometries;
using WatchfulModels;
using WatchfulModels.Enums;
using WatchfulModels.ProjectAreas;
using WatchfulModels.Utilities;

namespace WatchfulCore.Reports.WS_PDF
{
    public static class DPR_Introduction
    {
        public static Document Introduction(Document document, string headerTitle, DateTime utcDateTime, string vesselName, string projectName, List<HealthSafetyEnvironmentEvent> hseEvents, IActivatableArea? activeArea)
        {
            // These values are shown when no area is active. In that case the empty type falls
            // through to the bounds branch, which reads a default Envelope.
            string areaName = "Not Set";
            string areaDescription = "Not Set";
            Coordinate areaStart = new Coordinate(0, 0);
            Coordinate areaEnd = new Coordinate(0, 0);
            string type = "";
            Envelope areaBounds = new Envelope();
            if (activeArea is not null)
            {
                areaName = activeArea.AreaName;
                areaDescription = activeArea.AreaDescription;
                // The first and last coordinates of the geometry serve as the start and end
                // positions, and only the LineString branch below reads them.
                areaStart = activeArea.AreaGeometry.Coordinates.First();
                areaEnd = activeArea.AreaGeometry.Coordinates.Last();
                type = activeArea.AreaGeometry.GeometryType;
                areaBounds = activeArea.AreaGeometry.EnvelopeInternal;
            }
            Styles styles = new();

            // **** The Table ****
            Paragraph headingOne = CreateHeader(styles.Title, headerTitle);
            document.Add(headingOne);

            // Widths 1:3 give labels 25% of the width and values 75%. Cells fill left to right, so
            // each label and its value must be added together, or every later row shifts out of
            // place.
            Table table = new Table(new float[] { 1f, 3f }).UseAllAvailableWidth();
            Paragraph subheadingOneA = new Paragraph("Project Overview Table").SetMarginRight(1f).SetFont(styles.Title).SetFontSize(11).SetTextAlignment(TextAlignment.LEFT);
            // The subheading goes into the document before the table, which is only added once all
            // its cells are filled.
            document.Add(subheadingOneA);

            table.AddCell("Vessel Name:").SetFontSize(12);
            table.AddCell(vesselName);
            table.AddCell("Date");
            table.AddCell(utcDateTime.ToLocalTime().ToShortDateString());
            table.AddCell("Project:").SetFontSize(12);
            table.AddCell(projectName);
            table.AddCell("Area Name:").SetFontSize(12);
            table.AddCell(areaName);
            table.AddCell("Area Description:").SetFontSize(12);
            table.AddCell(areaDescription);
            // A LineString area is described by its end points, and any other geometry by the
            // extremes of its envelope. Y holds latitude and X holds longitude.
            if (type == "LineString")
            {
                table.AddCell("Start Position:").SetFontSize(12);
                table.AddCell(Geographic.LatitudeDDM(areaStart.Y, 3) + " - " + Geographic.LongitudeDDM(areaStart.X, 3));
                table.AddCell("End Position:").SetFontSize(12);
                table.AddCell(" " + Geographic.LatitudeDDM(areaEnd.Y, 3) + " - " + Geographic.LongitudeDDM(areaEnd.X, 3));
            }
            else
            {
                table.AddCell("Bounds East:").SetFontSize(12);
                table.AddCell(Geographic.LongitudeDDM(areaBounds.MaxX, 3) ?? "");
                table.AddCell("Bounds West:").SetFontSize(12);
                table.AddCell(" " + Geographic.LongitudeDDM(areaBounds.MinX, 3));
                table.AddCell("Bounds North:").SetFontSize(12);
                table.AddCell(" " + Geographic.LatitudeDDM(areaBounds.MaxY, 3));
                table.AddCell("Bounds South:").SetFontSize(12);
                table.AddCell(" " + Geographic.LatitudeDDM(areaBounds.MinY, 3));
            }

            // This is the local zone name of the machine running the report, the same zone that
            // ToLocalTime uses for the dates above.
            table.AddCell("Time Zone:"); //https://learn.microsoft.com/en-us/dotnet/api/system.timezoneinfo?view=net-7.0
            table.AddCell(TimeZoneInfo.Local.DisplayName);

            document.Add(table);

            Paragraph headingTwo = CreateHeader(styles.Title, "HSE Events");
            document.Add(headingTwo);

            Paragraph paragraphTwo = new Paragraph().SetFont(styles.Body).SetFontSize(11).Add(new Text(@"This is the Health, Safety and Environment events as well as narative events for the vessel."));
            document.Add(paragraphTwo);

            // An empty list prints a notice in place of the HSE table.
            if (hseEvents.Count > 0)
            {

                // **** The Table ****
                Paragraph subheadingTwo = new Paragraph("HSE Overview Table").SetMarginRight(1f).SetFont(styles.Subtitle).SetFontSize(11).SetTextAlignment(TextAlignment.LEFT);
                document.Add(subheadingTwo);

                Table table2 = new Table(new float[] { 1f, 3f, 2f }).UseAllAvailableWidth();
                table2.AddHeaderCell(new Cell().Add(new Paragraph("Time")).AddStyle(styles.HeaderStyle));
                table2.AddHeaderCell(new Cell().Add(new Paragraph("Event Type")).AddStyle(styles.HeaderStyle));
                table2.AddHeaderCell(new Cell().Add(new Paragraph("Description")).AddStyle(styles.HeaderStyle));

                foreach (HealthSafetyEnvironmentEvent item in hseEvents)
                {
                    table2.AddCell(item.DateTime.ToLocalTime().ToString("HH:mm"));
                    // The event type is passed through GetDescription, as the gear type is in the
                    // fishing gear section.
                    table2.AddCell($"{item.HealthSafetyEnvironmentType.GetDescription()}");
                    table2.AddCell($"{item.Description}");
                }

                document.Add(table2);
            }
            else
            {
                Paragraph subheadingBlank = new Paragraph("[No HSE events for this period]").SetMarginRight(1f).SetFont(styles.Subtitle).SetFontSize(18).SetTextAlignment(TextAlignment.LEFT);
                document.Add(subheadingBlank);
            }

            return document;
        }

        /// <summary>
        /// This overload adds no area or HSE details, only the vessel, date range, project and a
        /// time zone row.
        /// </summary>
        public static Document Introduction(Document document, string headerTitle, string vesselName, string projectName, DateTime utcStartDate, DateTime utcEndDate)
        {
            Styles styles = new();
            Paragraph headingOne = CreateHeader(styles.Title, headerTitle);
            document.Add(headingOne);

            // Create a table with 4 equal columns
            Table table = new Table(UnitValue.CreatePercentArray(4)).UseAllAvailableWidth();
            Paragraph subheadingOne = new Paragraph("Project Overview Table").SetMarginRight(1f).SetFont(styles.Subtitle).SetFontSize(11).SetTextAlignment(TextAlignment.LEFT);
            document.Add(subheadingOne);

            // Eight cells in four equal columns form two rows, each laid out as label, value,
            // label, value.
            table.AddCell("Vessel Name:").SetFontSize(12);
            table.AddCell(vesselName);
            table.AddCell("Date Range");
            // Both ends of the range are converted to local time and use the current culture's
            // short date pattern.
            table.AddCell($"{utcStartDate.ToLocalTime():d} - {utcEndDate.ToLocalTime():d}");
            table.AddCell("Project:").SetFontSize(12);
            table.AddCell(projectName);
            table.AddCell("Time Zone");
            table.AddCell("TZ");

            document.Add(table);

            return document;
        }

        /// <summary>
        /// Builds the same centred 20pt heading as the other section builders.
        /// </summary>
        private static Paragraph CreateHeader(PdfFont fontTitle, string headerTitle)
        {
            Paragraph paragraph = new Paragraph(headerTitle).SetTextAlignment(TextAlignment.CENTER).SetFont(fontTitle).SetFontSize(20);
            return paragraph;
        }
    }
}
