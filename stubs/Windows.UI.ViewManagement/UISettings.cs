// Stand-in for the Windows host's colour settings, Windows.UI.ViewManagement.UISettings with
// UIColorType and Windows.UI.Color (WinRT, only on Windows). This machine has no such setting:
// the background is light (white). It does not change while the program runs, so
// ColorValuesChanged is never raised.
namespace Windows.UI.ViewManagement
{
    public class UISettings
    {
        public event Action<UISettings, object>? ColorValuesChanged;

        public Color GetColorValue(UIColorType desiredColor)
        {
            return new Color { A = 255, R = 255, G = 255, B = 255 };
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
