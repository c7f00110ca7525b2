// Stand-in for iText 7's kernel (iText.Kernel.*): the PDF document and writer, pages, the page
// canvas, page events, page geometry, fonts and colours that the report code calls, handing the
// drawing on to PDFsharp.
using iText.IO.Font;
using iText.IO.Font.Constants;
using iText.Kernel.Events;
using iText.Kernel.Font;
using iText.Kernel.Geom;
using iText.Kernel.Pdf;
using PdfSharp.Drawing;

namespace iText.Kernel.Pdf
{
    public class PdfWriter
    {
        internal readonly Stream Stream;
        internal bool CloseStream = true;

        public PdfWriter(Stream stream) => Stream = stream;

        public virtual void SetCloseStream(bool closeStream) => CloseStream = closeStream;
    }

    public class PdfDocument
    {
        internal readonly PdfSharp.Pdf.PdfDocument Doc = new();
        internal Rectangle DefaultPageSize = PageSize.A4;
        readonly PdfWriter writer;
        readonly List<PdfPage> pages = new();
        readonly Dictionary<string, List<IEventHandler>> handlers = new();

        public PdfDocument(PdfWriter writer) => this.writer = writer;

        public virtual PdfPage AddNewPage()
        {
            var page = new PdfPage(Doc.AddPage(), DefaultPageSize);
            pages.Add(page);
            return page;
        }

        public virtual int GetNumberOfPages() => pages.Count;

        public virtual int GetPageNumber(PdfPage page) => pages.IndexOf(page) + 1;

        internal PdfPage GetPage(int pageNumber) => pages[pageNumber - 1];

        public virtual void AddEventHandler(string type, IEventHandler handler)
        {
            if (!handlers.TryGetValue(type, out var list)) handlers[type] = list = new();
            list.Add(handler);
        }

        // Pages are kept open until here, so every page ends now: END_PAGE handlers run for each
        // one, then the file is written to the writer's stream.
        internal void Close()
        {
            foreach (var page in pages)
                foreach (var handler in handlers.GetValueOrDefault(PdfDocumentEvent.END_PAGE) ?? new())
                    handler.HandleEvent(new PdfDocumentEvent(this, page));
            Doc.Save(writer.Stream, writer.CloseStream);
        }
    }

    public class PdfPage
    {
        internal readonly PdfSharp.Pdf.PdfPage Page;
        readonly Rectangle size;

        internal PdfPage(PdfSharp.Pdf.PdfPage page, Rectangle size)
        {
            Page = page;
            this.size = size;
            page.Width = XUnit.FromPoint(size.GetWidth());
            page.Height = XUnit.FromPoint(size.GetHeight());
        }

        public virtual Rectangle GetPageSize() => size;

        public virtual PdfStream NewContentStreamBefore() => new(this, XGraphicsPdfPageOptions.Prepend);

        public virtual PdfResources GetResources() => new();
    }

    /// <summary>Where a canvas draws: a page, and whether before or after its content.</summary>
    public class PdfStream
    {
        internal readonly PdfPage Page;
        internal readonly XGraphicsPdfPageOptions Options;

        internal PdfStream(PdfPage page, XGraphicsPdfPageOptions options) => (Page, Options) = (page, options);
    }

    /// <summary>Only handed to the canvas; PDFsharp keeps a page's resources itself.</summary>
    public class PdfResources
    {
        internal PdfResources() { }
    }
}

namespace iText.Kernel.Pdf.Canvas
{
    public class PdfCanvas
    {
        readonly PdfStream stream;
        XGraphics? g; // opened on the first text: PDFsharp writes a broken stream for an empty one
        PdfFont font = PdfFontFactory.CreateFont();
        float fontSize = 12;
        double x, y;

        public PdfCanvas(PdfStream contentStream, PdfResources resources, PdfDocument document) => stream = contentStream;

        public virtual PdfCanvas BeginText()
        {
            x = y = 0;
            return this;
        }

        public virtual PdfCanvas SetFontAndSize(PdfFont font, float size)
        {
            this.font = font;
            fontSize = size;
            return this;
        }

