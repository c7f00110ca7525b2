/*
 * Builds two report sections for an iText PDF: a fishing gear log and a vessel position history.
 * Each method adds to the given Document in order: a centred heading, an explanatory paragraph, a
 * subheading and a table. It then returns the same Document, so section calls can be chained in
 * the order they should appear. Styles supplies the fonts and the header cell style, and
 * Geographic formats the coordinates. Stored times are converted with ToLocalTime, so the report
 * shows them in the local zone of the machine that builds it.
 */
using iText.Kernel.Font;
using iText.Layout;
using iText.Layout.Element;
using iText.Layout.Properties;
using WatchfulModels;
using WatchfulModels.Enums;
using WatchfulModels.Utilities;

namespace WatchfulCore.Reports.WS_PDF
{
    public static class DPR_FishingGear
    {
        public static Document FishingGearSection(Document document, List<FishingGear> fishingGear)
        {
            Styles styles = new();
            Paragraph headingOne = new Paragraph("Fishing Gear Logging").SetTextAlignment(TextAlignment.CENTER).SetFont(styles.Title).SetFontSize(20);
            document.Add(headingOne);

            Paragraph paragraphOne = new Paragraph().SetFont(styles.Body).SetFontSize(11).Add(new Text(@"This is a table of logged fishing gear, positions are in WGS 84, and times are local times for the vessel. If you require the fishing gear reports in a different format please contact the providing company."));
            document.Add(paragraphOne);

            // An empty list gets a single notice line instead of a table, so this section never
            // shows a table with only a header row.
            if (fishingGear.Count > 0)
            {
                // **** The Table ****
                Paragraph subheadingOne = new Paragraph("Fishing Gear Overview Table").SetMarginRight(1f).SetFont(styles.Subtitle).SetFontSize(11).SetTextAlignment(TextAlignment.LEFT);
                document.Add(subheadingOne);

                // The relative widths 8:8:8:8:6:6 add up to 44 and are stretched across the page.
                // Each text column gets about 18% of the width and each coordinate column about
                // 14%.
                Table table = new Table(new float[] { 8f, 8f, 8f, 8f, 6f, 6f }).UseAllAvailableWidth();
                table.AddHeaderCell(new Cell().Add(new Paragraph("Date")).AddStyle(styles.HeaderStyle));
                table.AddHeaderCell(new Cell().Add(new Paragraph("Gear Type")).AddStyle(styles.HeaderStyle));
                table.AddHeaderCell(new Cell().Add(new Paragraph("Description")).AddStyle(styles.HeaderStyle));
                table.AddHeaderCell(new Cell().Add(new Paragraph("Vessel")).AddStyle(styles.HeaderStyle));
                table.AddHeaderCell(new Cell().Add(new Paragraph("Latitude")).AddStyle(styles.HeaderStyle));
                table.AddHeaderCell(new Cell().Add(new Paragraph("Longitude")).AddStyle(styles.HeaderStyle));

                // Cells fill the table row by row in header order, six per item. Adding or
                // dropping one AddCell call would shift every later value into the wrong column.
                foreach (FishingGear item in fishingGear)
                {
                    // ToLocalTime treats a Utc or Unspecified value as UTC. The format gives a
                    // two-digit year, the month and the day, then the 24-hour time.
                    table.AddCell(item.DateTime.ToLocalTime().ToString("yy/MM/dd HH:mm"));
                    table.AddCell(item.GearType.GetDescription());
                    string description;
                    // Deleted entries are still listed, marked by a [REMOVED] prefix on their
                    // description.
                    if (item.Deleted)
                        description = "[REMOVED] " + item.Description;
                    else
                        description = item.Description;
                    table.AddCell(description);
                    table.AddCell(item.VesselName);
                    table.AddCell(Geographic.LatitudeDDM(item.Latitude, 3));
                    table.AddCell(Geographic.LongitudeDDM(item.Longitude, 3));
                }
                document.Add(table);
            }
            else
            {
                Paragraph subheadingBlank = new Paragraph("[No fishing gear events for this period]").SetMarginRight(1f).SetFont(styles.Subtitle).SetFontSize(18).SetTextAlignment(TextAlignment.LEFT);
                document.Add(subheadingBlank);
            }

            return document;
        }

        /// <summary>
        /// Unlike the fishing gear section, this table is added even when the list is empty, which
        /// gives a header row with no data.
        /// </summary>
        public static Document VesselHistorySection(Document document, List<VesselHistory> vesselHistoryList, string ownVesselName)
        {
            Styles styles = new();
            Paragraph headingOne = new Paragraph("Vessel History - " + ownVesselName).SetTextAlignment(TextAlignment.CENTER).SetFont(styles.Title).SetFontSize(20);
            document.Add(headingOne);

            Paragraph paragraphOne = new Paragraph().SetFont(styles.Body).SetFontSize(11).Add(new Text(@"Lorem ipsum dolor sit amet, consectetur adipiscing elit, sed do eiusmod tempor incididunt ut labore et dolore magna aliqua. Ut enim ad minim veniam, quis nostrud exercitation ullamco laboris nisi ut aliquip ex ea commodo consequat. Duis aute irure dolor in reprehenderit in voluptate velit esse cillum dolore eu fugiat nulla pariatur. Excepteur sint occaecat cupidatat non proident, sunt in culpa qui officia deserunt mollit anim id est laborum."));
            document.Add(paragraphOne);

            // **** The Table ****
            Paragraph subheadingOne = new Paragraph("Vessel History Overview Table").SetMarginRight(1f).SetFont(styles.Subtitle).SetFontSize(11).SetTextAlignment(TextAlignment.LEFT);
            document.Add(subheadingOne);

            // Widths 8:6:6 give the time column 40% of the page width and each coordinate column
            // 30%.
            Table table = new Table(new float[] { 8f, 6f, 6f }).UseAllAvailableWidth();
            table.AddHeaderCell(new Cell().Add(new Paragraph("Date")).AddStyle(styles.HeaderStyle));
            table.AddHeaderCell(new Cell().Add(new Paragraph("Latitude")).AddStyle(styles.HeaderStyle));
            table.AddHeaderCell(new Cell().Add(new Paragraph("Longitude")).AddStyle(styles.HeaderStyle));

            foreach (VesselHistory item in vesselHistoryList)
            {
                // Only the local hour and minute are shown, with no date.
                table.AddCell(item.CreatedDate.ToLocalTime().ToString("HH:mm"));
                table.AddCell(Geographic.LatitudeDDM(item.Latitude, 3));
                table.AddCell(Geographic.LongitudeDDM(item.Longitude, 3));
            }

            document.Add(table);

            return document;
        }
    }
}
