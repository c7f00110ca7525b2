/*
 * Appends printed loading instructions for several chart plotter systems to an iText layout
 * Document, with one public static method per system. Each method appends the same sequence in
 * reading order: a large title, an Introduction heading and paragraph, one or more numbered step
 * lists under their own headings, and a File Structure heading followed by a two-column table of
 * names and descriptions. The class holds no fields, so nothing is shared between calls; each
 * method builds its own colours, fonts and elements. Each method returns the Document it was
 * given, so a caller can run several of them in sequence to build one PDF.
 */
using WatchfulModels;

using iText.Kernel.Pdf;
using iText.Kernel.Colors;
using iText.Layout;
using iText.Layout.Element;
using iText.Kernel.Font;
using iText.Layout.Properties;
using Microsoft.Extensions.Logging;

namespace WatchfulCore.Reports.WS_PDF
{
    /// <summary>
    /// Stateless holder of the per-system section builders; every method only appends to the
    /// Document passed in and never closes or flushes it, so opening and closing the PDF stay with
    /// the caller.
    /// </summary>
    public static class INS_Plotters
    {

        #region NEXUS RELATED PLOTTERS


        /// <summary>
        /// Information and instructions for loading plotter files using the Furuno Navnet plotting system
        /// </summary>
        public static Document NavNet(Document document)
        {
            // DeviceRgb takes 0–255 integer components and scales them to 0–1, so (60, 112, 148)
            // becomes roughly (0.235, 0.439, 0.580); bottleGreenish colours the headings and
            // header-cell backgrounds, and white colours the header-cell text.
            Color bottleGreenish = new DeviceRgb(60, 112, 148);
            Color mossGreenish = new DeviceRgb(120, 179, 207);
            Color wild = new DeviceRgb(0, 46, 61);
            Color yellowish = new DeviceRgb(249, 178, 51);
            Color white = new DeviceRgb(255, 255, 255);

            // PdfFontFactory.CreateFont with a standard Type 1 name such as Helvetica-Bold needs
            // no font file or embedding; each call builds a new PdfFont object, and the 18pt size
            // and 4pt bottom padding are in PDF points.
            Paragraph hp = new Paragraph($"Furuno NAVNET Data Files")
                .SetFont(PdfFontFactory.CreateFont("Helvetica-Bold"))
                .SetFontSize(18)
                .SetFontColor(bottleGreenish)
                .SetPaddingBottom(4);

            // Elements appear in the PDF in the order they are passed to document.Add, so moving
            // an Add call moves that block on the page.
            document.Add(hp);


            // Subsection headings are 14pt bold in bottleGreenish; each heading is styled
            // independently, so a style change must be repeated on every heading.
            Paragraph hp1 = new Paragraph($"Introduction")
                .SetFont(PdfFontFactory.CreateFont("Helvetica-Bold"))
                .SetFontSize(14)
                .SetFontColor(bottleGreenish)
                .SetPaddingBottom(4);

            document.Add(hp1);


            // The + operator joins the literal pieces exactly as written, so any space between
            // sentences has to be inside the literals; the $ prefix with no placeholders leaves
            // the text unchanged.
            Paragraph p1 = new Paragraph($"These instructions are based on the Furuno Navnet GP1650. Data (track, marks and Waypoints) can be" +
                $"loaded from a memory card and displayed onscreen. This feature is useful for overlaying the project data from offshore developers." +
                $"If your plotter is different in general operation from thses instructions please contact Quaribex, or consult the operators manual.")
                .SetFont(PdfFontFactory.CreateFont("Helvetica"))
                 .SetFontSize(12);

            document.Add(p1);

           
            // Heading for the numbered loading steps that follow.
            Paragraph hp3 = new Paragraph($"Loading Data from Memory Card")
                .SetFont(PdfFontFactory.CreateFont("Helvetica-Bold"))
                .SetFontSize(14)
                .SetFontColor(bottleGreenish)
                .SetPaddingBottom(4);

            document.Add(hp3);

            // DECIMAL numbering labels the items 1., 2., 3. and so on in the order Add is called;
            // this list holds six steps.
            List inst = new List(ListNumberingType.DECIMAL);
            // List.Add(string) returns the List itself, so each chained SetFontSize sets the whole
            // list's size rather than this item's; each later call overwrites it, and the items
            // inherit the last value set, here 12.
            inst.Add("Copy files to formatted compatible sdcard as suits the make and model of plotter and insert the SD Card").SetFontSize(13);
            inst.Add("Press [MENU] key followed by the soft keys CONFIGURATION and UPLOAD/DOWNLOAD DATA.").SetFontSize(12);
            inst.Add("Press the soft key LOAD DATA FROM MEMORY CARD to show the LOAD DATA display.").SetFontSize(12);
            inst.Add("Press [UP] or [DOWN] to select item to load.").SetFontSize(12);
            inst.Add("Pressthe soft key EDIT to show the ON/OFF selection window.").SetFontSize(12);
            inst.Add("Press [UP] to select ON. Press the soft key ENTER or the [ENTER] key. If the memory card does not contain the item selected, the buzzer sounds and ON cannot be selected.").SetFontSize(12);
            // The list is added after all its items, so the document lays out all six numbered
            // steps.
            document.Add(inst);

            // Reassigning hp3 is harmless because the earlier heading object has already been
            // handed to document.Add; the document keeps its own reference.
            hp3 = new Paragraph($"File Structure")
               .SetFont(PdfFontFactory.CreateFont("Helvetica-Bold"))
               .SetFontSize(14)
               .SetFontColor(bottleGreenish)
               .SetPaddingBottom(4);

            document.Add(hp3);

            // The widths 8 and 20 are relative; with UseAllAvailableWidth the table spans the
            // content width, giving about 8/28 ≈ 28.6% to the first column and 20/28 ≈ 71.4% to
            // the second.
            Table fs = new Table(new float[] { 8, 20 })
                .UseAllAvailableWidth();

            // Header cells
            Cell headerCell1 = new Cell()
                .Add(new Paragraph("Directory").SetFontSize(12).SetFontColor(white)
                                               .SetHorizontalAlignment(HorizontalAlignment.CENTER)
                .SetBackgroundColor(bottleGreenish)
                .SetPadding(5));

            // The closing parentheses place SetBackgroundColor and SetPadding inside the Add
            // argument, so the colour and 5pt padding style the Paragraph inside the cell rather
            // than the Cell; the first header cell is built the same way.
            Cell headerCell2 = new Cell()
                .Add(new Paragraph("Description").SetHorizontalAlignment(HorizontalAlignment.CENTER)
                                                 .SetFontSize(12).SetFontColor(white)
                .SetBackgroundColor(bottleGreenish)
                .SetPadding(5));

            // AddCell returns the Table, so the calls chain; cells fill left to right and wrap
            // after two columns, so these two cells form the first row.
            fs.AddCell(headerCell1)
              .AddCell(headerCell2);


            // Data cells with adjusted font size
            fs.AddCell("Tracks").SetFontSize(10);
            // Table.AddCell(string) also returns the Table, so SetFontSize(10) sets the table-wide
            // size; text cells inherit 10pt, while the header paragraphs keep their own explicit
            // 12pt.
            fs.AddCell("This contains boundaries and routes of items related to the project. The files have a name ending with _wpt.").SetFontSize(10);

            // Each pair of AddCell calls forms one row as label then description; an odd number of
            // data cells would leave the last row half filled.
            fs.AddCell("Waypoints").SetFontSize(10);
            fs.AddCell("Contains indivdual items related to the offshore project. The files have a name ending with _trk.").SetFontSize(10);

           
            // Add the table to the document
            document.Add(fs);

            // Returns the same Document instance it received, so calls can be chained or run one
            // after another into the same PDF.
            return document;
        }

