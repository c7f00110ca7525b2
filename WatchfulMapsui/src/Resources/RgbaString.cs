/*
 * Fixed RGBA colour strings: a near-transparent white and a near-opaque red.
 */
namespace WatchfulMapsui.Resources;
public static class RgbaString
{
  public static string TransparentSolidBackground => "rgba(255, 255, 255, 0.01)";
  public static string TestOffsetColor => "rgba(255, 0, 0, 0.99)";
}
