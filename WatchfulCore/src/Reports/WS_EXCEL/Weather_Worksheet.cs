/*
 * Writes SpreadsheetML through a caller-supplied XmlWriter: three named cell styles, then a
 * worksheet holding a title row and a column-label row, with no data rows beneath. WeatherReport
 * is the only entry point. It emits the styles, ends whatever element the caller had open when it
 * was called, and then writes and closes the worksheet, so on return the writer sits one level
 * shallower than on entry. The StyleID attributes in the worksheets of this namespace name the
 * style IDs TableHeader, columnLine and baseLine, so those styles must be written into the same
 * workbook.
 */
namespace WatchfulCore.Reports.WS_EXCEL
{
    using System.Xml;

    /// <summary>
    /// Holds no fields. Every member is static and acts only on the writer and namespace string it
    /// is handed, so nothing carries over between calls.
    /// </summary>
    public class Weather_Worksheet
    {
        #region Public Methods and Operators

        /// <summary>
        /// The weather report.
        /// </summary>
        /// <param name="writer">
        /// The writer.
        /// </param>
        /// <param name="urn_ss">
        /// The urn_ss.
        /// </param>
        /// <returns>
        /// The <see cref="XmlWriter"/>.
        /// </returns>
        public static XmlWriter WeatherReport(XmlWriter writer, string urn_ss)
        {
            // Each of the three style writers opens one Style element and closes it again before
            // returning. The writer depth is therefore unchanged across these calls, and only
            // their IDs matter to the cells that reference them.
            TableHeader(writer, urn_ss);

            ColumnStyle(writer, urn_ss);
            BaseStyle(writer, urn_ss);
            // Ends the element that was open when WeatherReport was entered, and the styles above
            // sit inside it. If the caller had nothing open, XmlWriter throws
            // InvalidOperationException here, and the caller must not close that element again
            // after this call.
            writer.WriteEndElement();

            // Written after the styles' parent is closed, so the worksheet becomes a sibling of
            // that element rather than its child. Every StyleID inside refers to one of the three
            // IDs above.
            TableOne(writer, urn_ss);
            // TableOne closes only its last Row and the Table, leaving the Worksheet open, and
            // this call ends it. Dropping either end call here would leave the next content nested
            // in the wrong element.
            writer.WriteEndElement();

            // Returns the same writer that was passed in. Nothing is flushed or closed here.
            return writer;
        }

        #endregion

        #region Methods

