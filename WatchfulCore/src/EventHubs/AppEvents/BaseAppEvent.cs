/*
 * Empty, parameterless root record for application events; AppEventHub is typed on it.
 */
namespace WatchfulCore.EventHubs.AppEvents
{
    public record BaseAppEvent() { }
}
