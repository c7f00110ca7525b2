/*
 * Maps a ConnectionStatus to a display color for a binding whose target type is Brush. Any other
 * target type throws before the value is looked at, and converting back is unsupported.
 */
using WatchfulModels.Enums;

namespace WatchfulAppMaui.BindingConverters
{
    public class BindingConnectionStatusToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (targetType != typeof(Brush))
                throw new InvalidOperationException("The target must be a ConnectionStatus");

            // The cast throws for a value that is not a ConnectionStatus, so past this line the
            // pattern below always matches and the result comes from the switch.
            value = (ConnectionStatus)value;

            if (value is ConnectionStatus status)
            {
                // Green means connected, orange on the way or blocked, and red not connected. An
                // undefined enum value throws.
                return status switch
                {
                    ConnectionStatus.Connected => Colors.Green,
                    ConnectionStatus.Connecting => Colors.Orange,
                    ConnectionStatus.Reconnecting => Colors.Orange,
                    ConnectionStatus.SerialPortStillOpen => Colors.Orange,
                    ConnectionStatus.NotConnected => Colors.Red,
                    _ => throw new InvalidOperationException("Invalid ConnectionStatus value.")
                };
            }

            throw new InvalidOperationException("Invalid ConnectionStatus value.");
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