        /// <summary>
        /// Information and instructions for loading plotter file unsing Timezero plotting system
        /// </summary>
        public static Document TimeZero(Document document)
        {
            // Same palette as the other methods, rebuilt locally on each call because the class
            // holds no shared fields.
            Color bottleGreenish = new DeviceRgb(60, 112, 148);
            Color mossGreenish = new DeviceRgb(120, 179, 207);
            Color wild = new DeviceRgb(0, 46, 61);
            Color yellowish = new DeviceRgb(249, 178, 51);
            Color white = new DeviceRgb(255, 255, 255);

            // The title here uses the regular Helvetica face at 18pt; size, colour and padding
            // match the other titles.
            Paragraph hp = new Paragraph($"Timezero Data Files")
                .SetFont(PdfFontFactory.CreateFont("Helvetica"))
                .SetFontSize(18)
                .SetFontColor(bottleGreenish)
                .SetPaddingBottom(4);

            document.Add(hp);


            // Introduction heading, styled like the other 14pt subsection headings.
            Paragraph hp1 = new Paragraph($"Introduction")
                .SetFont(PdfFontFactory.CreateFont("Helvetica-Bold"))
                .SetFontSize(14)
                .SetFontColor(bottleGreenish)
                .SetPaddingBottom(4);

            document.Add(hp1);


            // The three literal pieces are joined with no separator added, so the spacing between
            // them comes only from the literals themselves.
            Paragraph p1 = new Paragraph($"These instructions are based on the latest version of Timezero. Data (track, marks and Waypoints) can be" +
                $"loaded from a memory card and displayed onscreen. This feature is useful for overlaying the project data from offshore developers." +
                $"If your plotter is different in general operation from thses instructions please contact Quaribex, or consult the operators manual.")
                .SetFont(PdfFontFactory.CreateFont("Helvetica"))
                 .SetFontSize(12);

            document.Add(p1);

       
            // Heading for the numbered steps; the list below follows it directly in the document
            // flow.
            Paragraph hp3 = new Paragraph($"Loading Data from Memory Card")
                .SetFont(PdfFontFactory.CreateFont("Helvetica-Bold"))
                .SetFontSize(14)
                .SetFontColor(bottleGreenish)
                .SetPaddingBottom(4);

            document.Add(hp3);

            // A new List instance starts its numbering again at 1, independent of any list added
            // by another method in the same document.
            List inst = new List(ListNumberingType.DECIMAL);
            inst.Add("Copy files to formatted compatible sdcard as suits the make and model of plotter and insert the SD Card").SetFontSize(13);
            inst.Add("Press [MENU] key followed by the soft keys CONFIGURATION and UPLOAD/DOWNLOAD DATA.").SetFontSize(12);
            inst.Add("Press the soft key LOAD DATA FROM MEMORY CARD to show the LOAD DATA display.").SetFontSize(12);
            inst.Add("Press [UP] or [DOWN] to select item to load.").SetFontSize(12);
            inst.Add("Pressthe soft key EDIT to show the ON/OFF selection window.").SetFontSize(12);
            inst.Add("Press [UP] to select ON. Press the soft key ENTER or the [ENTER] key. If the memory card does not contain the item selected, the buzzer sounds and ON cannot be selected.").SetFontSize(12);
            // Adding the list renders the six steps at the list-level font size that inherits from
            // the final chained SetFontSize call.
            document.Add(inst);

            // Reuses hp3 for the File Structure heading after the previous heading has already
            // been added.
            hp3 = new Paragraph($"File Structure")
               .SetFont(PdfFontFactory.CreateFont("Helvetica-Bold"))
               .SetFontSize(14)
               .SetFontColor(bottleGreenish)
               .SetPaddingBottom(4);

            document.Add(hp3);

            // Relative widths 8:20 stretched to the full content width, about 28.6% and 71.4% of
            // it.
            Table fs = new Table(new float[] { 8, 20 })
                .UseAllAvailableWidth();

            // Header cells
            Cell headerCell1 = new Cell()
                .Add(new Paragraph("Directory").SetFontSize(12).SetFontColor(white)
                                               .SetHorizontalAlignment(HorizontalAlignment.CENTER)
                .SetBackgroundColor(bottleGreenish)
                .SetPadding(5));

            // The background colour and padding are set on the Paragraph inside the Add call, not
            // on the Cell that wraps it.
            Cell headerCell2 = new Cell()
                .Add(new Paragraph("Description").SetHorizontalAlignment(HorizontalAlignment.CENTER)
                                                 .SetFontSize(12).SetFontColor(white)
                .SetBackgroundColor(bottleGreenish)
                .SetPadding(5));

            // Header cells go in before data cells so they occupy the table's first row.
            fs.AddCell(headerCell1)
              .AddCell(headerCell2);


            // Data cells with adjusted font size
            fs.AddCell("Tracks").SetFontSize(10);
            // Description cell for the first data row; with two columns the next AddCell call
            // starts a new row.
            fs.AddCell("This contains boundaries and routes of items related to the project. The files have a name ending with _wpt.").SetFontSize(10);

            // Second data row: label cell first, so it lands in the 8-unit column.
            fs.AddCell("Waypoints").SetFontSize(10);
            fs.AddCell("Contains indivdual items related to the offshore project. The files have a name ending with _trk.").SetFontSize(10);
            // Add the table to the document
            document.Add(fs);

            // Hands back the caller's Document after appending this section.
            return document;
        }


