using System.Collections.Concurrent;
using System.Reflection;

namespace WatchfulMapsui;

/// <summary>
/// Loads a symbol embedded in an assembly (here Resources/Images). Mapsui 5 refers to a symbol by
/// its image source, so the id handed back is an "svg-content://" source holding the SVG; it is
/// registered with Mapsui, as Mapsui 4 registered the bitmap, so the next data refresh loads it.
/// Each symbol is read and registered once; the style functions that ask for it on every feature
/// get the same id from then on.
/// </summary>
public static class SvgHelper
{
    private static readonly ConcurrentDictionary<(Assembly, string), string> sources = new();

    public static string LoadSvgId(Type assemblyAnchor, string resourceSuffix) =>
        sources.GetOrAdd((assemblyAnchor.Assembly, resourceSuffix), key =>
        {
            var (assembly, suffix) = key;
            var name = assembly.GetManifestResourceNames().First(n => n.EndsWith("." + suffix, StringComparison.Ordinal));
            using var reader = new StreamReader(assembly.GetManifestResourceStream(name)!);
            var source = "svg-content://" + reader.ReadToEnd();
            _ = new Mapsui.Styles.Image { Source = source };
            return source;
        });
}
