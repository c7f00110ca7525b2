/*
 * Picks the first message from a collection of validation errors for display. A value that is not
 * an ICollection<string>, or an empty one, gives null.
 */
namespace WatchfulAppMaui.BindingConverters;

public class FirstValidationErrorConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        var errors = value as ICollection<string>;

        if (errors is null || errors.Count <= 0)
        {
            return null;
        }

        return errors.First();
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