        /// <summary>
        /// Instructions and information for loading Olex plotter file.
        /// </summary>
        public static Document Olex(Document document)
        {
            // Local colour set; DeviceRgb converts each 0–255 component by dividing by 255.
            Color bottleGreenish = new DeviceRgb(60, 112, 148);
            Color mossGreenish = new DeviceRgb(120, 179, 207);
            Color wild = new DeviceRgb(0, 46, 61);
            Color yellowish = new DeviceRgb(249, 178, 51);
            Color white = new DeviceRgb(255, 255, 255);

            // 18pt bold title; CreateFont resolves the standard font name without loading a font
            // file.
            Paragraph hp = new Paragraph($"OLEX Data Files")
                .SetFont(PdfFontFactory.CreateFont("Helvetica-Bold"))
                .SetFontSize(18)
                .SetFontColor(bottleGreenish)
                .SetPaddingBottom(4);

            document.Add(hp);


            Paragraph hp1 = new Paragraph($"Introduction")
                .SetFont(PdfFontFactory.CreateFont("Helvetica-Bold"))
                .SetFontSize(14)
                .SetFontColor(bottleGreenish)
                .SetPaddingBottom(4);

            document.Add(hp1);


            Paragraph p1 = new Paragraph($"These instructions are based on the current version of OLEX. Data (track, marks and Waypoints) can be" +
                $"loaded from a memory card and displayed onscreen. This feature is useful for overlaying the project data from offshore developers." +
                $"If your plotter is different in general operation from thses instructions please contact Quaribex, or consult the operators manual.")
                .SetFont(PdfFontFactory.CreateFont("Helvetica"))
                 .SetFontSize(12);

            document.Add(p1);

            // This steps heading names a different medium from the memory-card heading used in
            // NavNet and TimeZero; only the heading text differs in how it is built.
            Paragraph hp3 = new Paragraph($"Loading Data from USB Thumb Drive")
                .SetFont(PdfFontFactory.CreateFont("Helvetica-Bold"))
                .SetFontSize(14)
                .SetFontColor(bottleGreenish)
                .SetPaddingBottom(4);

            document.Add(hp3);

            // Six numbered steps; changing the font size of one step would need a Text or ListItem
            // element, since Add(string) styling through the chain targets the list.
            List inst = new List(ListNumberingType.DECIMAL);
            inst.Add("Copy files to formatted compatible sdcard as suits the make and model of plotter and insert the SD Card").SetFontSize(13);
            inst.Add("Press [MENU] key followed by the soft keys CONFIGURATION and UPLOAD/DOWNLOAD DATA.").SetFontSize(12);
            inst.Add("Press the soft key LOAD DATA FROM MEMORY CARD to show the LOAD DATA display.").SetFontSize(12);
            inst.Add("Press [UP] or [DOWN] to select item to load.").SetFontSize(12);
            inst.Add("Pressthe soft key EDIT to show the ON/OFF selection window.").SetFontSize(12);
            inst.Add("Press [UP] to select ON. Press the soft key ENTER or the [ENTER] key. If the memory card does not contain the item selected, the buzzer sounds and ON cannot be selected.").SetFontSize(12);
            document.Add(inst);

            // File Structure heading assigned to the existing hp3 variable after its earlier value
            // was added.
            hp3 = new Paragraph($"File Structure")
               .SetFont(PdfFontFactory.CreateFont("Helvetica-Bold"))
               .SetFontSize(14)
               .SetFontColor(bottleGreenish)
               .SetPaddingBottom(4);

            document.Add(hp3);

            // Two relative columns filling the content width; adding a third width here would
            // change how the following cells wrap into rows.
            Table fs = new Table(new float[] { 8, 20 })
                .UseAllAvailableWidth();

            // Header cells
            Cell headerCell1 = new Cell()
                .Add(new Paragraph("Directory").SetFontSize(12).SetFontColor(white)
                                               .SetHorizontalAlignment(HorizontalAlignment.CENTER)
                .SetBackgroundColor(bottleGreenish)
                .SetPadding(5));

            // Header cell text is white on the bottleGreenish paragraph background, with 5pt
            // padding on that paragraph.
            Cell headerCell2 = new Cell()
                .Add(new Paragraph("Description").SetHorizontalAlignment(HorizontalAlignment.CENTER)
                                                 .SetFontSize(12).SetFontColor(white)
                .SetBackgroundColor(bottleGreenish)
                .SetPadding(5));

            fs.AddCell(headerCell1)
              .AddCell(headerCell2);


            // Data cells with adjusted font size
            fs.AddCell("Tracks").SetFontSize(10);
            // The chained SetFontSize(10) applies to the whole table, so it also covers the cells
            // added before this call.
            fs.AddCell("This contains boundaries and routes of items related to the project. The files have a name ending with _wpt.").SetFontSize(10);

            fs.AddCell("Waypoints").SetFontSize(10);
            fs.AddCell("Contains indivdual items related to the offshore project. The files have a name ending with _trk.").SetFontSize(10);

          
            // Add the table to the document
            document.Add(fs);

            // Returns the appended-to Document unchanged in identity.
            return document;
        }


