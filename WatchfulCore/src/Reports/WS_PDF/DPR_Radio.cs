/*
 * Appends a "Communication Events" section to the Document and returns it. The section has a
 * centred header built by CreateHeader, a one-line intro, and either a three-column event table or
 * a placeholder line, chosen by the count argument. Each row shows the local HH:mm time, the call
 * type and communication type descriptions joined by " - ", and the event description.
 */
using iText.Kernel.Font;
using iText.Layout;
using WatchfulModels;
using WatchfulModels.Enums;
using iText.Layout.Element;
using iText.Layout.Properties;

namespace WatchfulCore.Reports.WS_PDF
{
    public static class DPR_Radio
    {
        public static Document Radio(Document document, PdfFont title, PdfFont body, PdfFont subtitle, List<Communication> commsEvents, int count)
        {
            // Fonts and the header style are taken from this Styles instance.
            Styles styles = new Styles();

            Paragraph header = CreateHeader(styles.Title, "Communication Events");
            document.Add(header);

            Paragraph para = new Paragraph()
              .SetFont(styles.Body)
              .SetFontSize(11)
              .Add(new Text("This is the Communications events for the vessel."));

            document.Add(para);

            // As in the logging section, count rather than commsEvents.Count selects between the
            // table and the placeholder.
            if (count > 0)
            {
               
                Paragraph again = new Paragraph("Communications Overview Table").SetMarginRight(1);
              
                again.SetFont(styles.Subtitle).SetFontSize(11);
                again.SetTextAlignment(TextAlignment.RIGHT);
                document.Add(again);

                // Relative widths 1:3:2 give the call-type column half the page and the time
                // column one sixth.
                Table customerTable = new Table(new float[] { 1, 3, 2 }).UseAllAvailableWidth();
                customerTable.AddHeaderCell(new Cell().Add(new Paragraph("Time")).AddStyle(styles.HeaderStyle));
                customerTable.AddHeaderCell(new Cell().Add(new Paragraph("Call Type")).AddStyle(styles.HeaderStyle));
                customerTable.AddHeaderCell(new Cell().Add(new Paragraph("Description")).AddStyle(styles.HeaderStyle));
                foreach (var item in commsEvents)
                {
                    customerTable.AddCell(item.DateTime.ToLocalTime().ToString("HH:mm"));
                    customerTable.AddCell($"{item.CallType.GetDescription()} - {item.CommunicationType.GetDescription()}");
                    // Interpolating a null Description yields an empty cell rather than an
                    // exception.
                    customerTable.AddCell($"{item.Description}");
                }
                document.Add(customerTable);
            }
            else
            {
                Paragraph none = new Paragraph("[No communications events for this period]").SetMarginRight(1);
               
                none.SetFont(styles.Subtitle).SetFontSize(18);
                none.SetTextAlignment(TextAlignment.RIGHT);
                document.Add(none);
            }
            return document;
        }
        private static Paragraph CreateHeader(PdfFont fontTitle, string headerTitle)
        {
            return new Paragraph
            (
                headerTitle
            )
            .SetTextAlignment(TextAlignment.CENTER)
            .SetFont(fontTitle).SetFontSize(20);
        }
    }
}
