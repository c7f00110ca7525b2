/*
 * Appends an "ARPA Vessels" section to the Document and returns it. The section holds a title, a
 * one-line description, a subtitle, and a six-column table whose only content is its six label
 * cells, with no vessel rows.
 */
using iText.Kernel.Font;
using iText.Layout;
using iText.Layout.Element;
using iText.Layout.Properties;

namespace WatchfulCore.Reports.WS_PDF
{
    public static class DPR_VesselsARPA
    {
        public static Document Vessels(Document document, PdfFont title, PdfFont body, PdfFont subtitle)
        {
            Paragraph header = new Paragraph("ARPA Vessels")
              .SetTextAlignment(TextAlignment.CENTER)
              .SetFont(title).SetFontSize(20);
            document.Add(header);

            Paragraph para = new Paragraph()
              .SetFont(body)
              .SetFontSize(11)
              .Add(new Text("This is a list of vessels tracked by radar."));
             
            document.Add(para);

            Paragraph again = new Paragraph("Project Overview Table").SetMarginRight(1);
            again.SetFont(subtitle).SetFontSize(11);
            again.SetTextAlignment(TextAlignment.RIGHT);
            document.Add(again);

            Table customerTable = new Table(new float[] { 2, 8, 8, 8, 8, 5 }).UseAllAvailableWidth();
            // AddCell returns the Table, so the 12pt size is set on the whole table, and all six
            // cells inherit it, not only "Start".
            customerTable.AddCell("Start").SetFontSize(12);
            // These labels are ordinary body cells, not header cells, so they do not repeat on a
            // new page.
            customerTable.AddCell("MMSI");
            customerTable.AddCell("Name");
            customerTable.AddCell("Type");
            customerTable.AddCell("End");
            customerTable.AddCell("Diff");
          

            document.Add(customerTable);
            return document;
        }
    }
}