        /// <summary>
        /// Information and instructions for loading plotter file using windplots plotting system
        /// </summary>
        public static Document Windplots(Document document)
        {
            // Palette rebuilt per call; white supplies the header-cell text and bottleGreenish the
            // header background.
            Color bottleGreenish = new DeviceRgb(60, 112, 148);
            Color mossGreenish = new DeviceRgb(120, 179, 207);
            Color wild = new DeviceRgb(0, 46, 61);
            Color yellowish = new DeviceRgb(249, 178, 51);
            Color white = new DeviceRgb(255, 255, 255);

            // Section title, 18pt bold, followed by the same 4pt bottom padding as the other
            // titles.
            Paragraph hp = new Paragraph($"Psea Windplots Data Files")
                .SetFont(PdfFontFactory.CreateFont("Helvetica-Bold"))
                .SetFontSize(18)
                .SetFontColor(bottleGreenish)
                .SetPaddingBottom(4);

            document.Add(hp);


            Paragraph hp1 = new Paragraph($"Introduction")
                .SetFont(PdfFontFactory.CreateFont("Helvetica-Bold"))
                .SetFontSize(14)
                .SetFontColor(bottleGreenish)
                .SetPaddingBottom(4);

            document.Add(hp1);


            // Introduction text built from joined literals; the first piece ends with a space, and
            // the + operator adds nothing between the pieces.
            Paragraph p1 = new Paragraph($"These instructions are based on the latest version of Windplots, but should work equally with earlier versions. " +
                $"Data (Routes and Waypoints) can be loaded direct from the PC if recieved via email, or from a USB thumb drive." +
                $"If your plotter is different in general operation from thses instructions please contact Quaribex, or consult the operators manual.")
                .SetFont(PdfFontFactory.CreateFont("Helvetica"))
                 .SetFontSize(12);

            document.Add(p1);

            // First of two steps headings in this method, each followed by its own numbered list.
            Paragraph hp3 = new Paragraph($"Loading Boundary area from USB or Desktop")
                .SetFont(PdfFontFactory.CreateFont("Helvetica-Bold"))
                .SetFontSize(14)
                .SetFontColor(bottleGreenish)
                .SetPaddingBottom(4);

            document.Add(hp3);

            // Seven steps; Add returns the List, so the chained sizes set the list-level size and
            // the last one applied is 12.
            List inst = new List(ListNumberingType.DECIMAL);
            inst.Add("Copy files to formatted compatible USB thumb drive or on the Desktop").SetFontSize(13);
            inst.Add("Open Windplots and select the Options menu item then select Fishing Boundries.").SetFontSize(12);
            inst.Add("Select the Import button, which is the third button down on the right hand side.").SetFontSize(12);
            inst.Add("Select web boundaries, which will open the File Search window.").SetFontSize(12);
            inst.Add("Select the drive to search, then when the files to import show in the results, select them then press Add Now.").SetFontSize(12);
            inst.Add("Next there is a confirmation window, select Yes.").SetFontSize(12);
            inst.Add("You can now close the boundary window, and confirm the install window..").SetFontSize(12);
            document.Add(inst);

            // A separate variable, hp4, holds the second steps heading, which keeps hp3 free for
            // the File Structure heading later.
            Paragraph hp4 = new Paragraph($"Loading Marks area from USB or Desktop")
                .SetFont(PdfFontFactory.CreateFont("Helvetica-Bold"))
                .SetFontSize(14)
                .SetFontColor(bottleGreenish)
                .SetPaddingBottom(4);

            document.Add(hp4);

            // inst1 is a new List, so its numbering restarts at 1 rather than continuing after the
            // seven steps above.
            List inst1 = new List(ListNumberingType.DECIMAL);
            inst1.Add("Copy files to formatted compatible USB thumb drive or on the Desktop").SetFontSize(13);
            inst1.Add("Open Windplots and select the Options menu item then select Marks then Search & Add New Marks.").SetFontSize(12);
            inst1.Add("Navigate using the Load marks from other directories, and select the MARKPNTS file.").SetFontSize(12);
            inst1.Add("Select Yes from the WP Message window.").SetFontSize(12);
            inst1.Add("From the Add Marks window, select Exit Search").SetFontSize(12);
            // Five steps are added here, after the marks heading, so they appear beneath it.
            document.Add(inst1);

            // hp3 is reassigned for the File Structure heading; the earlier heading it held is
            // already in the document.
            hp3 = new Paragraph($"File Structure")
               .SetFont(PdfFontFactory.CreateFont("Helvetica-Bold"))
               .SetFontSize(14)
               .SetFontColor(bottleGreenish)
               .SetPaddingBottom(4);

            document.Add(hp3);

            // Same 8:20 relative layout stretched to the available width.
            Table fs = new Table(new float[] { 8, 20 })
                .UseAllAvailableWidth();

            // Header cells
            Cell headerCell1 = new Cell()
                .Add(new Paragraph("Directory").SetFontSize(12).SetFontColor(white)
                                               .SetHorizontalAlignment(HorizontalAlignment.CENTER)
                .SetBackgroundColor(bottleGreenish)
                .SetPadding(5));

            // As with the first header cell, the background and padding calls sit inside Add and
            // style the Paragraph.
            Cell headerCell2 = new Cell()
                .Add(new Paragraph("Description").SetHorizontalAlignment(HorizontalAlignment.CENTER)
                                                 .SetFontSize(12).SetFontColor(white)
                .SetBackgroundColor(bottleGreenish)
                .SetPadding(5));

            // The two header cells complete the first two-column row.
            fs.AddCell(headerCell1)
              .AddCell(headerCell2);


            // Data cells with adjusted font size
            fs.AddCell("boundaries").SetFontSize(10);
            // The text BND[*].dat is plain string content, so the brackets and asterisk print as
            // written.
            fs.AddCell("This contains boundaries and routes of items related to the project. The files are named BND[*].dat.").SetFontSize(10);

            // Second row: the points label goes in the narrow column and its description in the
            // wide one.
            fs.AddCell("points").SetFontSize(10);
            fs.AddCell("This contains boundaries and routes of items related to the project. The file is named MARKPTS.dat.").SetFontSize(10);

          
            // Add the table to the document
            document.Add(fs);

            // Returns the same Document after both step lists and the table have been appended.
            return document;
        }

