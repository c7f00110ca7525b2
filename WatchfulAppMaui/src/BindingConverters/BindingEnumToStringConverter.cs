/*
 * Turns an enum into display text through a delegate given at construction, such as an extension
 * method that returns the member's description. Conversion is one-way, and a value that is not a T
 * fails on the cast.
 */
using WatchfulModels.Enums;

namespace WatchfulAppMaui.BindingConverters;

public class BindingEnumToStringConverter<T> : IValueConverter
    where T : Enum
{
    public BindingEnumToStringConverter(Func<T, string> extensionMethod)
    {
        ExtensionMethod = extensionMethod;
    }

    private Func<T, string> ExtensionMethod
    {
        get; init;
    }

    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        T? enumValue = (T?)value;

        if (enumValue == null)
        {
            throw new ArgumentNullException(nameof(enumValue));
        }
        return ExtensionMethod.Invoke(enumValue);
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
