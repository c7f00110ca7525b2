/*
 * Writes the wildlife section of a PDF report. It adds a centred title, a note that positions are
 * in WGS 84 and a table heading, then either a seven-column table of sightings or a placeholder
 * message. Rows come from two passes over the same list. The first pass writes sightings whose
 * logger matches the given mmsi, labelled "This Vessel". The second writes all the others,
 * labelled with their logger's MMSI. Each group keeps list order, and the Document passed in is
 * returned.
 */
using iText.IO.Font.Constants;
using iText.Kernel.Pdf;
using iText.Layout;
using iText.Layout.Element;
using iText.Layout.Properties;
using WatchfulCore.Reports.WS_PDF;
using WatchfulModels;
using WatchfulModels.Enums;
using iText.Kernel.Font;
using iText.Kernel.Colors;
using iText.Layout.Borders;
using iText.Layout.Renderer;
using iText.Kernel.Events;
using WatchfulModels.Wildlife;
using WatchfulModels.Utilities;

namespace WatchfulCore.Reports.WS_PDF
{
    public static class DPR_Wildlife
    {
        /// <summary>
        /// wildlife must be non-null because its Count is read. mmsi is only compared as a string
        /// against each sighting's LoggedByMmsi.
        /// </summary>
        public static Document WildlifeSection(Document document, List<Wildlife> wildlife, string mmsi)
        {
            Styles style = new Styles();
            Paragraph header = new Paragraph("Wildlife Logging")
                .SetTextAlignment(TextAlignment.CENTER)
                .SetFont(style.Title)
                .SetFontSize(20);
            document.Add(header);
            Paragraph bodyText = new Paragraph()
                .SetFont(style.Body)
                .SetFontSize(11)
                .Add("This is a table of logged wildlife, positions are in WGS 84.");
            document.Add(bodyText);
            //heading for overview table
            Paragraph tableHeader = new Paragraph("Wildlife Overview Table")
                .SetFont(style.Subtitle)
                .SetFontSize(11)
                .SetMarginRight(1)
                .SetTextAlignment(TextAlignment.RIGHT);
            // The overview heading is added whether or not there are sightings, so in the empty
            // case it sits above the placeholder.
            document.Add(tableHeader);

            if (wildlife.Count > 0)
            {
                // Column widths are relative, 52 parts in total: each of the five text columns
                // gets 8 parts and latitude and longitude get 6 each.
                Table table = new Table(new float[] { 8, 8, 8, 8, 8, 6, 6 }).UseAllAvailableWidth();
                table.AddHeaderCell(new Cell().Add(new Paragraph("Date"))
                                              .AddStyle(style.HeaderStyle));
                table.AddHeaderCell(new Cell().Add(new Paragraph("Logged By"))
                                              .AddStyle(style.HeaderStyle));
                table.AddHeaderCell(new Cell().Add(new Paragraph("Species"))
                                              .AddStyle(style.HeaderStyle));
                table.AddHeaderCell(new Cell().Add(new Paragraph("Description"))
                                              .AddStyle(style.HeaderStyle));
                table.AddHeaderCell(new Cell().Add(new Paragraph("Direction of Travel"))
                                              .AddStyle(style.HeaderStyle));
                table.AddHeaderCell(new Cell().Add(new Paragraph("Latitude"))
                                              .AddStyle(style.HeaderStyle));
                table.AddHeaderCell(new Cell().Add(new Paragraph("Longitude"))
                                              .AddStyle(style.HeaderStyle));
                foreach (var wildlifeEvent in wildlife)
                {
                    // The match is an exact string comparison. For example, LoggedByMmsi 235000001
                    // with mmsi "235000001" lands here, but mmsi " 235000001" would send the row
                    // to the second pass. Because the two pass conditions are opposites, every
                    // sighting is written exactly once.
                    if (wildlifeEvent.LoggedByMmsi.ToString() == mmsi)
                    {
                        table.AddCell(wildlifeEvent.DateTime.ToLocalTime().ToString("HH:mm"));
                        table.AddCell($"This Vessel");
                        table.AddCell(wildlifeEvent.Species);
                        // One cell holds both the required action and the free-text description,
                        // split onto two lines by the newline.
                        table.AddCell($"Action required: {wildlifeEvent.WildlifeAction.GetDescription()} \nDescription: {wildlifeEvent.Description}");
                        table.AddCell(wildlifeEvent.DirectionOfTravel.GetDescription());
                        // Coordinates are formatted by Geographic.LatitudeDDM and LongitudeDDM,
                        // each given the argument 3.
                        table.AddCell(Geographic.LatitudeDDM(wildlifeEvent.Latitude, 3));
                        table.AddCell(Geographic.LongitudeDDM(wildlifeEvent.Longitude, 3));
                    }
                }
                // The second pass places sightings logged by other vessels after all of this
                // vessel's own.
                foreach (var wildlifeEvent in wildlife)
                {
                    if (wildlifeEvent.LoggedByMmsi.ToString() != mmsi)
                    {
                        table.AddCell(wildlifeEvent.DateTime.ToLocalTime().ToString("HH:mm"));
                        // The logger's MMSI number is shown where own rows show "This Vessel".
                        table.AddCell(wildlifeEvent.LoggedByMmsi.ToString());
                        table.AddCell(wildlifeEvent.Species);
                        table.AddCell($"Action required: {wildlifeEvent.WildlifeAction.GetDescription()} \nDescription: {wildlifeEvent.Description}");
                        table.AddCell(wildlifeEvent.DirectionOfTravel.GetDescription());
                        table.AddCell(Geographic.LatitudeDDM(wildlifeEvent.Latitude, 3));
                        table.AddCell(Geographic.LongitudeDDM(wildlifeEvent.Longitude, 3));
                    }
                }
                document.Add(table);
            }
            else
            {
                // This message is used only when the list has no entries and is set larger than
                // the heading, at size 18.
                Paragraph errorMsg = new Paragraph("[No wildlife observation events for this period]")
                    .SetFont(style.Subtitle)
                    .SetFontSize(18)
                    .SetMarginRight(1)
                    .SetTextAlignment(TextAlignment.RIGHT);
                document.Add(errorMsg);
            }
            
            
            return document;
        }
    }
}