        /// <summary>
        /// Information and instructions for loading plotter file using hondex plotting system
        /// </summary>
        public static Document Hondex(Document document)
        {
            // Local palette, values 0–255 per channel.
            Color bottleGreenish = new DeviceRgb(60, 112, 148);
            Color mossGreenish = new DeviceRgb(120, 179, 207);
            Color wild = new DeviceRgb(0, 46, 61);
            Color yellowish = new DeviceRgb(249, 178, 51);
            Color white = new DeviceRgb(255, 255, 255);

            // 18pt bold title built with a fresh PdfFont instance.
            Paragraph hp = new Paragraph($"Hondex Data Files")
                .SetFont(PdfFontFactory.CreateFont("Helvetica-Bold"))
                .SetFontSize(18)
                .SetFontColor(bottleGreenish)
                .SetPaddingBottom(4);

            document.Add(hp);


            Paragraph hp1 = new Paragraph($"Introduction")
                .SetFont(PdfFontFactory.CreateFont("Helvetica-Bold"))
                .SetFontSize(14)
                .SetFontColor(bottleGreenish)
                .SetPaddingBottom(4);

            document.Add(hp1);


            // Introduction paragraph; the pieces are concatenated as written before the Paragraph
            // is created.
            Paragraph p1 = new Paragraph($"These instructions are based on the latest version of Windplots, but should work equally with earlier versions. " +
                $"Data (Routes and Waypoints) can beloaded direct from the PC if recieved via email, or from a USB thumb drive." +
                $"If your plotter is different in general operation from thses instructions please contact Quaribex, or consult the operators manual.")
                .SetFont(PdfFontFactory.CreateFont("Helvetica"))
                 .SetFontSize(12);

            document.Add(p1);


            // Steps heading, 14pt bold bottleGreenish with 4pt bottom padding.
            Paragraph hp3 = new Paragraph($"Loading Data from USB")
                .SetFont(PdfFontFactory.CreateFont("Helvetica-Bold"))
                .SetFontSize(14)
                .SetFontColor(bottleGreenish)
                .SetPaddingBottom(4);

            document.Add(hp3);

            // Six-step numbered list; numbering is per List instance, so it starts at 1.
            List inst = new List(ListNumberingType.DECIMAL);
            inst.Add("Copy files to formatted compatible USB thumb drive").SetFontSize(13);
            inst.Add("Open windplots and navigate to the marks - import.").SetFontSize(12);
            inst.Add("Press the soft key LOAD DATA FROM MEMORY CARD to show the LOAD DATA display.").SetFontSize(12);
            inst.Add("Press [UP] or [DOWN] to select item to load.").SetFontSize(12);
            inst.Add("Pressthe soft key EDIT to show the ON/OFF selection window.").SetFontSize(12);
            inst.Add("Press [UP] to select ON. Press the soft key ENTER or the [ENTER] key. If the memory card does not contain the item selected, the buzzer sounds and ON cannot be selected.").SetFontSize(12);
            document.Add(inst);

            // File Structure heading reusing hp3 after its first value was added.
            hp3 = new Paragraph($"File Structure")
               .SetFont(PdfFontFactory.CreateFont("Helvetica-Bold"))
               .SetFontSize(14)
               .SetFontColor(bottleGreenish)
               .SetPaddingBottom(4);

            document.Add(hp3);

            // Relative widths 8 and 20 sum to 28, so the columns get about 28.6% and 71.4% of the
            // content width.
            Table fs = new Table(new float[] { 8, 20 })
                .UseAllAvailableWidth();

            // Header cells
            Cell headerCell1 = new Cell()
                .Add(new Paragraph("Directory").SetFontSize(12).SetFontColor(white)
                                               .SetHorizontalAlignment(HorizontalAlignment.CENTER)
                .SetBackgroundColor(bottleGreenish)
                .SetPadding(5));

            // Header text is centred with SetHorizontalAlignment, which positions the paragraph
            // block inside the cell; the background and 5pt padding also apply to that paragraph.
            Cell headerCell2 = new Cell()
                .Add(new Paragraph("Description").SetHorizontalAlignment(HorizontalAlignment.CENTER)
                                                 .SetFontSize(12).SetFontColor(white)
                .SetBackgroundColor(bottleGreenish)
                .SetPadding(5));

            // Header row first; the data cells after it fill the following rows.
            fs.AddCell(headerCell1)
              .AddCell(headerCell2);


            // Data cells with adjusted font size
            fs.AddCell("Tracks").SetFontSize(10);
            // Description for the first data row; the table-level size set by the chained call
            // gives it 10pt.
            fs.AddCell("This contains boundaries and routes of items related to the project. The files have a name ending with _wpt.").SetFontSize(10);

            fs.AddCell("Waypoints").SetFontSize(10);
            // Last description cell; four data cells fill exactly two rows below the header.
            fs.AddCell("Contains indivdual items related to the offshore project. The files have a name ending with _trk.").SetFontSize(10);
            
            // Add the table to the document
            document.Add(fs);

            // Returns the caller's Document for chaining.
            return document;
        }

