/*
 * App event with no data that requests a map refresh.
 */
namespace WatchfulCore.EventHubs.AppEvents
{
    public record class MapRefreshRequestEvent() : BaseAppEvent();
}
