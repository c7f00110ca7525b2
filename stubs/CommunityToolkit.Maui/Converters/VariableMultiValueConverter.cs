// Stand-in for CommunityToolkit.Maui's VariableMultiValueConverter (CommunityToolkit.Maui.Converters):
// with ConditionType All, true when every bound value is true.
using System.Globalization;
using Microsoft.Maui.Controls;

namespace CommunityToolkit.Maui.Converters;

public enum MultiBindingCondition
{
    All
}

public class VariableMultiValueConverter : IMultiValueConverter
{
    public MultiBindingCondition ConditionType { get; set; }

    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) =>
        values.All(value => value is true);

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
