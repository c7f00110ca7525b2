namespace WatchfulModels.Enums;

/// <summary>
/// Listed in ConnectionStatusExtensions' order.
/// </summary>
public enum ConnectionStatus
{
  Connected,
  Connecting,
  Reconnecting,
  SerialPortStillOpen,
  NotConnected
}
