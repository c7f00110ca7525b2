// Stand-in for SkiaSharp.Views.Maui (the NuGet package is not served here): UseSkiaSharp and
// the namespaces SkiaSharp.Views.Maui and SkiaSharp.Views.Maui.Controls, which the app imports
// without using a type from them. The app has no Skia view, so there are no handlers to add.
namespace SkiaSharp.Views.Maui.Controls.Hosting
{
    public static class AppHostBuilderExtensions
    {
        public static MauiAppBuilder UseSkiaSharp(this MauiAppBuilder builder) => builder;
    }
}

namespace SkiaSharp.Views.Maui
{
    /// <summary>Placeholder so the namespace exists.</summary>
    public static class SkiaViewsMauiNamespace
    {
    }
}

namespace SkiaSharp.Views.Maui.Controls
{
    /// <summary>Placeholder so the namespace exists.</summary>
    public static class SkiaViewsMauiControlsNamespace
    {
    }
}
