/*
 * Gives display text for each ConnectionStatus, with an error text for any value the switch does
 * not name.
 */
namespace WatchfulModels.Enums;

public static class ConnectionStatusExtensions {
  public static string GetDescription(this ConnectionStatus connectionStatus) => connectionStatus switch {
    ConnectionStatus.Connected => "Connected",
    ConnectionStatus.Connecting => "Connecting",
    ConnectionStatus.Reconnecting => "Reconnecting",
    ConnectionStatus.SerialPortStillOpen => "Serial Port still open",
    ConnectionStatus.NotConnected => "Not Connected",
    _ => $"Error: Incorrect {nameof(ConnectionStatus)} value"
  };

  /// <summary>
  /// Returns the descriptions of every defined status in Enum.GetValues order, not only connected
  /// ones.
  /// </summary>
  public static List<string> GetConnectedStatusList() {
    return Enum.GetValues(typeof(ConnectionStatus))
      .Cast<ConnectionStatus>()
      .Select(w => w.GetDescription())
      .ToList();
  }
}
