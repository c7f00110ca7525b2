namespace WatchfulAppMaui.Helpers;

/// <summary>
/// Pages import this for the names of the merged resource dictionaries; they read none yet.
/// </summary>
public static class ApplicatonResourceDictionaryNames
{
}