        /// <summary>
        /// The table header.
        /// </summary>
        /// <param name="writer">
        /// The writer.
        /// </param>
        /// <param name="urn_ss">
        /// The urn_ss.
        /// </param>
        /// <returns>
        /// The <see cref="XmlWriter"/>.
        /// </returns>
        private static XmlWriter TableHeader(XmlWriter writer, string urn_ss)
        {
            // Every attribute, including the ID, is written with the ss prefix and the given
            // namespace string. StyleID matches by this exact text, so the ID TableHeader must
            // stay identical to the value on the title cells.
            writer.WriteStartElement("Style", urn_ss);
            writer.WriteAttributeString("ss", "ID", urn_ss, "TableHeader");

            // Interior, Alignment and Font are each opened and closed before the next starts, so
            // they end up as siblings inside Style.
            writer.WriteStartElement("Interior", urn_ss);
            writer.WriteAttributeString("ss", "Color", urn_ss, "#BDC0BF");
            writer.WriteAttributeString("ss", "Pattern", urn_ss, "Solid");
            writer.WriteEndElement();

            writer.WriteStartElement("Alignment", urn_ss);
            writer.WriteAttributeString("ss", "Horizontal", urn_ss, "Center");
            writer.WriteAttributeString("ss", "Vertical", urn_ss, "Center");
            writer.WriteEndElement();

            writer.WriteStartElement("Font", urn_ss);
            writer.WriteAttributeString("ss", "FontName", urn_ss, "Arial");
            // The title text is 16 point and bold. By comparison, columnLine uses 12 point bold
            // and baseLine uses 10 point with Bold 0.
            writer.WriteAttributeString("ss", "Size", urn_ss, "16");
            writer.WriteAttributeString("ss", "Bold", urn_ss, "1");
            writer.WriteEndElement();

            // Borders gets four Border children, one per edge, each opened and closed in turn. All
            // four use the same color, the Continuous line style and weight 1, so cells with this
            // style are boxed on all sides.
            writer.WriteStartElement("Borders", urn_ss);
            writer.WriteStartElement("Border", urn_ss);
            writer.WriteAttributeString("ss", "Position", urn_ss, "Left");
            writer.WriteAttributeString("ss", "Color", urn_ss, "#000000");
            writer.WriteAttributeString("ss", "LineStyle", urn_ss, "Continuous");
            writer.WriteAttributeString("ss", "Weight", urn_ss, "1");
            writer.WriteEndElement();
            writer.WriteStartElement("Border", urn_ss);
            writer.WriteAttributeString("ss", "Position", urn_ss, "Right");
            writer.WriteAttributeString("ss", "Color", urn_ss, "#000000");
            writer.WriteAttributeString("ss", "LineStyle", urn_ss, "Continuous");
            writer.WriteAttributeString("ss", "Weight", urn_ss, "1");
            writer.WriteEndElement();
            writer.WriteStartElement("Border", urn_ss);
            writer.WriteAttributeString("ss", "Position", urn_ss, "Top");
            writer.WriteAttributeString("ss", "Color", urn_ss, "#000000");
            writer.WriteAttributeString("ss", "LineStyle", urn_ss, "Continuous");
            writer.WriteAttributeString("ss", "Weight", urn_ss, "1");
            writer.WriteEndElement();
            writer.WriteStartElement("Border", urn_ss);
            writer.WriteAttributeString("ss", "Position", urn_ss, "Bottom");
            writer.WriteAttributeString("ss", "Color", urn_ss, "#000000");
            writer.WriteAttributeString("ss", "LineStyle", urn_ss, "Continuous");
            writer.WriteAttributeString("ss", "Weight", urn_ss, "1");
            writer.WriteEndElement();

            // The first end closes Borders and the second closes Style. Both are needed to return
            // the writer to the depth it had on entry, which WeatherReport relies on when it ends
            // the caller's element next.
            writer.WriteEndElement();
            writer.WriteEndElement();

            return writer;
        }

