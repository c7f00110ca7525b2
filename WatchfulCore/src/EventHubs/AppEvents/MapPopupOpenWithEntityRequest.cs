/*
 * App event asking the map popup to open, in a given mode, for a map entity.
 */
using WatchfulModels.Enums;
using WatchfulModels.Interfaces;

namespace WatchfulCore.EventHubs.AppEvents
{
    public record MapPopupOpenWithEntityRequest(MapPopupMode MapPopupMode,
                                                       IMapEntity MapEntity) : BaseAppEvent;
}