        #endregion



        #region VARIOUS PLOTTER SYSTEMS


        /// <summary>
        /// Information and instructions for loading Ecdis system plotter file
        /// </summary>
        public static Document Ecdis(Document document)
        {
            // Palette defined locally, matching the other methods value for value.
            Color bottleGreenish = new DeviceRgb(60, 112, 148);
            Color mossGreenish = new DeviceRgb(120, 179, 207);
            Color wild = new DeviceRgb(0, 46, 61);
            Color yellowish = new DeviceRgb(249, 178, 51);
            Color white = new DeviceRgb(255, 255, 255);

            // 18pt bold title for this section.
            Paragraph hp = new Paragraph($"ECDIS ROUTE Data Files")
                .SetFont(PdfFontFactory.CreateFont("Helvetica-Bold"))
                .SetFontSize(18)
                .SetFontColor(bottleGreenish)
                .SetPaddingBottom(4);

            document.Add(hp);


            Paragraph hp1 = new Paragraph($"Introduction")
                .SetFont(PdfFontFactory.CreateFont("Helvetica-Bold"))
                .SetFontSize(14)
                .SetFontColor(bottleGreenish)
                .SetPaddingBottom(4);

            document.Add(hp1);


            // Introduction paragraph joined from three literals with no separator added by the
            // code.
            Paragraph p1 = new Paragraph($"These instructions are based on the latest version of Windplots, but should work equally with earlier versions. " +
                $"Data (Routes and Waypoints) can beloaded direct from the PC if recieved via email, or from a USB thumb drive." +
                $"If your plotter is different in general operation from thses instructions please contact Quaribex, or consult the operators manual.")
                .SetFont(PdfFontFactory.CreateFont("Helvetica"))
                 .SetFontSize(12);

            document.Add(p1);


            // Steps heading followed immediately by its numbered list.
            Paragraph hp3 = new Paragraph($"Loading Data from USB")
                .SetFont(PdfFontFactory.CreateFont("Helvetica-Bold"))
                .SetFontSize(14)
                .SetFontColor(bottleGreenish)
                .SetPaddingBottom(4);

            document.Add(hp3);

            // Six numbered steps; the chained SetFontSize calls act on the list and leave it at
            // 12pt.
            List inst = new List(ListNumberingType.DECIMAL);
            inst.Add("Copy files to formatted compatible USB thumb drive").SetFontSize(13);
            inst.Add("Open windplots and navigate to the marks - import.").SetFontSize(12);
            inst.Add("Press the soft key LOAD DATA FROM MEMORY CARD to show the LOAD DATA display.").SetFontSize(12);
            inst.Add("Press [UP] or [DOWN] to select item to load.").SetFontSize(12);
            inst.Add("Pressthe soft key EDIT to show the ON/OFF selection window.").SetFontSize(12);
            inst.Add("Press [UP] to select ON. Press the soft key ENTER or the [ENTER] key. If the memory card does not contain the item selected, the buzzer sounds and ON cannot be selected.").SetFontSize(12);
            document.Add(inst);

            // File Structure heading assigned through hp3.
            hp3 = new Paragraph($"File Structure")
               .SetFont(PdfFontFactory.CreateFont("Helvetica-Bold"))
               .SetFontSize(14)
               .SetFontColor(bottleGreenish)
               .SetPaddingBottom(4);

            document.Add(hp3);

            // Two-column table using the full width; cells wrap into a new row after every second
            // cell.
            Table fs = new Table(new float[] { 8, 20 })
                .UseAllAvailableWidth();

            // Header cells
            Cell headerCell1 = new Cell()
                .Add(new Paragraph("Directory").SetFontSize(12).SetFontColor(white)
                                               .SetHorizontalAlignment(HorizontalAlignment.CENTER)
                .SetBackgroundColor(bottleGreenish)
                .SetPadding(5));

            // The second header cell has the same styling chain as the first, applied to its inner
            // Paragraph.
            Cell headerCell2 = new Cell()
                .Add(new Paragraph("Description").SetHorizontalAlignment(HorizontalAlignment.CENTER)
                                                 .SetFontSize(12).SetFontColor(white)
                .SetBackgroundColor(bottleGreenish)
                .SetPadding(5));

            // Header cells take row one.
            fs.AddCell(headerCell1)
              .AddCell(headerCell2);


            // Data cells with adjusted font size
            fs.AddCell("Tracks").SetFontSize(10);
            // Description for the first data row, paired with the label cell added just before it.
            fs.AddCell("This contains boundaries and routes of items related to the project. The files have a name ending with _wpt.").SetFontSize(10);

            fs.AddCell("Waypoints").SetFontSize(10);
            // Second description; the two data rows hold four cells in total.
            fs.AddCell("Contains indivdual items related to the offshore project. The files have a name ending with _trk.").SetFontSize(10);
           
            // Add the table to the document
            document.Add(fs);

            // Returns the same Document instance.
            return document;
        }


