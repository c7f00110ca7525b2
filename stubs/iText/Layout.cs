// Stand-in for iText 7's layout part (iText.Layout.*): the document and the elements the report
// code adds to it (paragraphs, tables, lists, images, page breaks) with their fluent setters. The
// layout is plain: blocks flow down the page at full width and a new page starts when one is full.
using iText.IO.Image;
using iText.Kernel.Colors;
using iText.Kernel.Font;
using iText.Layout.Element;
using iText.Layout.Properties;

namespace iText.Layout
{
    /// <summary>What an element or style sets; unset values come from the parent or a default.</summary>
    internal sealed class Props
    {
        public PdfFont? Font;
        public float? FontSize;
        public Color? FontColor, Background;
        public TextAlignment? TextAlign;
        public VerticalAlignment? VAlign;
        public float?[] Margin = new float?[4], Padding = new float?[4]; // top, right, bottom, left
        public float[]? Fixed; // left, bottom, width

        // The element's own values win over those of a style added to it.
        public void Merge(Props style)
        {
            Font ??= style.Font;
            FontSize ??= style.FontSize;
            FontColor ??= style.FontColor;
            Background ??= style.Background;
            TextAlign ??= style.TextAlign;
            VAlign ??= style.VAlign;
            for (int i = 0; i < 4; i++)
            {
                Margin[i] ??= style.Margin[i];
                Padding[i] ??= style.Padding[i];
            }
        }

        // The text properties, which children take from their parent.
        public Props Over(Props parent) => new()
        {
            Font = Font ?? parent.Font,
            FontSize = FontSize ?? parent.FontSize,
            FontColor = FontColor ?? parent.FontColor,
            TextAlign = TextAlign ?? parent.TextAlign,
        };
    }

    public abstract class ElementPropertyContainer<T> where T : ElementPropertyContainer<T>
    {
        internal readonly Props P = new();

        T Set(Action<Props> set)
        {
            set(P);
            return (T)this;
        }

        public virtual T SetFont(PdfFont font) => Set(p => p.Font = font);
        public virtual T SetFontSize(float fontSize) => Set(p => p.FontSize = fontSize);
        public virtual T SetFontColor(Color fontColor) => Set(p => p.FontColor = fontColor);
        public virtual T SetBackgroundColor(Color backgroundColor) => Set(p => p.Background = backgroundColor);
        public virtual T SetTextAlignment(TextAlignment? alignment) => Set(p => p.TextAlign = alignment);
        public virtual T SetVerticalAlignment(VerticalAlignment? alignment) => Set(p => p.VAlign = alignment);
        // Every block here takes the full width it is given, so aligning the block moves nothing.
        public virtual T SetHorizontalAlignment(HorizontalAlignment? alignment) => (T)this;
        public virtual T SetMargin(float margin) => Set(p => p.Margin = [margin, margin, margin, margin]);
        public virtual T SetMarginRight(float margin) => Set(p => p.Margin[1] = margin);
        public virtual T SetPadding(float padding) => Set(p => p.Padding = [padding, padding, padding, padding]);
        public virtual T SetPaddingBottom(float padding) => Set(p => p.Padding[2] = padding);
        public virtual T SetFixedPosition(float left, float bottom, float width) => Set(p => p.Fixed = [left, bottom, width]);
    }

    public class Style : ElementPropertyContainer<Style> { }
}

namespace iText.Layout.Element
{
    public interface IBlockElement { }

    public interface ILeafElement { }

    public abstract class AbstractElement<T> : ElementPropertyContainer<T> where T : AbstractElement<T>
    {
        public virtual T AddStyle(Style style)
        {
            P.Merge(style.P);
            return (T)this;
        }
    }

    public abstract class BlockElement<T> : AbstractElement<T>, IBlockElement where T : BlockElement<T> { }

    public class Paragraph : BlockElement<Paragraph>
    {
        internal readonly List<object> Parts = new(); // strings and images, in order

        public Paragraph() { }

        public Paragraph(string text) => Parts.Add(text);

