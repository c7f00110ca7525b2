// Stand-in for Mapsui.UI.Maui's MapControl and HoveredEventArgs (the Mapsui.Maui package is not
// served here). A MAUI view holding a real Mapsui Map: its laid-out size becomes the map's
// viewport size, pointer moves over it are raised as Hovered, and hit tests and snapshots are
// handed to Mapsui.Rendering.Skia's MapRenderer. It draws nothing on screen.
using Mapsui.Extensions;
using Mapsui.Layers;
using Mapsui.Manipulations;
using Mapsui.Rendering;
using Mapsui.Rendering.Skia;
using Microsoft.Maui.Controls;

namespace Mapsui.UI.Maui;

public class MapControl : ContentView, IMapControl
{
    public static readonly BindableProperty MapProperty = BindableProperty.Create(nameof(Map), typeof(Map), typeof(MapControl),
        defaultValueCreator: _ => new Map(), propertyChanged: (bindable, _, _) => ((MapControl)bindable).SetViewportSize());

    readonly PointerGestureRecognizer pointerGesture = new();

    /// <summary>As Mapsui's own controls do, registers the renderer that layers (RasterizingLayer) create.</summary>
    static MapControl() => DefaultRendererFactory.Create = () => new MapRenderer();

    public MapControl()
    {
        pointerGesture.PointerMoved += (s, e) =>
        {
            var position = e.GetPosition(this);
            if (position is not null)
            {
                Hovered?.Invoke(this, new HoveredEventArgs(new ScreenPosition(position.Value.X, position.Value.Y)));
            }
        };
        GestureRecognizers.Add(pointerGesture);
    }

    /// <summary>Set by the app before any control exists; nothing is drawn here, on GPU or CPU.</summary>
    public static bool UseGPU { get; set; }

    public event EventHandler<HoveredEventArgs>? Hovered;

    public event EventHandler<MapInfoEventArgs>? Info;

    public Map Map
    {
        get => (Map)GetValue(MapProperty);
        set => SetValue(MapProperty, value);
    }

    public IMapRenderer Renderer => field ??= new MapRenderer();

    /// <summary>The feature at a point on the control, from the map's enabled layers.</summary>
    public MapInfo GetMapInfo(MPoint screenPosition, int margin = 0) =>
        Renderer.GetMapInfo(new ScreenPosition(screenPosition.X, screenPosition.Y), Map.Navigator.Viewport, Map.Layers, Map.RenderService, margin);

    public MapInfo GetMapInfo(ScreenPosition screenPosition, IEnumerable<ILayer> layers) =>
        Renderer.GetMapInfo(screenPosition, Map.Navigator.Viewport, layers, Map.RenderService);

    public byte[] GetSnapshot(IEnumerable<ILayer>? layers = null, RenderFormat renderFormat = RenderFormat.Png, int quality = 100)
    {
        using var stream = Renderer.RenderToBitmapStream(Map.Navigator.Viewport, layers ?? Map.Layers, Map.RenderService,
            Map.BackColor, GetPixelDensity() ?? 1, Map.GetWidgetsOfMapAndLayers(), renderFormat, quality);
        return stream.ToArray();
    }

    public void RefreshData(ChangeType changeType = ChangeType.Discrete) => Map.RefreshData(changeType);

    public void Refresh(ChangeType changeType = ChangeType.Discrete) => Map.Refresh(changeType);

    /// <summary>Nothing is drawn, so there is nothing to redraw.</summary>
    public void RefreshGraphics()
    {
    }

    /// <summary>Nothing is drawn, so there is no canvas to invalidate.</summary>
    public void InvalidateCanvas()
    {
    }

    /// <summary>The control draws nothing, so one device-independent unit is one pixel.</summary>
    public float? GetPixelDensity() => 1;

    public MPoint ToCoordinateInDeviceIndependentUnits(MPoint coordinateInPixels) =>
        new(coordinateInPixels.X / (GetPixelDensity() ?? 1), coordinateInPixels.Y / (GetPixelDensity() ?? 1));

    public MPoint ToCoordinateInRawPixels(MPoint coordinateInDeviceIndependentUnits) =>
        new(coordinateInDeviceIndependentUnits.X * (GetPixelDensity() ?? 1), coordinateInDeviceIndependentUnits.Y * (GetPixelDensity() ?? 1));

    public void OpenInBrowser(string url) => Launcher.Default.OpenAsync(url);

    /// <summary>Stops raising Hovered.</summary>
    public void Unsubscribe() => GestureRecognizers.Remove(pointerGesture);

    public void Dispose() => Unsubscribe();

    protected override void OnSizeAllocated(double width, double height)
    {
        base.OnSizeAllocated(width, height);
        SetViewportSize();
    }

    void SetViewportSize()
    {
        if (Width > 0 && Height > 0)
        {
            var hadSize = Map.Navigator.Viewport.HasSize();
            Map.Navigator.SetSize(Width, Height);
            if (!hadSize)
                Map.OnViewportSizeInitialized();
        }
    }
}

public class HoveredEventArgs(ScreenPosition screenPosition) : EventArgs
{
    public ScreenPosition ScreenPosition { get; } = screenPosition;
}
