/*
 * Drives a radio-style control: it is checked when the bound enum equals the parameter. Checking
 * it writes the parameter back, while unchecking leaves the source untouched through
 * Binding.DoNothing.
 */
namespace WatchfulAppMaui.BindingConverters
{
    public class BindingEnumToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value is null ? false : value.Equals(parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value.Equals(true) ? parameter : Binding.DoNothing;
        }
    }
}
