// Stand-in for CommunityToolkit.Maui's InvertedBoolConverter (CommunityToolkit.Maui.Converters):
// turns true into false and false into true, both ways.
using System.Globalization;
using Microsoft.Maui.Controls;

namespace CommunityToolkit.Maui.Converters;

public class InvertedBoolConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) => Invert(value);

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) => Invert(value);

    static bool Invert(object? value) =>
        value is bool b ? !b : throw new ArgumentException("Value must be a bool.", nameof(value));
}
