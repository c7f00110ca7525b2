/*
 * Lets synchronisation code read and set a record's SyncState.
 */
using WatchfulModels.Enums;

namespace WatchfulModels.Interfaces;

public interface ISynchronizable
{
    SyncState SyncState { get; set; }
}
