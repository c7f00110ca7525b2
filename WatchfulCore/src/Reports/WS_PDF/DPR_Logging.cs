/*
 * Appends a "Logging" section to an iText layout Document and returns that same Document, so
 * callers can add the next section to it. The section has a centred 20pt title, a fixed
 * explanatory paragraph, and then either a four-column table with one row per logged vessel or a
 * one-line placeholder. The caller's count decides which of the two is drawn. Each row shows the
 * local time, the own vessel's position with distance and bearing to the target, a coloured risk
 * cell from SetRiskRating, and a narrative sentence from Cell3. Fonts, colours and the header
 * style all come from one Styles instance created per call.
 */
using iText.Layout;
using WatchfulModels;
using WatchfulModels.Enums;
using iText.Layout.Element;
using iText.Layout.Properties;

namespace WatchfulCore.Reports.WS_PDF
{
    using Utilities = WatchfulModels.Utilities;
    public static class DPR_Logging
    {
        public static Document Logs(Document document, List<LoggedVessel> loggedVessels, int count)
        {
            Styles styles = new Styles();
            Paragraph title = new Paragraph("Logging")
              .SetTextAlignment(TextAlignment.CENTER)
              .SetFont(styles.Title).SetFontSize(20);
            document.Add(title);
            Paragraph para = new Paragraph()
              .SetFont(styles.Body)
              .SetFontSize(11)
              .Add(new Text("This section of the report lists the vessels or targets that have been logged in accordance with the operational procedures for the project. All times are local, and positions are refrenced to WGS84 - EPSG 4326."));

            document.Add(para);

            // The branch tests the count argument, not loggedVessels.Count. A positive count with
            // an empty list gives a table with only its header row, and a count of zero hides
            // every item in the list.
            if (count > 0)
            {
                Paragraph again = new Paragraph("Project Overview Table").SetMarginRight(1);

                again.SetFont(styles.Subtitle).SetFontSize(11);
                again.SetTextAlignment(TextAlignment.RIGHT);
                document.Add(again);

                // Column widths are relative, 2:4:2:6. The narrative column gets 6/14, about 43%
                // of the page width.
                Table customerTable = new Table(new float[] { 2, 4, 2, 6 }).UseAllAvailableWidth();
                customerTable.AddHeaderCell(new Cell().Add(new Paragraph("Time")).AddStyle(styles.HeaderStyle));
                customerTable.AddHeaderCell(new Cell().Add(new Paragraph("Own Vessel \n Lat - Long \n (dis / brg) to target")).AddStyle(styles.HeaderStyle));
                customerTable.AddHeaderCell(new Cell().Add(new Paragraph("Risk Rating")).AddStyle(styles.HeaderStyle));
                customerTable.AddHeaderCell(new Cell().Add(new Paragraph("Target Type, Target Name, Position, Course, Speed, distance from asset, time to asset, Narrative")).AddStyle(styles.HeaderStyle));

                foreach (var item in loggedVessels)
                {
                    // The stored time is converted to the machine's local zone and cut to 24-hour
                    // HH:mm, so the date and seconds do not appear. For example, 14:07:59 local
                    // prints as "14:07".
                    customerTable.AddCell(item.DateTime.ToLocalTime().ToString("HH:mm"));
                    customerTable.AddCell(Cell2(item));
                    customerTable.AddCell(SetRiskRating(item.ThreatRating, styles));
                    customerTable.AddCell(Cell3(item));
                }
                document.Add(customerTable);
            }
            else
            {
                Paragraph none = new Paragraph("[No logging events for this period]").SetMarginRight(1);
            
                none.SetFont(styles.Subtitle).SetFontSize(18);
                none.SetTextAlignment(TextAlignment.RIGHT);
                document.Add(none);
            }
            return document;
        }
        /// <summary>
        /// Maps the rating to a cell background: Medium is orange, High is red, and every other
        /// value, including any later enum member, falls to green. The rating's description is
        /// printed in white, centred horizontally and vertically.
        /// </summary>
        private static Cell SetRiskRating(ThreatRating threatRating, Styles styles)
        {
            iText.Kernel.Colors.Color col = styles.Green;
            switch (threatRating)
            {
                case ThreatRating.Medium:
                    col = styles.Orange;
                    break;
                case ThreatRating.High:
                    col = styles.Red;
                    break;
                default:
                    col = styles.Green;
                    break;
            }
            Cell cell = new Cell().Add(new Paragraph(threatRating.GetDescription()).SetFontColor(styles.White)).SetBackgroundColor(col).SetTextAlignment(TextAlignment.CENTER).SetVerticalAlignment(VerticalAlignment.MIDDLE);
            return cell;
        }
        private static string Cell2(LoggedVessel loggedVessels)
        {
            // Only Item1 of each degrees-decimal-minutes conversion is printed. Distance and
            // bearing are both computed from the own-vessel position to the target position. The
            // distance is followed by an apostrophe and the bearing by a degree sign.
            return
                $"{Utilities.Geographic.DecimalDegreesToDegreesDecimalMinutes(loggedVessels.OwnLatitude, Utilities.LatOrLon.Lat).Item1} - {Utilities.Geographic.DecimalDegreesToDegreesDecimalMinutes(loggedVessels.OwnLongitude, Utilities.LatOrLon.Lon).Item1}\n({Utilities.Geographic.Distance(loggedVessels.OwnLatitude, loggedVessels.OwnLongitude, loggedVessels.Latitude, loggedVessels.Longitude, "N")}' / {Utilities.Geographic.Bearing(loggedVessels.OwnLatitude, loggedVessels.OwnLongitude, loggedVessels.Latitude, loggedVessels.Longitude)}°)";
        }
        private static string Cell3(LoggedVessel loggedVessels)
        {
            // This default sentence reports the target's TCPA to the asset in minutes. Course
            // prints with no decimals (123.6 becomes "124"), speed with one decimal (12.46 becomes
            // "12.5") and TCPA with two (3.456 becomes "3.46"). DistanceToAsset has no format
            // specifier, so it prints at full default precision.
            var cell = $"{loggedVessels.TypeOfVessel.GetDescription()}, {loggedVessels.Name}, in position {Utilities.Geographic.DecimalDegreesToDegreesDecimalMinutes(loggedVessels.Latitude, Utilities.LatOrLon.Lat).Item1} - {Utilities.Geographic.DecimalDegreesToDegreesDecimalMinutes(loggedVessels.Longitude, Utilities.LatOrLon.Lon).Item1}, with a course of {loggedVessels.TargetCourseOverGround:F0}°, and a speed of {loggedVessels.TargetSpeedOverGround:F1}kts, The target was {loggedVessels.DistanceToAsset} nautical miles from the asset with its closest point in {loggedVessels.TcpaToAsset:F2} minutes, {loggedVessels.Description})";

            // The negative TCPA values are checked by exact equality. Each matching value replaces
            // the whole sentence, and because the values differ, at most one replacement applies.
            // Any other negative value keeps the default wording.
            if (loggedVessels.TcpaToAsset == -1)
            {
                cell = $"{loggedVessels.TypeOfVessel.GetDescription()}, {loggedVessels.Name}, in position {Utilities.Geographic.DecimalDegreesToDegreesDecimalMinutes(loggedVessels.Latitude, Utilities.LatOrLon.Lat).Item1} - {Utilities.Geographic.DecimalDegreesToDegreesDecimalMinutes(loggedVessels.Longitude, Utilities.LatOrLon.Lon).Item1}, with a course of {loggedVessels.TargetCourseOverGround:F0}°, and a speed of {loggedVessels.TargetSpeedOverGround:F1}kts, The target was {loggedVessels.DistanceToAsset} nautical miles from the asset and moving away, {loggedVessels.Description})";
            }
            if (loggedVessels.TcpaToAsset == -2)
            {
                cell = $"{loggedVessels.TypeOfVessel.GetDescription()}, {loggedVessels.Name}, in position {Utilities.Geographic.DecimalDegreesToDegreesDecimalMinutes(loggedVessels.Latitude, Utilities.LatOrLon.Lat).Item1} - {Utilities.Geographic.DecimalDegreesToDegreesDecimalMinutes(loggedVessels.Longitude, Utilities.LatOrLon.Lon).Item1}, with a course of {loggedVessels.TargetCourseOverGround:F0}°, and a speed of {loggedVessels.TargetSpeedOverGround:F1}kts, The target was {loggedVessels.DistanceToAsset} nautical miles from the asset, the target CPA was not calculated due to lack of movement, {loggedVessels.Description})";
            }
            if (loggedVessels.TcpaToAsset == -3)
            {
                // For -3 the distance to the asset is left out entirely and the sentence says only
                // that the target was inside the boundary area.
                cell = $"{loggedVessels.TypeOfVessel.GetDescription()}, {loggedVessels.Name}, in position {Utilities.Geographic.DecimalDegreesToDegreesDecimalMinutes(loggedVessels.Latitude, Utilities.LatOrLon.Lat).Item1} - {Utilities.Geographic.DecimalDegreesToDegreesDecimalMinutes(loggedVessels.Longitude, Utilities.LatOrLon.Lon).Item1}, with a course of {loggedVessels.TargetCourseOverGround:F0}°, and a speed of {loggedVessels.TargetSpeedOverGround:F1}kts, The target was within the boundary area, {loggedVessels.Description})";
            }
            return cell;
        }
    }
}
