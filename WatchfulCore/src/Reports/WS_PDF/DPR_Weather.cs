/*
 * Writes the weather section of a PDF report onto an iText Document: a centred title, a fixed
 * explanatory paragraph, then either a five-column table of weather events or a placeholder
 * message. Weather builds the table one row per event. It calls SetSeaStateRating for the
 * sea-state cell so that cell's colour shows severity, and CreateHeader for the title. The count
 * argument, not the list's length, decides whether the table appears. The same Document is
 * returned so calls can be chained.
 */
using iText.Layout;
using iText.Layout.Element;
using iText.Layout.Properties;
using WatchfulModels;
using WatchfulModels.Enums;
using iText.Kernel.Colors;
using iText.Kernel.Font;

namespace WatchfulCore.Reports.WS_PDF
{
    public static class DPR_Weather
    {
        /// <summary>
        /// weatherEvents is only enumerated when count is above zero, so it must be non-null in
        /// that case. A positive count with an empty list yields a table with header cells only.
        /// </summary>
        public static Document Weather(Document document, List<WeatherEvent> weatherEvents, int count)
        {
            // Styles supplies the fonts, colours and header cell style used below, and a new
            // instance is built on each call.
            Styles style = new Styles();
            Paragraph header = CreateHeader(style.Title, "Weather");
            document.Add(header);
            Paragraph bodyText = new Paragraph()
                .SetFont(style.Body)
                .SetFontSize(11)
                .Add("Weather reports are from visual and onboard sensors. All scales used are standard maritime scales.");
            document.Add(bodyText);

            //heading for overview table
            if (count > 0)
            {
                Paragraph tableHeader = new Paragraph("Weather Overview Table")
                    .SetFont(style.Subtitle)
                    .SetFontSize(11)
                    .SetMarginRight(1)
                    .SetTextAlignment(TextAlignment.RIGHT);
                document.Add(tableHeader);
                // Column widths are relative: of 12 parts in total, Time gets 1/12 of the
                // available width and Visibility gets 4/12.
                Table weatherTable = new Table(new float[] { 1, 3, 2, 2, 4 }).UseAllAvailableWidth();
                weatherTable.AddHeaderCell(new Cell().Add(new Paragraph("Time")).AddStyle(style.HeaderStyle));
                weatherTable.AddHeaderCell(new Cell().Add(new Paragraph("Wind")).AddStyle(style.HeaderStyle));
                weatherTable.AddHeaderCell(new Cell().Add(new Paragraph("Sea State")).AddStyle(style.HeaderStyle));
                weatherTable.AddHeaderCell(new Cell().Add(new Paragraph("Swell")).AddStyle(style.HeaderStyle));
                weatherTable.AddHeaderCell(new Cell().Add(new Paragraph("Visibility")).AddStyle(style.HeaderStyle));
                foreach (var weatherRecord in weatherEvents)
                {
                    // ToLocalTime converts Utc values, treats Unspecified values as UTC and leaves
                    // Local values unchanged. Only the 24-hour hour and minute are shown, so
                    // events on different days look alike in this column.
                    weatherTable.AddCell(weatherRecord.DateTime.ToLocalTime().ToString("HH:mm"));
                    weatherTable.AddCell($"{weatherRecord.WindDirection} - {weatherRecord.WindStrength.GetDescription()}");
                    // This uses the Cell overload so the coloured background and centring built by
                    // SetSeaStateRating are kept, rather than a plain text cell.
                    weatherTable.AddCell(SetSeaStateRating(weatherRecord.SeaState, style));
                    weatherTable.AddCell(weatherRecord.SeaSwell.GetDescription());
                    weatherTable.AddCell(weatherRecord.SeaVisibility.GetDescription());
                }
                document.Add(weatherTable);
            }
            else
            {
                // This placeholder replaces the table whenever count is zero or negative.
                Paragraph tableHeader = new Paragraph("[No weather events for this period]")
                    .SetFont(style.Subtitle)
                    .SetFontSize(18)
                    .SetMarginRight(1)
                    .SetTextAlignment(TextAlignment.RIGHT);
                document.Add(tableHeader);
            }
           
            return document;
        }
        /// <summary>
        /// Maps a sea state to a traffic-light background: Moderate and Rough are orange, and
        /// VeryRough, High, VeryHigh and Phenomenal are red. Any other value falls to the default
        /// and is green. The text is white on each colour.
        /// </summary>
        static Cell SetSeaStateRating(WatchfulModels.Enums.SeaState seaState, Styles styles)
        {
            Color colour;
            switch (seaState)
            {
                case WatchfulModels.Enums.SeaState.Moderate:
                case WatchfulModels.Enums.SeaState.Rough:
                    colour = styles.Orange;
                    break;
                case WatchfulModels.Enums.SeaState.VeryRough:
                case WatchfulModels.Enums.SeaState.High:
                case WatchfulModels.Enums.SeaState.VeryHigh:
                case WatchfulModels.Enums.SeaState.Phenomenal:
                    colour = styles.Red;
                    break;
                default:
                    colour = styles.Green;
                    break;
            }
            Cell cell = new Cell()
                .Add(new Paragraph(seaState.GetDescription()).SetFontColor(styles.White))
                .SetBackgroundColor(colour)
                .SetTextAlignment(TextAlignment.CENTER)
                .SetVerticalAlignment(VerticalAlignment.MIDDLE);
            return cell;
        }
        //Generates a header for this Page
        static Paragraph CreateHeader(PdfFont fontTitle, string headerTitle)
        {
            // The title is centred at size 20, matching the title built inline in the wildlife
            // section.
            Paragraph paragraph = new Paragraph(headerTitle)
                .SetTextAlignment(TextAlignment.CENTER)
                .SetFont(fontTitle)
                .SetFontSize(20);
            return paragraph;
        }
    }
}
