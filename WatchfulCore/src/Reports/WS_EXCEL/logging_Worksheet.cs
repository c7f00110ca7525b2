/*
 * Writes one SpreadsheetML worksheet of logged vessel records through a caller-supplied XmlWriter:
 * a merged title row, a row of thirteen column labels, then one row per LoggedVessel in list
 * order. Every cell holds String data and takes its look from the TableHeader, columnLine and
 * baseLine styles, none of which is defined here. Those are the IDs Weather_Worksheet writes, so
 * its styles need to be in the same workbook. Most cells copy a single field, but one builds a
 * sentence from many fields, and its wording depends on TcpaToAsset.
 */
namespace WatchfulCore.Reports.WS_EXCEL
{
    using System.Collections.Generic;
    using System.Xml;

    using WatchfulModels;
    using WatchfulModels.Enums;
    using WatchfulModels.Utilities;


    public class logging_Worksheet
    {
        #region Public Methods and Operators

        /// <summary>
        /// Unlike WeatherReport, this closes no element of the caller's. TableOne leaves only the
        /// Worksheet open and the end call below closes it, so the writer returns at its entry
        /// depth and the caller can write further content as siblings.
        /// </summary>
        public static XmlWriter LoggingReport(XmlWriter writer, string urn_ss, List<LoggedVessel> loggedVessels)
        {
            TableOne(writer, urn_ss, loggedVessels);
            // Ends the Worksheet that TableOne started and left open.
            writer.WriteEndElement();
            return writer;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Writes the worksheet in three parts: column widths, the two fixed rows, then the record
        /// rows. Cells carry no index attribute, so the Nth cell of every row falls in the Nth
        /// column. The labels, the widths and the cells written per record must keep the same order
        /// and the same count of thirteen.
        /// </summary>
        private static XmlWriter TableOne(XmlWriter writer, string urn_ss, List<LoggedVessel> loggedVessels)
        {
            // Started with an explicit ss prefix and still open when this method returns.
            // LoggingReport closes it.
            writer.WriteStartElement("ss", "Worksheet", urn_ss);
            writer.WriteAttributeString("ss", "Name", urn_ss, "Logging Reports");

            writer.WriteStartElement("Table", urn_ss);

            // Thirteen widths, left to right, one per label: 40 for Date, 120 each for Time
            // through IMO, 250 for Vessel Type, 120 each for Flag and CPA, and 60 for HDG. The
            // rest are 120 for Contact Vessel, 350 for Action Required (which receives the long
            // sentence), 120 for Vessel Position and 90 for SOG.
            writer.WriteStartElement("Column", urn_ss);
            writer.WriteAttributeString("ss", "Width", urn_ss, "40");
            writer.WriteEndElement();

            writer.WriteStartElement("Column", urn_ss);
            writer.WriteAttributeString("ss", "Width", urn_ss, "120");
            writer.WriteEndElement();

            writer.WriteStartElement("Column", urn_ss);
            writer.WriteAttributeString("ss", "Width", urn_ss, "120");
            writer.WriteEndElement();

            writer.WriteStartElement("Column", urn_ss);
            writer.WriteAttributeString("ss", "Width", urn_ss, "120");
            writer.WriteEndElement();

            writer.WriteStartElement("Column", urn_ss);
            writer.WriteAttributeString("ss", "Width", urn_ss, "120");
            writer.WriteEndElement();

            writer.WriteStartElement("Column", urn_ss);
            writer.WriteAttributeString("ss", "Width", urn_ss, "250");
            writer.WriteEndElement();

            writer.WriteStartElement("Column", urn_ss);
            writer.WriteAttributeString("ss", "Width", urn_ss, "120");
            writer.WriteEndElement();

            writer.WriteStartElement("Column", urn_ss);
            writer.WriteAttributeString("ss", "Width", urn_ss, "120");
            writer.WriteEndElement();

            writer.WriteStartElement("Column", urn_ss);
            writer.WriteAttributeString("ss", "Width", urn_ss, "60");
            writer.WriteEndElement();

            writer.WriteStartElement("Column", urn_ss);
            writer.WriteAttributeString("ss", "Width", urn_ss, "120");
            writer.WriteEndElement();

            writer.WriteStartElement("Column", urn_ss);
            writer.WriteAttributeString("ss", "Width", urn_ss, "350");
            writer.WriteEndElement();

            writer.WriteStartElement("Column", urn_ss);
            writer.WriteAttributeString("ss", "Width", urn_ss, "120");
            writer.WriteEndElement();

            writer.WriteStartElement("Column", urn_ss);
            writer.WriteAttributeString("ss", "Width", urn_ss, "90");
            writer.WriteEndElement();

            writer.WriteStartElement("Row", urn_ss);
            writer.WriteAttributeString("ss", "Height", urn_ss, "45");
            writer.WriteStartElement("Cell", urn_ss);
            // MergeAcross 12 joins this cell with the twelve to its right, spanning all thirteen
            // columns. It has to change whenever a column is added or removed.
            writer.WriteAttributeString("ss", "MergeAcross", urn_ss, "12");
            writer.WriteAttributeString("ss", "StyleID", urn_ss, "TableHeader");
            writer.WriteStartElement("Data", urn_ss);
            writer.WriteAttributeString("ss", "Type", urn_ss, "String");
            writer.WriteString("Logging Reports(UTC)");
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteEndElement();

            // The label row is 32 high, with thirteen columnLine cells in the order the widths
            // were declared.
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
            writer.WriteString("Time");
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteStartElement("Cell", urn_ss);
            writer.WriteAttributeString("ss", "StyleID", urn_ss, "columnLine");
            writer.WriteStartElement("Data", urn_ss);
            writer.WriteAttributeString("ss", "Type", urn_ss, "String");
            writer.WriteString("Vessel Name");
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteStartElement("Cell", urn_ss);
            writer.WriteAttributeString("ss", "StyleID", urn_ss, "columnLine");
            writer.WriteStartElement("Data", urn_ss);
            writer.WriteAttributeString("ss", "Type", urn_ss, "String");
            writer.WriteString("Call sign");
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteStartElement("Cell", urn_ss);
            writer.WriteAttributeString("ss", "StyleID", urn_ss, "columnLine");
            writer.WriteStartElement("Data", urn_ss);
            writer.WriteAttributeString("ss", "Type", urn_ss, "String");
            writer.WriteString("IMO");
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteStartElement("Cell", urn_ss);
            writer.WriteAttributeString("ss", "StyleID", urn_ss, "columnLine");
            writer.WriteStartElement("Data", urn_ss);
            writer.WriteAttributeString("ss", "Type", urn_ss, "String");
            writer.WriteString("Vessel Type");
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteStartElement("Cell", urn_ss);
            writer.WriteAttributeString("ss", "StyleID", urn_ss, "columnLine");
            writer.WriteStartElement("Data", urn_ss);
            writer.WriteAttributeString("ss", "Type", urn_ss, "String");
            writer.WriteString("Flag");
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteStartElement("Cell", urn_ss);
            writer.WriteAttributeString("ss", "StyleID", urn_ss, "columnLine");
            writer.WriteStartElement("Data", urn_ss);
            writer.WriteAttributeString("ss", "Type", urn_ss, "String");
            writer.WriteString("CPA (Nm)");
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteStartElement("Cell", urn_ss);
            writer.WriteAttributeString("ss", "StyleID", urn_ss, "columnLine");
            writer.WriteStartElement("Data", urn_ss);
            writer.WriteAttributeString("ss", "Type", urn_ss, "String");
            writer.WriteString("HDG (°)");
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteStartElement("Cell", urn_ss);
            writer.WriteAttributeString("ss", "StyleID", urn_ss, "columnLine");
            writer.WriteStartElement("Data", urn_ss);
            writer.WriteAttributeString("ss", "Type", urn_ss, "String");
            writer.WriteString("Contact Vessel");
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteStartElement("Cell", urn_ss);
            writer.WriteAttributeString("ss", "StyleID", urn_ss, "columnLine");
            writer.WriteStartElement("Data", urn_ss);
            writer.WriteAttributeString("ss", "Type", urn_ss, "String");
            writer.WriteString("Action Required");
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteStartElement("Cell", urn_ss);
            writer.WriteAttributeString("ss", "StyleID", urn_ss, "columnLine");
            writer.WriteStartElement("Data", urn_ss);
            writer.WriteAttributeString("ss", "Type", urn_ss, "String");
            writer.WriteString("Vessel Position");
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteStartElement("Cell", urn_ss);
            writer.WriteAttributeString("ss", "StyleID", urn_ss, "columnLine");
            writer.WriteStartElement("Data", urn_ss);
            writer.WriteAttributeString("ss", "Type", urn_ss, "String");
            writer.WriteString("SOG (Kn)");
            writer.WriteEndElement();
            writer.WriteEndElement();
            // Ends the label row. Everything after this is driven by the list.
            writer.WriteEndElement();

            // Writes one row per record, in list order. An empty list gives a sheet with only the
            // title and label rows. A null list throws NullReferenceException here, after those
            // two rows have already gone to the writer.
            foreach (var logging in loggedVessels)
            {
                writer.WriteStartElement("Row", urn_ss);
                // Record rows are 15 high, and each of their cells uses baseLine.
                writer.WriteAttributeString("ss", "Height", urn_ss, "15");
                writer.WriteStartElement("Cell", urn_ss);
                writer.WriteAttributeString("ss", "StyleID", urn_ss, "baseLine");
                writer.WriteStartElement("Data", urn_ss);
                writer.WriteAttributeString("ss", "Type", urn_ss, "String");
                // Writes the day and month only, two digits each, and drops the year. In a custom
                // format the / is the current culture's date separator, not a fixed slash. The
                // value is formatted as stored, with no time-zone conversion here.
                writer.WriteString(logging.DateTime.ToString("dd/MM"));
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteStartElement("Cell", urn_ss);
                writer.WriteAttributeString("ss", "StyleID", urn_ss, "baseLine");
                writer.WriteStartElement("Data", urn_ss);
                writer.WriteAttributeString("ss", "Type", urn_ss, "String");
                // Writes 24-hour hours and minutes from the same value, so 9:05 in the evening
                // prints as 21:05. Seconds are dropped.
                writer.WriteString(logging.DateTime.ToString("HH:mm"));
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteStartElement("Cell", urn_ss);
                writer.WriteAttributeString("ss", "StyleID", urn_ss, "baseLine");
                writer.WriteStartElement("Data", urn_ss);
                writer.WriteAttributeString("ss", "Type", urn_ss, "String");
                writer.WriteString(logging.Name);
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteStartElement("Cell", urn_ss);
                writer.WriteAttributeString("ss", "StyleID", urn_ss, "baseLine");
                writer.WriteStartElement("Data", urn_ss);
                writer.WriteAttributeString("ss", "Type", urn_ss, "String");
                // Call sign and IMO receive a fixed dash placeholder, as does Contact Vessel
                // further on. No record field feeds these three columns.
                writer.WriteString(" - ");
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteStartElement("Cell", urn_ss);
                writer.WriteAttributeString("ss", "StyleID", urn_ss, "baseLine");
                writer.WriteStartElement("Data", urn_ss);
                writer.WriteAttributeString("ss", "Type", urn_ss, "String");
                writer.WriteString(" - ");
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteStartElement("Cell", urn_ss);
                writer.WriteAttributeString("ss", "StyleID", urn_ss, "baseLine");
                writer.WriteStartElement("Data", urn_ss);
                writer.WriteAttributeString("ss", "Type", urn_ss, "String");
                // Vessel Type uses ToString(), while the sentence below uses GetDescription() on
                // the same value, so the two can read differently.
                writer.WriteString(logging.TypeOfVessel.ToString());
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteStartElement("Cell", urn_ss);
                writer.WriteAttributeString("ss", "StyleID", urn_ss, "baseLine");
                writer.WriteStartElement("Data", urn_ss);
                writer.WriteAttributeString("ss", "Type", urn_ss, "String");
                // By position this is the seventh cell, so MMSI lands under the Flag label. The
                // CPA cell and then TargetCourseOverGround under HDG follow.
                writer.WriteString(logging.MMSI.ToString());
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteStartElement("Cell", urn_ss);
                writer.WriteAttributeString("ss", "StyleID", urn_ss, "baseLine");
                writer.WriteStartElement("Data", urn_ss);
                writer.WriteAttributeString("ss", "Type", urn_ss, "String");
                // Numbers here go through parameterless ToString(), which follows the current
                // culture. The decimal separator therefore depends on the machine that builds the
                // report.
                writer.WriteString(logging.CpaToAsset.ToString());
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteStartElement("Cell", urn_ss);
                writer.WriteAttributeString("ss", "StyleID", urn_ss, "baseLine");
                writer.WriteStartElement("Data", urn_ss);
                writer.WriteAttributeString("ss", "Type", urn_ss, "String");
                writer.WriteString(logging.TargetCourseOverGround.ToString());
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteStartElement("Cell", urn_ss);
                writer.WriteAttributeString("ss", "StyleID", urn_ss, "baseLine");
                writer.WriteStartElement("Data", urn_ss);
                writer.WriteAttributeString("ss", "Type", urn_ss, "String");
                writer.WriteString(" - ");
                writer.WriteEndElement(); writer.WriteEndElement();
                // The default sentence, used when TcpaToAsset holds a real TCPA, has these parts
                // in order: type via GetDescription() and the name. Then come the target position
                // (the first item of each DecimalDegreesToDegreesDecimalMinutes result), course,
                // speed, distance, TCPA in minutes and the record's own Description. The two
                // checks below may replace it wholesale, but position, course, speed and the
                // closing Description appear in all three wordings.
                var description = $"{logging.TypeOfVessel.GetDescription()}, {logging.Name}, in position {Geographic.DecimalDegreesToDegreesDecimalMinutes(logging.Latitude, LatOrLon.Lat).Item1} - {Geographic.DecimalDegreesToDegreesDecimalMinutes(logging.Longitude, LatOrLon.Lon).Item1}, with a course of {logging.TargetCourseOverGround}°, and a speed of {logging.TargetSpeedOverGround}kts, The target was {logging.DistanceToAsset.ToString()} nautical miles from the asset with its closest point in {logging.TcpaToAsset} minutes, {logging.Description})";
                // A value of -1 selects the moving-away wording, which keeps the distance but
                // drops the minutes. A TCPA of -1 therefore never prints as "closest point in -1
                // minutes".
                if (logging.TcpaToAsset == -1)
                {
                    description = $"{logging.TypeOfVessel.GetDescription()}, {logging.Name}, in position {Geographic.DecimalDegreesToDegreesDecimalMinutes(logging.Latitude, LatOrLon.Lat).Item1} - {Geographic.DecimalDegreesToDegreesDecimalMinutes(logging.Longitude, LatOrLon.Lon).Item1}, with a course of {logging.TargetCourseOverGround}°, and a speed of {logging.TargetSpeedOverGround}kts, The target was {logging.DistanceToAsset.ToString()} nautical miles from the asset and moving away, {logging.Description})";
                }

                // A value of -2 selects the no-movement wording, which drops both distance and
                // minutes. The two values are mutually exclusive, so at most one override applies.
                // Any other value, including other negatives, keeps the default, so -3 prints as
                // "closest point in -3 minutes".
                if (logging.TcpaToAsset == -2)
                {
                    description = $"{logging.TypeOfVessel.GetDescription()}, {logging.Name}, in position {Geographic.DecimalDegreesToDegreesDecimalMinutes(logging.Latitude, LatOrLon.Lat).Item1} - {Geographic.DecimalDegreesToDegreesDecimalMinutes(logging.Longitude, LatOrLon.Lon).Item1}, with a course of {logging.TargetCourseOverGround}°, and a speed of {logging.TargetSpeedOverGround}kts, The target CPA was not calculated due to lack of movement, {logging.Description})";
                }

                writer.WriteStartElement("Cell", urn_ss);
                writer.WriteAttributeString("ss", "StyleID", urn_ss, "baseLine");
                writer.WriteStartElement("Data", urn_ss);
                writer.WriteAttributeString("ss", "Type", urn_ss, "String");
                // The built sentence goes in the eleventh cell, under Action Required.
                writer.WriteString(description);
                writer.WriteEndElement();
                writer.WriteEndElement();

                // Built from OwnLatitude and OwnLongitude, not the target's Latitude and
                // Longitude, in the same "lat - lon" form as the sentence. It fills the Vessel
                // Position column.
                var positionOwn = $"{Geographic.DecimalDegreesToDegreesDecimalMinutes(logging.OwnLatitude, LatOrLon.Lat).Item1} - {Geographic.DecimalDegreesToDegreesDecimalMinutes(logging.OwnLongitude, LatOrLon.Lon).Item1}";
                writer.WriteStartElement("Cell", urn_ss);
                writer.WriteAttributeString("ss", "StyleID", urn_ss, "baseLine");
                writer.WriteStartElement("Data", urn_ss);
                writer.WriteAttributeString("ss", "Type", urn_ss, "String");
                writer.WriteString(positionOwn);
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteStartElement("Cell", urn_ss);
                writer.WriteAttributeString("ss", "StyleID", urn_ss, "baseLine");
                writer.WriteStartElement("Data", urn_ss);
                writer.WriteAttributeString("ss", "Type", urn_ss, "String");
                // OwnSpeedOverGround, an Own value rather than a Target one, fills the last
                // column, SOG.
                writer.WriteString(logging.OwnSpeedOverGround.ToString());
                writer.WriteEndElement();
                writer.WriteEndElement();
                // Ends this record's row. Each of the thirteen Cell elements above is closed
                // before the next opens.
                writer.WriteEndElement();
            }
            // Ends Table only. The Worksheet stays open for LoggingReport to close.
            writer.WriteEndElement();

            // Returns the writer it was given, and LoggingReport does not use this value.
            return writer;
        }
        #endregion
    }
}
