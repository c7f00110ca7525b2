// Stand-in for iText 7's iText.Layout.Document: lays the added elements out down the pages of the
// PDF document (36 pt page margins, as iText's) and draws them with PDFsharp.
using iText.Kernel.Colors;
using iText.Kernel.Font;
using iText.Kernel.Geom;
using iText.Kernel.Pdf;
using iText.Layout.Element;
using iText.Layout.Properties;
using PdfSharp.Drawing;

namespace iText.Layout
{
    public class Document
    {
        const double M = 36;
        readonly PdfDocument pdf;
        readonly double width, height;
        readonly Props root = new() { Font = PdfFontFactory.CreateFont(), FontSize = 12, FontColor = new DeviceRgb(0, 0, 0), TextAlign = TextAlignment.LEFT };
        readonly XGraphics measure = XGraphics.CreateMeasureContext(new XSize(595, 842), XGraphicsUnit.Point, XPageDirection.Downwards);
        XGraphics? g;
        int page, gPage; // the page being filled (0 before the first), and the one g draws on
        double y; // from the top of the page

        // Nothing is flushed before Close here, whatever immediateFlush says.
        public Document(PdfDocument pdfDoc, PageSize pageSize, bool immediateFlush)
        {
            pdf = pdfDoc;
            pdf.DefaultPageSize = pageSize;
            (width, height) = (pageSize.GetWidth(), pageSize.GetHeight());
        }

        public virtual PdfDocument GetPdfDocument() => pdf;

        public virtual Document Add(IBlockElement element)
        {
            if (page == 0) NextPage();
            switch (element)
            {
                case Paragraph p: Flow(p); break;
                case Table t: Flow(t); break;
                case List l: Flow(l); break;
                // Any other block element, such as a Div or an Image added on its own, throws
                // here, where iText lays it out.
                default: throw new NotSupportedException($"{element.GetType().Name} is not laid out by this stand-in.");
            }
            return this;
        }

        public virtual Document Add(AreaBreak areaBreak)
        {
            if (page == 0) NextPage();
            // The break's type and page size are never read, so each break simply starts the next
            // page, where iText honours an AreaBreakType and a page size given to the break.
            NextPage();
            return this;
        }

        /// <summary>Draws the paragraph on the given page, anchored at (x, y) from the bottom left.</summary>
        public virtual Document ShowTextAligned(Paragraph p, float x, float y, int pageNumber, TextAlignment? textAlign, VerticalAlignment? vertAlign, float radAngle)
        {
            var run = Lines(p.JoinedText, p.P.Over(root), width) with { Align = textAlign ?? TextAlignment.LEFT };
            double w = run.Lines.Select(l => measure.MeasureString(l, run.Font).Width).DefaultIfEmpty(0).Max(), h = run.Lines.Count * run.Lh;
            double left = textAlign == TextAlignment.CENTER ? x - w / 2 : textAlign == TextAlignment.RIGHT ? x - w : x;
            double top = height - y - (vertAlign == VerticalAlignment.MIDDLE ? h / 2 : vertAlign == VerticalAlignment.TOP ? 0 : h);
            var gfx = G(pageNumber);
            var state = gfx.Save();
            gfx.RotateAtTransform(-radAngle * 180 / Math.PI, new XPoint(x, height - y));
            for (int i = 0; i < run.Lines.Count; i++) Draw(gfx, run, run.Lines[i], left, top + i * run.Lh, w);
            gfx.Restore(state);
            return this;
        }

        public virtual void Close()
        {
            g?.Dispose();
            g = null;
            pdf.Close();
        }

        void NextPage()
        {
            page++;
            if (page > pdf.GetNumberOfPages()) pdf.AddNewPage();
            y = M;
        }

        // Starts a new page when h does not fit below y, unless the page is still empty.
        void Room(double h)
        {
            if (y + h > height - M && y > M) NextPage();
        }

        XGraphics G(int pageNumber)
        {
            if (g == null || gPage != pageNumber)
            {
                g?.Dispose();
                g = XGraphics.FromPdfPage(pdf.GetPage(pageNumber).Page);
                gPage = pageNumber;
            }
            return g;
        }

        XGraphics G() => G(page);

