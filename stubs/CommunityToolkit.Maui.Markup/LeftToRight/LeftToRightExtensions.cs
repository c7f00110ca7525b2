// Stand-in for CommunityToolkit.Maui.Markup.LeftToRight: Left and Right place a view at the
// start or the end of its row.
using Microsoft.Maui.Controls;

namespace CommunityToolkit.Maui.Markup.LeftToRight;

public static class LeftToRightExtensions
{
    public static TView Left<TView>(this TView view) where TView : View
    {
        view.HorizontalOptions = LayoutOptions.Start;
        return view;
    }

    public static TView Right<TView>(this TView view) where TView : View
    {
        view.HorizontalOptions = LayoutOptions.End;
        return view;
    }
}
