/*
 * Converts a TimeOnly to the TimeSpan a time control uses, dropping fractions of a second.
 * Back-conversion parses the value's text and keeps only hour and minute, so "14:30:45" becomes
 * 14:30, and null or unparsable input becomes midnight.
 */
namespace WatchfulAppMaui.BindingConverters
{
    public class BindingTimeOnlyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            TimeOnly time = (TimeOnly)value;

            return new TimeSpan(time.Hour, time.Minute, time.Second);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            DateTime date = default;
            if (value != null)
            {
                DateTime.TryParse(value.ToString(), out date);
            }

            return new TimeOnly(date.Hour, date.Minute);
        }
    }
}
