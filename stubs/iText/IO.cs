// Stand-in for iText 7's io part (iText.IO.*): image data read from PNG/JPEG bytes, the standard
// font names, and (not in iText) the font files PDFsharp needs to draw and embed those fonts.
using PdfSharp.Drawing;
using PdfSharp.Fonts;

namespace iText.IO.Image
{
    public class ImageData
    {
        internal readonly XImage X;

        // PDFsharp reads PNG and JPEG and throws on anything else; the bytes are copied because
        // callers may reuse or drop their buffer.
        internal ImageData(byte[] bytes) => X = XImage.FromStream(new MemoryStream((byte[])bytes.Clone(), false));
    }

    public static class ImageDataFactory
    {
        public static ImageData Create(byte[] bytes) => new(bytes);
    }
}

namespace iText.IO.Font.Constants
{
    public static class StandardFonts
    {
        public const string HELVETICA = "Helvetica";
        public const string HELVETICA_BOLD = "Helvetica-Bold";
        public const string COURIER_BOLD = "Courier-Bold";
    }
}

namespace iText.IO.Font
{
    /// <summary>
    /// Gives PDFsharp a font file for each standard font: DejaVu (Debian: fonts-dejavu-core) or
    /// Liberation on Linux, Arial and Courier New on Windows.
    /// </summary>
    internal sealed class FontFiles : IFontResolver
    {
        static readonly string[] Folders = OperatingSystem.IsWindows()
            ? [Environment.GetFolderPath(Environment.SpecialFolder.Fonts)]
            : ["/usr/share/fonts", "/usr/local/share/fonts"];

        internal static void Install()
        {
            lock (Folders) GlobalFontSettings.FontResolver ??= new FontFiles();
        }

        public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic)
        {
            string[] names = (familyName, bold) switch
            {
                ("Courier", false) => ["DejaVuSansMono.ttf", "LiberationMono-Regular.ttf", "cour.ttf"],
                ("Courier", true) => ["DejaVuSansMono-Bold.ttf", "LiberationMono-Bold.ttf", "courbd.ttf"],
                (_, false) => ["DejaVuSans.ttf", "LiberationSans-Regular.ttf", "arial.ttf"],
                (_, true) => ["DejaVuSans-Bold.ttf", "LiberationSans-Bold.ttf", "arialbd.ttf"],
            };
            foreach (var name in names)
                foreach (var folder in Folders.Where(Directory.Exists))
                    if (Directory.EnumerateFiles(folder, name, SearchOption.AllDirectories).FirstOrDefault() is { } file)
                        return new FontResolverInfo(file);
            throw new InvalidOperationException($"No font file for {familyName} ({string.Join(", ", names)}) under {string.Join(", ", Folders)}; on Debian install fonts-dejavu-core.");
        }

        public byte[] GetFont(string faceName) => File.ReadAllBytes(faceName);
    }
}