        // Moves the start of the line; PDF measures from the bottom left, PDFsharp from the top left.
        public virtual PdfCanvas MoveText(double x, double y)
        {
            this.x += x;
            this.y += y;
            return this;
        }

        public virtual PdfCanvas ShowText(string text)
        {
            g ??= XGraphics.FromPdfPage(stream.Page.Page, stream.Options);
            g.DrawString(text, font.X(fontSize), XBrushes.Black, x, stream.Page.GetPageSize().GetHeight() - y, XStringFormats.BaseLineLeft);
            return this;
        }

        public virtual PdfCanvas EndText() => this;

        public virtual void Release() => g?.Dispose();
    }
}

namespace iText.Kernel.Pdf.Xobject
{
    /// <summary>Imported by the report code but not used: only here so the namespace exists.</summary>
    public abstract class PdfXObject { }
}

namespace iText.Kernel.Events
{
    public interface IEventHandler
    {
        void HandleEvent(Event @event);
    }

    public abstract class Event { }

    public class PdfDocumentEvent : Event
    {
        public const string END_PAGE = "EndPdfPage";
        readonly PdfDocument document;
        readonly PdfPage page;

        internal PdfDocumentEvent(PdfDocument document, PdfPage page) => (this.document, this.page) = (document, page);

        public virtual PdfDocument GetDocument() => document;

        public virtual PdfPage GetPage() => page;
    }
}

namespace iText.Kernel.Geom
{
    /// <summary>A rectangle in PDF units (points), measured from the bottom left.</summary>
    public class Rectangle
    {
        readonly float x, y, width, height;

        public Rectangle(float x, float y, float width, float height) => (this.x, this.y, this.width, this.height) = (x, y, width, height);

        public virtual float GetWidth() => width;
        public virtual float GetHeight() => height;
        public virtual float GetLeft() => x;
        public virtual float GetRight() => x + width;
        public virtual float GetTop() => y + height;
    }

    public class PageSize : Rectangle
    {
        public static readonly PageSize A4 = new(595, 842);

        public PageSize(float width, float height) : base(0, 0, width, height) { }
    }
}

namespace iText.Kernel.Font
{
    /// <summary>One of the standard PDF fonts, drawn with a matching font file from the machine.</summary>
    public class PdfFont
    {
        readonly string family;
        readonly bool bold;

        internal PdfFont(string family, bool bold) => (this.family, this.bold) = (family, bold);

        internal XFont X(double size) => new(family, size, bold ? XFontStyleEx.Bold : XFontStyleEx.Regular);
    }

    public static class PdfFontFactory
    {
        public static PdfFont CreateFont() => CreateFont(StandardFonts.HELVETICA);

        /// <summary>Takes the standard font names Helvetica and Courier, plain or "-Bold".</summary>
        public static PdfFont CreateFont(string fontProgram)
        {
            var parts = fontProgram.Split('-');
            if (parts[0] is not ("Helvetica" or "Courier") || parts.Length > 2 || (parts.Length == 2 && parts[1] != "Bold"))
                throw new ArgumentException($"Not a known font: {fontProgram}", nameof(fontProgram));
            FontFiles.Install();
            return new PdfFont(parts[0], parts.Length == 2);
        }
    }
}

namespace iText.Kernel.Colors
{
    public abstract class Color
    {
        internal abstract XColor X { get; }
    }

    public class DeviceRgb : Color
    {
        readonly int r, g, b;

        public DeviceRgb(int r, int g, int b) => (this.r, this.g, this.b) = (r, g, b);

        internal override XColor X => XColor.FromArgb(r, g, b);
    }

    public static class WebColors
    {
        /// <summary>Reads a colour written "#RRGGBB".</summary>
        public static DeviceRgb GetRGBColor(string name)
        {
            int Hex(int at) => Convert.ToInt32(name.Substring(at, 2), 16);
            return new DeviceRgb(Hex(1), Hex(3), Hex(5));
        }
    }
}