        static double[] Sides(float?[] sides, double unset) => sides.Select(s => s ?? unset).ToArray();

        record Run(List<string> Lines, XFont Font, XBrush Brush, double Lh, TextAlignment Align);

        // The text wrapped at spaces (and inside words too long for the width) into lines.
        Run Lines(string? text, Props st, double w)
        {
            var font = st.Font!.X(st.FontSize!.Value);
            var lines = new List<string>();
            bool Fits(string s) => measure.MeasureString(s, font).Width <= w;
            foreach (var part in text?.Replace("\r", "").Split('\n') ?? [])
            {
                var line = "";
                foreach (var word in part.Split(' '))
                {
                    var next = line.Length == 0 ? word : line + " " + word;
                    if (line.Length > 0 && !Fits(next))
                    {
                        lines.Add(line);
                        next = word;
                    }
                    line = next;
                    while (line.Length > 1 && !Fits(line))
                    {
                        int n = line.Length - 1;
                        while (n > 1 && !Fits(line[..n])) n--;
                        lines.Add(line[..n]);
                        line = line[n..];
                    }
                }
                lines.Add(line);
            }
            return new Run(lines, font, new XSolidBrush(st.FontColor!.X), st.FontSize.Value * 1.2, st.TextAlign ?? TextAlignment.LEFT);
        }

        void Draw(XGraphics gfx, Run run, string line, double x, double top, double w)
        {
            double lineWidth = measure.MeasureString(line, run.Font).Width;
            double dx = run.Align == TextAlignment.CENTER ? (w - lineWidth) / 2 : run.Align == TextAlignment.RIGHT ? w - lineWidth : 0;
            gfx.DrawString(line, run.Font, run.Brush, x + dx, top + (run.Lh - run.Font.GetHeight()) / 2, XStringFormats.TopLeft);
        }

        // A paragraph drawn whole at (x, top) in the width w, or only measured when gfx is null;
        // gives the height it takes. Used in cells and for fixed positions, where nothing flows.
        double Block(Paragraph p, Props parent, double x, double top, double w, XGraphics? gfx)
        {
            var mg = Sides(p.P.Margin, 0);
            var pd = Sides(p.P.Padding, 0);
            double inner = w - mg[1] - mg[3] - pd[1] - pd[3];
            var run = Lines(p.JoinedText, p.P.Over(parent), inner);
            double h = pd[0] + run.Lines.Count * run.Lh + pd[2];
            if (gfx != null)
            {
                if (p.P.Background is { } bg) gfx.DrawRectangle(new XSolidBrush(bg.X), x + mg[3], top + mg[0], w - mg[1] - mg[3], h);
                for (int i = 0; i < run.Lines.Count; i++) Draw(gfx, run, run.Lines[i], x + mg[3] + pd[3], top + mg[0] + pd[0] + i * run.Lh, inner);
            }
            return mg[0] + h + mg[2];
        }

        void Flow(Paragraph p)
        {
            foreach (var image in p.Parts.OfType<Image>().Where(i => i.P.Fixed != null))
            {
                var f = image.P.Fixed!;
                double fw = float.IsNaN(f[2]) ? image.Width : f[2], fh = image.Height * fw / image.Width;
                G().DrawImage(image.Data.X, f[0], height - f[1] - fh, fw, fh);
            }
            if (p.P.Fixed is { } fixedAt)
            {
                double h = Block(p, root, fixedAt[0], 0, fixedAt[2], null);
                Block(p, root, fixedAt[0], height - fixedAt[1] - h, fixedAt[2], G());
                return;
            }
            // Unset paragraph margins default to 4 pt on all four sides here; iText's Paragraph
            // gives only its top and bottom margins 4 pt and leaves the sides at 0.
            var mg = Sides(p.P.Margin, 4);
            var pd = Sides(p.P.Padding, 0);
            double x = M + mg[3], w = width - 2 * M - mg[1] - mg[3];
            var run = Lines(p.JoinedText, p.P.Over(root), w - pd[1] - pd[3]);
            y += mg[0] + pd[0];
            foreach (var line in run.Lines)
            {
                Room(run.Lh);
                if (p.P.Background is { } bg) G().DrawRectangle(new XSolidBrush(bg.X), x, y, w, run.Lh);
                Draw(G(), run, line, x + pd[3], y, w - pd[1] - pd[3]);
                y += run.Lh;
            }
            foreach (var image in p.Parts.OfType<Image>().Where(i => i.P.Fixed == null))
            {
                double iw = Math.Min(image.Width, w), ih = image.Height * iw / image.Width;
                Room(ih);
                G().DrawImage(image.Data.X, x, y, iw, ih);
                y += ih;
            }
            y += pd[2] + mg[2];
        }