        /// <summary>
        /// The column style.
        /// </summary>
        /// <param name="writer">
        /// The writer.
        /// </param>
        /// <param name="urn_ss">
        /// The urn_ss.
        /// </param>
        /// <returns>
        /// The <see cref="XmlWriter"/>.
        /// </returns>
        private static XmlWriter ColumnStyle(XmlWriter writer, string urn_ss)
        {
            // The header-row style columnLine has the same structure and borders as TableHeader.
            // It differs only in the Interior color and a 12-point font.
            writer.WriteStartElement("Style", urn_ss);
            writer.WriteAttributeString("ss", "ID", urn_ss, "columnLine");

            writer.WriteStartElement("Interior", urn_ss);
            writer.WriteAttributeString("ss", "Color", urn_ss, "#DBDBDB");
            writer.WriteAttributeString("ss", "Pattern", urn_ss, "Solid");
            writer.WriteEndElement();

            writer.WriteStartElement("Alignment", urn_ss);
            writer.WriteAttributeString("ss", "Horizontal", urn_ss, "Center");
            writer.WriteAttributeString("ss", "Vertical", urn_ss, "Center");
            writer.WriteEndElement();

            writer.WriteStartElement("Font", urn_ss);
            writer.WriteAttributeString("ss", "FontName", urn_ss, "Arial");
            writer.WriteAttributeString("ss", "Size", urn_ss, "12");
            writer.WriteAttributeString("ss", "Bold", urn_ss, "1");
            writer.WriteEndElement();

            writer.WriteStartElement("Borders", urn_ss);
            writer.WriteStartElement("Border", urn_ss);
            writer.WriteAttributeString("ss", "Position", urn_ss, "Left");
            writer.WriteAttributeString("ss", "Color", urn_ss, "#000000");
            writer.WriteAttributeString("ss", "LineStyle", urn_ss, "Continuous");
            writer.WriteAttributeString("ss", "Weight", urn_ss, "1");
            writer.WriteEndElement();
            writer.WriteStartElement("Border", urn_ss);
            writer.WriteAttributeString("ss", "Position", urn_ss, "Right");
            writer.WriteAttributeString("ss", "Color", urn_ss, "#000000");
            writer.WriteAttributeString("ss", "LineStyle", urn_ss, "Continuous");
            writer.WriteAttributeString("ss", "Weight", urn_ss, "1");
            writer.WriteEndElement();
            writer.WriteStartElement("Border", urn_ss);
            writer.WriteAttributeString("ss", "Position", urn_ss, "Top");
            writer.WriteAttributeString("ss", "Color", urn_ss, "#000000");
            writer.WriteAttributeString("ss", "LineStyle", urn_ss, "Continuous");
            writer.WriteAttributeString("ss", "Weight", urn_ss, "1");
            writer.WriteEndElement();
            writer.WriteStartElement("Border", urn_ss);
            writer.WriteAttributeString("ss", "Position", urn_ss, "Bottom");
            writer.WriteAttributeString("ss", "Color", urn_ss, "#000000");
            writer.WriteAttributeString("ss", "LineStyle", urn_ss, "Continuous");
            writer.WriteAttributeString("ss", "Weight", urn_ss, "1");
            writer.WriteEndElement();

            writer.WriteEndElement();
            writer.WriteEndElement();

            return writer;
        }

        /// <summary>
        /// The base style.
        /// </summary>
        /// <param name="writer">
        /// The writer.
        /// </param>
        /// <param name="urn_ss">
        /// The urn_ss.
        /// </param>
        /// <returns>
        /// The <see cref="XmlWriter"/>.
        /// </returns>
        private static XmlWriter BaseStyle(XmlWriter writer, string urn_ss)
        {
            // The body style baseLine is used by the per-record cells of the logging worksheet. It
            // is left-aligned horizontally where the two header styles center, and it uses a
            // 10-point regular font.
            writer.WriteStartElement("Style", urn_ss);
            writer.WriteAttributeString("ss", "ID", urn_ss, "baseLine");

            writer.WriteStartElement("Interior", urn_ss);
            writer.WriteAttributeString("ss", "Color", urn_ss, "#FFFFFF");
            writer.WriteAttributeString("ss", "Pattern", urn_ss, "Solid");
            writer.WriteEndElement();

            writer.WriteStartElement("Alignment", urn_ss);
            writer.WriteAttributeString("ss", "Horizontal", urn_ss, "Left");
            writer.WriteAttributeString("ss", "Vertical", urn_ss, "Center");
            writer.WriteEndElement();

            writer.WriteStartElement("Font", urn_ss);
            writer.WriteAttributeString("ss", "FontName", urn_ss, "Arial");
            writer.WriteAttributeString("ss", "Size", urn_ss, "10");
            writer.WriteAttributeString("ss", "Bold", urn_ss, "0");
            writer.WriteEndElement();

            writer.WriteStartElement("Borders", urn_ss);
            writer.WriteStartElement("Border", urn_ss);
            writer.WriteAttributeString("ss", "Position", urn_ss, "Left");
            writer.WriteAttributeString("ss", "Color", urn_ss, "#000000");
            writer.WriteAttributeString("ss", "LineStyle", urn_ss, "Continuous");
            writer.WriteAttributeString("ss", "Weight", urn_ss, "1");
            writer.WriteEndElement();
            writer.WriteStartElement("Border", urn_ss);
            writer.WriteAttributeString("ss", "Position", urn_ss, "Right");
            writer.WriteAttributeString("ss", "Color", urn_ss, "#000000");
            writer.WriteAttributeString("ss", "LineStyle", urn_ss, "Continuous");
            writer.WriteAttributeString("ss", "Weight", urn_ss, "1");
            writer.WriteEndElement();
            writer.WriteStartElement("Border", urn_ss);
            writer.WriteAttributeString("ss", "Position", urn_ss, "Top");
            writer.WriteAttributeString("ss", "Color", urn_ss, "#000000");
            writer.WriteAttributeString("ss", "LineStyle", urn_ss, "Continuous");
            writer.WriteAttributeString("ss", "Weight", urn_ss, "1");
            writer.WriteEndElement();
            writer.WriteStartElement("Border", urn_ss);
            writer.WriteAttributeString("ss", "Position", urn_ss, "Bottom");
            writer.WriteAttributeString("ss", "Color", urn_ss, "#000000");
            writer.WriteAttributeString("ss", "LineStyle", urn_ss, "Continuous");
            writer.WriteAttributeString("ss", "Weight", urn_ss, "1");
            writer.WriteEndElement();

            writer.WriteEndElement();
            writer.WriteEndElement();

            return writer;
        }

