using iText.IO.Font;
using iText.IO.Image;
using iText.Kernel.Colors;
using iText.Kernel.Font;
using iText.Kernel.Geom;
using iText.Kernel.Pdf;
using iText.Layout;
using iText.Layout.Borders;
using iText.Layout.Element;
using iText.Layout.Properties;

namespace WatchfulCore.Reports.WS_PDF;

public sealed class Styles
{
    /// <summary>
    /// FontOne is created once per Styles instance, while Title, Body and Subtitle build a new font
    /// on every get.
    /// </summary>
    public PdfFont FontOne = PdfFontFactory.CreateFont();
    public Color Green => WebColors.GetRGBColor("#009640");
    public Color Red => WebColors.GetRGBColor("#E30613");
    public Color Orange => WebColors.GetRGBColor("#F39200");
    public Color White => WebColors.GetRGBColor("#FFFFFF");
    public Color QuaribexBlue => WebColors.GetRGBColor("#002E3D");

    /// <summary>
    /// A new Style is built on every get, so changing one copy does not affect other headers. The
    /// colours repeat the QuaribexBlue and White values, so change both together.
    /// </summary>
    public Style HeaderStyle => new Style()
        .SetBackgroundColor(WebColors.GetRGBColor("#002E3D"))
        .SetTextAlignment(TextAlignment.CENTER)
        .SetFontColor(WebColors.GetRGBColor("#FFFFFF"))
        .SetMargin(-2)
        .SetPadding(0)
        .SetFontSize(12);
    public PdfFont Title => PdfFontFactory.CreateFont(StandardFonts.HELVETICA_BOLD);
    public PdfFont Body => PdfFontFactory.CreateFont(StandardFonts.HELVETICA);
    public PdfFont Subtitle => PdfFontFactory.CreateFont(StandardFonts.COURIER_BOLD);
}
