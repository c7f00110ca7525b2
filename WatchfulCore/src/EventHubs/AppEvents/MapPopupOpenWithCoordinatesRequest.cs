/*
 * App event asking the map popup to open, in a given mode, at a latitude and longitude.
 */
using WatchfulModels.Enums;

namespace WatchfulCore.EventHubs.AppEvents
{
    public record MapPopupOpenWithCoordinatesRequest(MapPopupMode MapPopupMode,
                                                            double Latitude,
                                                            double Longitude) : BaseAppEvent;
}