        /// <summary>
        /// The table one.
        /// </summary>
        /// <param name="writer">
        /// The writer.
        /// </param>
        /// <param name="urn_ss">
        /// The urn_ss.
        /// </param>
        /// <returns>
        /// The <see cref="XmlWriter"/>.
        /// </returns>
        private static XmlWriter TableOne(XmlWriter writer, string urn_ss)
        {
            // Unlike the nested elements, Worksheet is started with an explicit ss prefix. It
            // stays open when this method returns, and WeatherReport closes it.
            writer.WriteStartElement("ss", "Worksheet", urn_ss);
            // This becomes the sheet's tab name. The logging worksheet uses a different name,
            // since sheet names within one workbook must differ.
            writer.WriteAttributeString("ss", "Name", urn_ss, "Weather Reports");

            writer.WriteStartElement("Table", urn_ss);

            // Eight Column elements set widths from left to right. The Nth width applies to the
            // Nth cell of each row, so the labels below line up with them in order: 120 for Date,
            // 200 for Wind Strength, and so on through 110 for Longitude.
            writer.WriteStartElement("Column", urn_ss);
            writer.WriteAttributeString("ss", "Width", urn_ss, "120");
            writer.WriteEndElement();

            writer.WriteStartElement("Column", urn_ss);
            writer.WriteAttributeString("ss", "Width", urn_ss, "200");
            writer.WriteEndElement();

            writer.WriteStartElement("Column", urn_ss);
            writer.WriteAttributeString("ss", "Width", urn_ss, "150");
            writer.WriteEndElement();

            writer.WriteStartElement("Column", urn_ss);
            writer.WriteAttributeString("ss", "Width", urn_ss, "100");
            writer.WriteEndElement();

            writer.WriteStartElement("Column", urn_ss);
            writer.WriteAttributeString("ss", "Width", urn_ss, "70");
            writer.WriteEndElement();

            writer.WriteStartElement("Column", urn_ss);
            writer.WriteAttributeString("ss", "Width", urn_ss, "220");
            writer.WriteEndElement();

            writer.WriteStartElement("Column", urn_ss);
            writer.WriteAttributeString("ss", "Width", urn_ss, "110");
            writer.WriteEndElement();

            writer.WriteStartElement("Column", urn_ss);
            writer.WriteAttributeString("ss", "Width", urn_ss, "110");
            writer.WriteEndElement();

            // The title row is 45 high, with a single cell styled TableHeader spanning the whole
            // table.
            writer.WriteStartElement("Row", urn_ss);
            writer.WriteAttributeString("ss", "Height", urn_ss, "45");
            writer.WriteStartElement("Cell", urn_ss);
            // MergeAcross counts extra columns to the right, so 7 joins this cell with seven more
            // for eight in total, matching the eight Column elements. Adding or removing a column
            // means changing this value too.
            writer.WriteAttributeString("ss", "MergeAcross", urn_ss, "7");
            writer.WriteAttributeString("ss", "StyleID", urn_ss, "TableHeader");
            writer.WriteStartElement("Data", urn_ss);
            // Every Data element in this sheet is typed String, so the title and the labels are
            // stored as text.
            writer.WriteAttributeString("ss", "Type", urn_ss, "String");
            writer.WriteString("Weather Report(UTC)");
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteEndElement();

            // The column-label row is 32 high, with one columnLine cell per column in the same
            // order as the widths above: Date, Wind Strength, Wind Direction, Sea State, Swell,
            // Visibility, Latitude, Longitude.
            writer.WriteStartElement("Row", urn_ss);
            writer.WriteAttributeString("ss", "Height", urn_ss, "32");
            writer.WriteStartElement("Cell", urn_ss);
            writer.WriteAttributeString("ss", "StyleID", urn_ss, "columnLine");
            writer.WriteStartElement("Data", urn_ss);
            writer.WriteAttributeString("ss", "Type", urn_ss, "String");
            writer.WriteString("Date");
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteStartElement("Cell", urn_ss);
            writer.WriteAttributeString("ss", "StyleID", urn_ss, "columnLine");
            writer.WriteStartElement("Data", urn_ss);
            writer.WriteAttributeString("ss", "Type", urn_ss, "String");
            writer.WriteString("Wind Strength");
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteStartElement("Cell", urn_ss);
            writer.WriteAttributeString("ss", "StyleID", urn_ss, "columnLine");
            writer.WriteStartElement("Data", urn_ss);
            writer.WriteAttributeString("ss", "Type", urn_ss, "String");
            writer.WriteString("Wind Direction");
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteStartElement("Cell", urn_ss);
            writer.WriteAttributeString("ss", "StyleID", urn_ss, "columnLine");
            writer.WriteStartElement("Data", urn_ss);
            writer.WriteAttributeString("ss", "Type", urn_ss, "String");
            writer.WriteString("Sea State");
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteStartElement("Cell", urn_ss);
            writer.WriteAttributeString("ss", "StyleID", urn_ss, "columnLine");
            writer.WriteStartElement("Data", urn_ss);
            writer.WriteAttributeString("ss", "Type", urn_ss, "String");
            writer.WriteString("Swell");
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteStartElement("Cell", urn_ss);
            writer.WriteAttributeString("ss", "StyleID", urn_ss, "columnLine");
            writer.WriteStartElement("Data", urn_ss);
            writer.WriteAttributeString("ss", "Type", urn_ss, "String");
            writer.WriteString("Visibility");
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteStartElement("Cell", urn_ss);
            writer.WriteAttributeString("ss", "StyleID", urn_ss, "columnLine");
            writer.WriteStartElement("Data", urn_ss);
            writer.WriteAttributeString("ss", "Type", urn_ss, "String");
            writer.WriteString("Latitude");
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteStartElement("Cell", urn_ss);
            writer.WriteAttributeString("ss", "StyleID", urn_ss, "columnLine");
            writer.WriteStartElement("Data", urn_ss);
            writer.WriteAttributeString("ss", "Type", urn_ss, "String");
            writer.WriteString("Longitude");
            writer.WriteEndElement();
            writer.WriteEndElement();
            // Ends the label row. No data rows follow, so the sheet holds only the title and the
            // labels.
            writer.WriteEndElement();
            // Ends Table only. The Worksheet element is still open here and is closed by
            // WeatherReport after this returns.
            writer.WriteEndElement();

            // Returns the writer it was given, and WeatherReport does not use this value.
            return writer;
        }
        #endregion
    }
}
