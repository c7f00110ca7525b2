using WatchfulModels.Interfaces;

namespace WatchfulModels.Comparisons;

/// <summary>
/// Orders for the map entity list: by time or by the text the list shows.
/// </summary>
public static class IMapEntityComparisons
{
    public static int CompareByDatetimeAsc(IMapEntity x, IMapEntity y) => x.DateTime.CompareTo(y.DateTime);

    public static int CompareByDatetimeDesc(IMapEntity x, IMapEntity y) => y.DateTime.CompareTo(x.DateTime);

    public static int CompareByDescriptionAsc(IMapEntity x, IMapEntity y) =>
        string.Compare(x.MapListDescription, y.MapListDescription, StringComparison.CurrentCulture);

    public static int CompareByDescriptionDesc(IMapEntity x, IMapEntity y) => CompareByDescriptionAsc(y, x);
}
