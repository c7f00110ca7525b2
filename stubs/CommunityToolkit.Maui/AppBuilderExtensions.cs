// Stand-in for CommunityToolkit.Maui's AppBuilderExtensions.UseMauiCommunityToolkit (the NuGet
// package is not served here). The stand-ins in this project need no registration, so it only
// hands the options to the caller's action.
using Microsoft.Maui.Hosting;

namespace CommunityToolkit.Maui;

public static class AppBuilderExtensions
{
    public static MauiAppBuilder UseMauiCommunityToolkit(this MauiAppBuilder builder, Action<Options>? options = default)
    {
        options?.Invoke(new Options());
        return builder;
    }
}

/// <summary>The toolkit's start-up options; the app sets none.</summary>
public class Options
{
}
