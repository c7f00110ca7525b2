/*
 * Pairs a connection name with the data text received from it.
 */
namespace WatchfulCore.DataInput.Stream
{
    public record StreamDataReceived(string Connection, string Data);
}