        public virtual Paragraph Add(string text)
        {
            Parts.Add(text);
            return this;
        }

        public virtual Paragraph Add(ILeafElement element)
        {
            Parts.Add(element is Text text ? text.Value : element);
            return this;
        }

        // Null when the paragraph holds no text at all, so it takes no line.
        internal string? JoinedText => Parts.Any(p => p is string) ? string.Concat(Parts.OfType<string>()) : null;
    }

    public class Text : AbstractElement<Text>, ILeafElement
    {
        internal readonly string Value;

        public Text(string text) => Value = text;
    }

    public class Table : BlockElement<Table>
    {
        internal readonly float[] Widths;
        internal readonly bool Percent;
        internal bool FullWidth;
        internal readonly List<Cell> Header = new(), Cells = new();

        public Table(float[] pointColumnWidths) => Widths = pointColumnWidths;

        public Table(UnitValue[] columnWidths)
        {
            Widths = columnWidths.Select(w => w.Value).ToArray();
            Percent = true;
        }

        public virtual Table UseAllAvailableWidth()
        {
            FullWidth = true;
            return this;
        }

        public virtual Table AddCell(string content) => AddCell(new Cell().Add(new Paragraph(content)));

        public virtual Table AddCell(Cell cell)
        {
            Cells.Add(cell);
            return this;
        }

        public virtual Table AddHeaderCell(Cell headerCell)
        {
            Header.Add(headerCell);
            return this;
        }

        public virtual Table AddHeaderCell<T>(BlockElement<T> headerContent) where T : BlockElement<T> => AddHeaderCell(new Cell().Add(headerContent));
    }

    public class Cell : BlockElement<Cell>
    {
        internal readonly List<IBlockElement> Content = new();

        public virtual Cell Add(IBlockElement element)
        {
            Content.Add(element);
            return this;
        }
    }

    /// <summary>A numbered list (1., 2., ...), the only numbering the code asks for.</summary>
    public class List : BlockElement<List>
    {
        internal readonly List<string> Items = new();

        public List(ListNumberingType listNumberingType) { }

        public virtual List Add(string text)
        {
            Items.Add(text);
            return this;
        }
    }

    public class Image : AbstractElement<Image>, ILeafElement
    {
        internal readonly ImageData Data;
        internal double Width, Height;

        // One pixel is one point, as iText takes it.
        public Image(ImageData img)
        {
            Data = img;
            Width = img.X.PixelWidth;
            Height = img.X.PixelHeight;
        }

        public virtual Image ScaleToFit(float fitWidth, float fitHeight)
        {
            double scale = Math.Min(fitWidth / (double)Data.X.PixelWidth, fitHeight / (double)Data.X.PixelHeight);
            Width = Data.X.PixelWidth * scale;
            Height = Data.X.PixelHeight * scale;
            return this;
        }

        public virtual float GetImageScaledWidth() => (float)Width;
        public virtual float GetImageScaledHeight() => (float)Height;

        public virtual Image SetFixedPosition(float left, float bottom) => SetFixedPosition(left, bottom, float.NaN);
    }

    public class AreaBreak { }
}

namespace iText.Layout.Properties
{
    public enum TextAlignment { LEFT, CENTER, RIGHT }

    public enum HorizontalAlignment { LEFT, CENTER, RIGHT }

    public enum VerticalAlignment { TOP, MIDDLE, BOTTOM }

    public enum ListNumberingType { DECIMAL }

    public class UnitValue
    {
        internal readonly float Value;

        UnitValue(float value) => Value = value;

        public static UnitValue[] CreatePercentArray(int columnsNumber) =>
            Enumerable.Range(0, columnsNumber).Select(_ => new UnitValue(100f / columnsNumber)).ToArray();
    }
}

namespace iText.Layout.Borders
{
    /// <summary>Imported by the report code but not used: only here so the namespace exists.</summary>
    public abstract class Border { }
}

namespace iText.Layout.Renderer
{
    /// <summary>Imported by the report code but not used: only here so the namespace exists.</summary>
    public interface IRenderer { }
}
