/*
 * Shows a UTC timestamp held as a string in the device's local time zone, and turns a local time
 * string back into UTC. Null, non-string or empty input yields a bare object instead of a
 * DateTime.
 */
using System.Globalization;

namespace WatchfulAppMaui.BindingConverters
{
    public class BindingDatetimeUtcToLocalConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is string datetimeString && datetimeString != string.Empty)
            {
                // DateTime.Parse uses the current culture and throws FormatException on text it
                // cannot read.
                var dateTime = DateTime.Parse(datetimeString);

                // Die Zeitzone dem DateTime-Objekt zuweisen
                dateTime = DateTime.SpecifyKind(dateTime, DateTimeKind.Utc);

                // The clock value was relabelled as UTC just above, so ToLocalTime shifts it by
                // the local offset: 12:00 becomes 14:00 in a UTC+2 zone.
                return dateTime.ToLocalTime();
            }

            return new object();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is string datetimeString && datetimeString != string.Empty)
            {
                var dateTime = DateTime.Parse(datetimeString);

                // Die Zeitzone dem DateTime-Objekt zuweisen
                dateTime = DateTime.SpecifyKind(dateTime, DateTimeKind.Local);
                return dateTime.ToUniversalTime();
            }


            return new object();
        }
    }
}