        /// <summary>
        /// Information and instructions for loading Hayiang plotter file
        /// </summary>
        public static Document Haiyang(Document document)
        {
            // Colour values local to this call; only bottleGreenish and white appear in the
            // elements below.
            Color bottleGreenish = new DeviceRgb(60, 112, 148);
            Color mossGreenish = new DeviceRgb(120, 179, 207);
            Color wild = new DeviceRgb(0, 46, 61);
            Color yellowish = new DeviceRgb(249, 178, 51);
            Color white = new DeviceRgb(255, 255, 255);

            // 18pt bold title; the slash and spaces are plain text.
            Paragraph hp = new Paragraph($"SI-TEX / HAIYANG plotter Files")
                .SetFont(PdfFontFactory.CreateFont("Helvetica-Bold"))
                .SetFontSize(18)
                .SetFontColor(bottleGreenish)
                .SetPaddingBottom(4);

            document.Add(hp);


            Paragraph hp1 = new Paragraph($"Introduction")
                .SetFont(PdfFontFactory.CreateFont("Helvetica-Bold"))
                .SetFontSize(14)
                .SetFontColor(bottleGreenish)
                .SetPaddingBottom(4);

            document.Add(hp1);


            // Introduction pieces are concatenated as written; any spacing around sentence breaks
            // must come from the literals.
            Paragraph p1 = new Paragraph($"These instructions are based on the Si-Tex - Haiyang MRK format, and should work on most plotters derived from the Haiyang company. " +
                $"Marks can beloaded by using an SD - micro SD card.If your plotter is different in general operation from these instructions please contact Quaribex," +
                $" or consult the operators manual.")
                .SetFont(PdfFontFactory.CreateFont("Helvetica"))
                 .SetFontSize(12);

            document.Add(p1);


            // The parentheses and slashes in this heading are ordinary characters in a non-escaped
            // literal.
            Paragraph hp3 = new Paragraph($"Loading Data from SD - Micro SD (SVS-880 / 1010)")
                .SetFont(PdfFontFactory.CreateFont("Helvetica-Bold"))
                .SetFontSize(14)
                .SetFontColor(bottleGreenish)
                .SetPaddingBottom(4);

            document.Add(hp3);

            // Eight numbered steps, labelled 1 to 8 in the order they are added.
            List inst = new List(ListNumberingType.DECIMAL);
            inst.Add("Copy files to formatted compatible SD - Micro SD card").SetFontSize(13);
            inst.Add("on the plotter [MENU]->User data->Load User data").SetFontSize(12);
            // Each \\ in a regular C# literal is an escaped backslash, so the printed path shows
            // single backslashes.
            inst.Add("User data loads from the stored micro SD. If you need the user data, the stored micro SD must be inserted in the slot. (*User data is in ...\\HY\\User Data\\)").SetFontSize(12);
            inst.Add("Loading WPT.").SetFontSize(12);
            inst.Add("All of WPT in the micro SD show on the list, choose one of them and it will show.").SetFontSize(12);
            inst.Add("There are two ways to load WPT.").SetFontSize(12);
            // The [MENU] and [ENTER] brackets are literal text in the list item.
            inst.Add("First, showing the stored WPT as well as the existing on the screen. After loading the stored, you will see the window press [MENU].").SetFontSize(12);
            inst.Add("Second, showing only stored WPT. After loading the stored, press [ENTER].").SetFontSize(12);
            document.Add(inst);

            // File Structure heading, again through hp3.
            hp3 = new Paragraph($"File Structure")
               .SetFont(PdfFontFactory.CreateFont("Helvetica-Bold"))
               .SetFontSize(14)
               .SetFontColor(bottleGreenish)
               .SetPaddingBottom(4);

            document.Add(hp3);

            // Relative widths 8:20 filling the content width.
            Table fs = new Table(new float[] { 8, 20 })
                .UseAllAvailableWidth();

            // Header cells
            Cell headerCell1 = new Cell()
                .Add(new Paragraph("Directory").SetFontSize(12).SetFontColor(white)
                                               .SetHorizontalAlignment(HorizontalAlignment.CENTER)
                .SetBackgroundColor(bottleGreenish)
                .SetPadding(5));

            // Header paragraphs set 12pt explicitly, so the table-level size set later does not
            // change them.
            Cell headerCell2 = new Cell()
                .Add(new Paragraph("Description").SetHorizontalAlignment(HorizontalAlignment.CENTER)
                                                 .SetFontSize(12).SetFontColor(white)
                .SetBackgroundColor(bottleGreenish)
                .SetPadding(5));

            // The header cells fill the first row.
            fs.AddCell(headerCell1)
              .AddCell(headerCell2);


            // Data cells with adjusted font size
            fs.AddCell("mrk").SetFontSize(10);
            // With only two data cells, this table has one data row below the header.
            fs.AddCell("This contains waypoints of items related to the project. The files have a name ending with .mrk").SetFontSize(10);
        
            // Add the table to the document
            document.Add(fs);

            // Returns the Document with this section appended.
            return document;
        }


