/*
 * Event record carrying the client project user whose state changed.
 */
using WatchfulModels;

namespace WatchfulCore.EventHubs.AppEvents;

public record ClientProjectStateChanged(ClientProjectUser ClientProjectUser) : BaseAppEvent;
