/*
 * Picks the image file for an expand/collapse chevron: true gives the down chevron and false the
 * up one. A value that is not a bool throws on the cast, and converting back is unsupported.
 */
namespace WatchfulAppMaui.BindingConverters
{
    public class BindingBooleanToChevronConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return ((bool)value) ? "chevron_down_svgrepo_com.png" : "chevron_up_svgrepo_com.png";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
