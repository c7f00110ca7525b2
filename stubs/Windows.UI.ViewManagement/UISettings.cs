// Stand-in for the Windows host's colour settings, Windows.UI.ViewManagement.UISettings with
// UIColorType and Windows.UI.Color (WinRT, only on Windows). This machine has no such setting:
// the background colour comes from WATCHFUL_UI_BACKGROUND ("R,G,B", e.g. "0,0,0" for a dark
// theme), else it is a light background (white). The setting does not change while the program
// runs, so ColorValuesChanged is never raised.
namespace Windows.UI.ViewManagement
{
    public class UISettings
    {
        public event Action<UISettings, object>? ColorValuesChanged;

        public Color GetColorValue(UIColorType desiredColor)
        {
            var rgb = (Environment.GetEnvironmentVariable("WATCHFUL_UI_BACKGROUND") ?? "255,255,255").Split(',').Select(byte.Parse).ToArray();
            return new Color { A = 255, R = rgb[0], G = rgb[1], B = rgb[2] };
        }
    }

    public enum UIColorType
    {
        Background,
    }
}

namespace Windows.UI
{
    public struct Color
    {
        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }
    }
}
