namespace WatchfulAppMaui.BindingConverters
{
    /// <summary>
    /// Links an enum property to an int such as a picker's selected index. Convert unboxes straight
    /// to int, which works only for an int-backed enum.
    /// </summary>
    public class BindingEnumConverter<T> : IValueConverter where T : Enum
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (int)value;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            object? enumValue = default(T);
            if (value != null)
            {
                Enum.TryParse(typeof(T), value.ToString(), out enumValue);
            }

            // A failed parse leaves enumValue null, which is reported as ArgumentNullException.
            // Numeric text such as "2" or "-1" still parses, even to an undefined member.
            if (enumValue == null)
            {
                throw new ArgumentNullException(nameof(enumValue));
            }
            return (T)enumValue;
        }
    }
}