        // Rows of cells with a 0.5 pt border; the header rows start the table and every page it
        // runs on to.
        void Flow(Table t)
        {
            var st = t.P.Over(root);
            double available = width - 2 * M, sum = t.Widths.Sum();
            double tableWidth = t.Percent ? available * Math.Min(sum, 100) / 100 : t.FullWidth ? available : Math.Min(sum, available);
            var columns = t.Widths.Select(w => w / sum * tableWidth).ToArray();
            var header = t.Header.Chunk(columns.Length).ToList();
            y += t.P.Margin[0] ?? 0;
            header.ForEach(row => Row(row, columns, st));
            foreach (var row in t.Cells.Chunk(columns.Length))
            {
                double h = row.Select((c, i) => Cell(c, st, 0, 0, columns[i], 0, null)).Max();
                // A row too tall for the room left moves whole to the next page, after the header
                // rows again; iText can split a row's cells across the page break instead.
                if (y + h > height - M && y > M)
                {
                    NextPage();
                    header.ForEach(r => Row(r, columns, st));
                }
                Row(row, columns, st);
            }
            y += t.P.Margin[2] ?? 0;
        }

        void Row(Cell[] row, double[] columns, Props st)
        {
            double h = row.Select((c, i) => Cell(c, st, 0, 0, columns[i], 0, null)).Max(), x = M;
            Room(h);
            for (int i = 0; i < row.Length; i++)
            {
                Cell(row[i], st, x, y, columns[i], h, G());
                x += columns[i];
            }
            y += h;
        }

        // A cell (2 pt padding unless set) in a row of height rowHeight, or only measured when gfx
        // is null; gives the height its content needs.
        double Cell(Cell c, Props parent, double x, double top, double w, double rowHeight, XGraphics? gfx)
        {
            var st = c.P.Over(parent);
            var pd = Sides(c.P.Padding, 2);
            double inner = w - pd[1] - pd[3];
            // Cell content is cast to Paragraph, so a table, list or image inside a cell throws
            // here, where iText lays them out in the cell.
            double h = pd[0] + c.Content.Sum(b => Block((Paragraph)b, st, 0, 0, inner, null)) + pd[2];
            if (gfx == null) return h;
            if (c.P.Background is { } bg) gfx.DrawRectangle(new XSolidBrush(bg.X), x, top, w, rowHeight);
            double cy = top + pd[0] + (c.P.VAlign == VerticalAlignment.MIDDLE ? (rowHeight - h) / 2 : c.P.VAlign == VerticalAlignment.BOTTOM ? rowHeight - h : 0);
            foreach (Paragraph p in c.Content) cy += Block(p, st, x + pd[3], cy, inner, gfx);
            gfx.DrawRectangle(new XPen(XColors.Black, 0.5), x, top, w, rowHeight);
            return h;
        }

        void Flow(List l)
        {
            const double indent = 20;
            var st = l.P.Over(root);
            y += l.P.Margin[0] ?? 0;
            for (int i = 0; i < l.Items.Count; i++)
            {
                var run = Lines(l.Items[i], st, width - 2 * M - indent);
                for (int j = 0; j < run.Lines.Count; j++)
                {
                    Room(run.Lh);
                    // Items are always numbered "1.", "2." and so on here, where iText's List
                    // draws its list symbol, a dash unless a symbol or numbering type is set.
                    if (j == 0) Draw(G(), run with { Align = TextAlignment.LEFT }, $"{i + 1}.", M, y, indent);
                    Draw(G(), run, run.Lines[j], M + indent, y, width - 2 * M - indent);
                    y += run.Lh;
                }
            }
            y += l.P.Margin[2] ?? 0;
        }
    }
}
