/*
 * Negates a bool for a bool-typed target, for example to show an element only while a flag is
 * false. Any other target type throws, and converting back is unsupported.
 */
namespace WatchfulAppMaui.BindingConverters
{
    public class BindingInverseBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (targetType != typeof(bool))
                throw new InvalidOperationException("The target must be a boolean");

            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
