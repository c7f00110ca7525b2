/*
 * Draws the report's cover page using fixed positions throughout. An optional logo is centred at
 * the top, the vessel name and date lines sit at set heights, and an optional map image is
 * stretched across the full page width from the bottom edge. Positions are in PDF points measured
 * from the page's lower-left corner, and the layout is based on A4.
 */
using iText.IO.Image;
using iText.Kernel.Font;
using iText.Kernel.Geom;
using iText.Layout;
using iText.Layout.Element;
using iText.Layout.Properties;
using Microsoft.Extensions.Logging;
using WatchfulModels;
using WatchfulModels.Utilities;


namespace WatchfulCore.Reports.WS_PDF
{
    public static class DPR_FrontCover
    {
        /// <summary>
        /// The map image is scaled to this width so that it spans the page from edge to edge.
        /// </summary>
        private const float theWidthOfAPDF = 595f; //pt 8.26in x 72pt/1in

        public static Document FrontCover(Document document, PdfFont fontOne, PDF.MapImage mapImage, byte[]? logoImage, string vesselName, DateTime utcDateTime, ILogger logger)
        {
            if (logoImage != null)
            {
                ImageData logoImageData = ImageDataFactory.Create(logoImage);
                document.Add(CreateLogoParagraph(fontOne, logoImageData));
            }

            Paragraph transmissionUuid = new Paragraph("Daily Report for Vessel: " + vesselName);
            transmissionUuid.SetFont(fontOne);
            transmissionUuid.SetFontSize(22);
            // The text is fixed at x 50, y 629 in a 500pt-wide box, so it does not flow with other
            // content and sits 30pt above the date line.
            transmissionUuid.SetFixedPosition(50, 629, 500f);
            document.Add(transmissionUuid);

            // The :d format uses the current culture's short date pattern.
            Paragraph transmissionUuidData = new Paragraph($"Date: {utcDateTime.ToLocalTime():d}");
            transmissionUuidData.SetFont(fontOne);
            transmissionUuidData.SetFontSize(22);
            transmissionUuidData.SetFixedPosition(50, 599, 500f);
            document.Add(transmissionUuidData);

            if (mapImage != null)
            {
                Paragraph mapImageParagraph = new Paragraph();
                mapImageParagraph.SetFont(fontOne);

                ImageData fifthImageData = ImageDataFactory.Create(mapImage.Stream.GetBuffer());
                // The stream is disposed once its buffer has been read, so the caller cannot use
                // the MapImage's stream again after this call.
                mapImage.Stream.Dispose();
                Image fifthImage = new Image(fifthImageData);
                fifthImage.SetFixedPosition(0, 0, theWidthOfAPDF);
                mapImageParagraph.Add(fifthImage);
                document.Add(mapImageParagraph);
            }

            return document;
        }

        private static Paragraph CreateLogoParagraph(PdfFont fontOne, ImageData imageData)
        {
            int topPadding = 20;
            Paragraph logoParagraph = new Paragraph();
            logoParagraph.SetFont(fontOne);

            // Create the image
            Image image = new Image(imageData);
            image.ScaleToFit(400, 150); // Adjust the size of the image as needed
            // ScaleToFit keeps the aspect ratio within a 400 × 150 box. The position centres the
            // logo and leaves 20pt above it. For example, a logo scaled to 300 × 150 lands at x
            // (595 − 300) / 2 = 147.5 and y 842 − (150 + 20) = 672.
            image.SetFixedPosition((PageSize.A4.GetWidth() - image.GetImageScaledWidth()) / 2, PageSize.A4.GetHeight() - (image.GetImageScaledHeight() + topPadding));

            // Center the image by setting the hAlignment
            logoParagraph.SetHorizontalAlignment(HorizontalAlignment.CENTER);

            // Add the image to the paragraph
            logoParagraph.Add(image);

            return logoParagraph;
        }



    }
}
