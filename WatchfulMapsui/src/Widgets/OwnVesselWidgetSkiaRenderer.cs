/*
 * Draws the own-vessel widget as a rectangle filled with its colour at full opacity. It first
 * places the rectangle in the viewport by alignment and margins, and stores it on the widget's
 * Envelope.
 */
using Mapsui.Extensions;
using Mapsui.Rendering.Skia.Extensions;
using Mapsui.Rendering.Skia.SkiaWidgets;
using Mapsui.Widgets;

namespace WatchfulMapsui.Widgets;
public class OwnVesselWidgetSkiaRenderer : ISkiaWidgetRenderer
{
  public void Draw(SkiaSharp.SKCanvas canvas, Mapsui.Viewport viewport, IWidget widget, Mapsui.Rendering.RenderService renderService, float layerOpacity)
  {
    if (!viewport.HasSize()) return;
    var w = (OwnVesselWidget)widget;
    widget.Envelope = ToEnvelope(w, viewport.Width, viewport.Height);
    using var paints = new SkiaSharp.SKPaint { Color = w.Color.ToSkia(1f) };
    canvas.DrawRect(widget.Envelope.ToSkia(), paints);
  }

  /// <summary>
  /// Any alignment other than Left or Center is placed from the right or bottom edge. A 100-wide
  /// widget with margin 10 in an 800-wide viewport sits at x = 690 when right-aligned and at x =
  /// 350 when centred.
  /// </summary>
  private static Mapsui.MRect ToEnvelope(OwnVesselWidget widget, double width, double height)
  {
    var x =
        widget.HorizontalAlignment == HorizontalAlignment.Left ? widget.MarginX :
        widget.HorizontalAlignment == HorizontalAlignment.Center ? ((width * 0.5) - (widget.Width * 0.5)) :
        width - widget.MarginX - widget.Width;

    var y =
        widget.VerticalAlignment == VerticalAlignment.Top ? widget.MarginY :
        widget.VerticalAlignment == VerticalAlignment.Center ? ((height * 0.5) - (widget.Height * 0.5)) :
        height - widget.MarginY - widget.Height;

    return new Mapsui.MRect(x, y, x + widget.Width, y + widget.Height);
  }
}
