// Stand-in for CommunityToolkit.Maui's EnumToBoolConverter (CommunityToolkit.Maui.Converters):
// true when the bound enum value equals the converter parameter.
using System.Globalization;
using Microsoft.Maui.Controls;

namespace CommunityToolkit.Maui.Converters;

public class EnumToBoolConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is not Enum)
        {
            throw new ArgumentException("Value must be an enum.", nameof(value));
        }
        return value.Equals(parameter);
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
