/*
 * Bridges a DateOnly view-model value and the DateTime a date control expects: forward adds
 * midnight, and back parses the value's text form and keeps only the year, month and day.
 */
namespace WatchfulAppMaui.BindingConverters
{
    public class BindingDateOnlyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is DateOnly dateOnly)
                return dateOnly.ToDateTime(TimeOnly.MinValue);
            if (value == null)
                return default(DateTime);
            return value.ToString() ?? "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var date = default(DateTime);
            if (value != null)
            {
                // A null value, or text that fails to parse, leaves date at default, so the result
                // is the first day of year 1 rather than an exception.
                DateTime.TryParse(value.ToString(), out date);
            }

            return new DateOnly(date.Year, date.Month, date.Day);
        }
    }
}