        /// <summary>
        /// Information and instructions for loading Sodena plotter file
        /// </summary>
        public static Document Sodena(Document document)
        {
            // Locally built palette; DeviceRgb(255, 255, 255) is white because each channel is at
            // its maximum.
            Color bottleGreenish = new DeviceRgb(60, 112, 148);
            Color mossGreenish = new DeviceRgb(120, 179, 207);
            Color wild = new DeviceRgb(0, 46, 61);
            Color yellowish = new DeviceRgb(249, 178, 51);
            Color white = new DeviceRgb(255, 255, 255);

            // 18pt bold title for this section.
            Paragraph hp = new Paragraph($"SODENA plotter Files")
                .SetFont(PdfFontFactory.CreateFont("Helvetica-Bold"))
                .SetFontSize(18)
                .SetFontColor(bottleGreenish)
                .SetPaddingBottom(4);

            document.Add(hp);


            Paragraph hp1 = new Paragraph($"Introduction")
                .SetFont(PdfFontFactory.CreateFont("Helvetica-Bold"))
                .SetFontSize(14)
                .SetFontColor(bottleGreenish)
                .SetPaddingBottom(4);

            document.Add(hp1);


            // Two literals joined directly; the second begins with a space, which keeps the words
            // apart.
            Paragraph p1 = new Paragraph($"Sodena based plotters like Turbowin, Fishingwin,Easywin and Solowin should all be able to install the plotterfiles" +
                $" included in this folder. The Folder name includes an 'R_' prefix which should be left on the file name as it is required by the Sodena software.")
                .SetFont(PdfFontFactory.CreateFont("Helvetica"))
                 .SetFontSize(12);

            document.Add(p1);


            // Heading for the four installation steps.
            Paragraph hp3 = new Paragraph($"Installing plotter files")
                .SetFont(PdfFontFactory.CreateFont("Helvetica-Bold"))
                .SetFontSize(14)
                .SetFontColor(bottleGreenish)
                .SetPaddingBottom(4);

            document.Add(hp3);

            // Four numbered steps; their list-level font size inherits from the last chained
            // SetFontSize call.
            List inst = new List(ListNumberingType.DECIMAL);
            inst.Add("Download the plotterfiles to a thumb drive or the desktop of the plotter computer").SetFontSize(13);
            // Within the path, \r\n inserts a carriage return and line feed into the item text,
            // and each \\ prints as one backslash.
            inst.Add("From the Windows operating system, copy the folder starting with 'R_' to the following location: C:\\Program \r\nFiles\\Sodena\\Turbowin.").SetFontSize(12);
            inst.Add("Next open the Sodena plotter and navigate to the Menu.").SetFontSize(12);
            // The single quotes around file_name are literal characters in the printed step.
            inst.Add("Next select secondary folders, and add R_'file_name'").SetFontSize(12);

            // The list is added after all four items are in it.
            document.Add(inst);

            // File Structure heading reusing hp3 after the earlier heading was added.
            hp3 = new Paragraph($"File Structure")
               .SetFont(PdfFontFactory.CreateFont("Helvetica-Bold"))
               .SetFontSize(14)
               .SetFontColor(bottleGreenish)
               .SetPaddingBottom(4);

            document.Add(hp3);

            // Relative widths 8:20, about 28.6% and 71.4% of the available width.
            Table fs = new Table(new float[] { 8, 20 })
                .UseAllAvailableWidth();

            // Header cells
            Cell headerCell1 = new Cell()
                .Add(new Paragraph("Directory").SetFontSize(12).SetFontColor(white)
                                               .SetHorizontalAlignment(HorizontalAlignment.CENTER)
                .SetBackgroundColor(bottleGreenish)
                .SetPadding(5));

            // Styling calls inside Add apply to the header Paragraph, not to the Cell.
            Cell headerCell2 = new Cell()
                .Add(new Paragraph("Description").SetHorizontalAlignment(HorizontalAlignment.CENTER)
                                                 .SetFontSize(12).SetFontColor(white)
                .SetBackgroundColor(bottleGreenish)
                .SetPadding(5));

            // Header row of two cells.
            fs.AddCell(headerCell1)
              .AddCell(headerCell2);


            // Data cells with adjusted font size
            fs.AddCell("R_{filename}").SetFontSize(10);
            // Pairs with the R_{filename} label cell above; that literal has no $ prefix, so its
            // braces print as written instead of being filled in.
            fs.AddCell("This directory contains the files for marks, lines and boundary areas.").SetFontSize(10);
     
            // Add the table to the document
            document.Add(fs);

            // Returns the caller's Document after the one-row table is added.
            return document;
        }


        #endregion

    }
}
