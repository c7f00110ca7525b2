namespace WatchfulModels.Enums;

/// <summary>
/// Where a record stands against the cloud database. Lists and counts leave out the value 2,
/// TransferComplete.
/// </summary>
public enum SyncState
{
  /// <summary>Saved here and not yet sent.</summary>
  NotSynchronized,
  /// <summary>Matches the server's copy, sent from here or pulled from there.</summary>
  FromServer,
  TransferComplete,
  /// <summary>Changed here while a newer server copy came down.</summary>
  MergeConflict
}
