/*
 * Appends the automatic AIS and ARPA vessel records section and returns the same Document. It
 * prints a centred title, an explanatory paragraph, and then either a six-column table or a
 * placeholder, chosen by the size of reportVessels itself. Each row gives the first and last
 * reception times, the MMSI, the name, the ship type text and the observation duration. The
 * caller's title, body and subtitle fonts style the headings. Styles supplies the header-cell
 * style and the placeholder font.
 */
using iText.Kernel.Font;
using iText.Layout;
using WatchfulLocalSqliteDatabase.Repositories;
using WatchfulModels;
using iText.Layout.Element;
using iText.Layout.Properties;

namespace WatchfulCore.Reports.WS_PDF
{
    using Utilities = WatchfulModels.Utilities;
    public static class DPR_Vessels
    {
        public static Document Vessels(Document document, PdfFont title, PdfFont body, PdfFont subtitle, List<LocalVesselHistoryRepository.ReportVessel> reportVessels)
        {
            Styles styles = new Styles();
            Paragraph header = new Paragraph("Automatic AIS & ARPA Vessel Records")
              .SetTextAlignment(TextAlignment.CENTER)
              .SetFont(title).SetFontSize(20);
            document.Add(header);

            Paragraph para = new Paragraph()
              .SetFont(body)
              .SetFontSize(11)
              .Add(new Text("This table lists the automatic monitoring of vessels within AIS or ARPA range of the monitoring vessel. The vessel observation duration is measured as the difference in time between first and last data reception." +
                "This is useful as a historical overview of data that has been collected automatically by the vessel, but does replace their obligations to log vessels in the main vessel logging file."));

            document.Add(para);
            
            if (reportVessels.Count > 0)
            {
                Paragraph again = new Paragraph("AIS Vessels Overview Table").SetMarginRight(1);
                again.SetFont(subtitle).SetFontSize(11);
                again.SetTextAlignment(TextAlignment.RIGHT);
                document.Add(again);

                // The relative widths sum to 39, so the Start column gets about 5% of the width
                // and each of the four middle columns about 20%. Zero margin and padding keep the
                // wide table flush with the page content area.
                Table customerTable = new Table(new float[] { 2, 8, 8, 8, 8, 5 }).UseAllAvailableWidth().SetMargin(0).SetPadding(0);
                // The header style is applied to the paragraph inside each header cell, and these
                // cells repeat if the table spans pages.
                customerTable.AddHeaderCell<Paragraph>(new Paragraph().AddStyle(styles.HeaderStyle).Add("Start"));
                customerTable.AddHeaderCell<Paragraph>(new Paragraph().AddStyle(styles.HeaderStyle).Add("MMSI"));
                customerTable.AddHeaderCell<Paragraph>(new Paragraph().AddStyle(styles.HeaderStyle).Add("Name"));
                customerTable.AddHeaderCell<Paragraph>(new Paragraph().AddStyle(styles.HeaderStyle).Add("Type"));
                customerTable.AddHeaderCell<Paragraph>(new Paragraph().AddStyle(styles.HeaderStyle).Add("End"));
                customerTable.AddHeaderCell<Paragraph>(new Paragraph().AddStyle(styles.HeaderStyle).Add("Diff"));
                foreach (var item in reportVessels)
                {
                    customerTable.AddCell(item.FirstTransmission.ToLocalTime().ToString("HH:mm:ss"));
                    customerTable.AddCell(item.Mmsi.ToString());
                    customerTable.AddCell(item.Name);
                    // Ship type codes missing from the dictionary print as "Unknown" instead of
                    // throwing.
                    customerTable.AddCell(Utilities.ShipTypesDictionary.ShipTypes.GetValueOrDefault(item.ShipType, "Unknown"));
                    customerTable.AddCell(item.LastTransmission.ToLocalTime().ToString("HH:mm:ss"));
                    // The hh specifier prints only the hours component, 00 to 23, and drops whole
                    // days. A 1-day-2-hour observation therefore shows as "02:00:00".
                    customerTable.AddCell(item.TransmissionDifference.ToString(@"hh\:mm\:ss") ?? "");
                }
                document.Add(customerTable);
            }
            else
            {
                Paragraph none = new Paragraph("[No vessel recording events for this period]").SetMarginRight(1);
             
                none.SetFont(styles.Subtitle).SetFontSize(18);
                none.SetTextAlignment(TextAlignment.RIGHT);
                document.Add(none);
            }
            
            return document;
        }
    }
}
