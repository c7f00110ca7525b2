/*
 * Appends an HSE section to a PDF document: a centred heading, an introductory paragraph, a
 * subheading and a three-column table of event time, type and description. It returns the same
 * Document so calls can be chained. The table is added even when there are no events.
 */
using iText.Kernel.Font;
using iText.Layout;
using iText.Layout.Element;
using iText.Layout.Properties;
using WatchfulModels;

namespace WatchfulCore.Reports.WS_PDF
{
    public static class DPR_HSE
    {
        public static Document HSE(Document document, PdfFont title, PdfFont body, PdfFont subtitle, List<HealthSafetyEnvironmentEvent> hseEvents)
        {

            Styles styles = new();

            Paragraph headingOne = CreateHeader(styles.Title, "HSE Events");
            document.Add(headingOne);

            Paragraph paragraphOne = new Paragraph().SetFont(styles.Body).SetFontSize(11).Add(new Text(@"This is the Health, Safety and Environmental events as well as narative events for the vessel."));
            document.Add(paragraphOne);

            // **** The Table ****
            Paragraph subheadingOne = new Paragraph("HSE Overview Table").SetMarginRight(1f).SetFont(styles.Subtitle).SetFontSize(11).SetTextAlignment(TextAlignment.LEFT);
            document.Add(subheadingOne);

            // Widths 1:3:2 give the time column about 17% of the page width, event type 50% and
            // description about 33%.
            Table table = new Table(new float[] { 1f, 3f, 2f }).UseAllAvailableWidth();
            table.AddHeaderCell(new Cell().Add(new Paragraph("Time")).AddStyle(styles.HeaderStyle));
            table.AddHeaderCell(new Cell().Add(new Paragraph("Event Type")).AddStyle(styles.HeaderStyle));
            table.AddHeaderCell(new Cell().Add(new Paragraph("Description")).AddStyle(styles.HeaderStyle));

            foreach (HealthSafetyEnvironmentEvent item in hseEvents)
            {
                table.AddCell(item.DateTime.ToLocalTime().ToString("HH:mm"));
                // The type is shown through the enum value's own ToString text.
                table.AddCell($"{item.HealthSafetyEnvironmentType}");
                table.AddCell($"{item.Description}");
            }

            document.Add(table);

            return document;
        }

        /// <summary>
        /// Builds a centred 20pt heading in the given font.
        /// </summary>
        private static Paragraph CreateHeader(PdfFont fontTitle, string headerTitle)
        {
            Paragraph paragraph = new Paragraph(headerTitle).SetTextAlignment(TextAlignment.CENTER).SetFont(fontTitle).SetFontSize(20);
            return paragraph;
        }
    }
}
