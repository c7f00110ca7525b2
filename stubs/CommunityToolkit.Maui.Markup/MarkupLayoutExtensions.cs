// Stand-in for CommunityToolkit.Maui.Markup's layout extensions (CommunityToolkit.Maui.Markup):
// grid placement, layout options, margins, paddings, behaviours and layout children, set on the
// real MAUI objects and returning the receiver for chaining.
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace CommunityToolkit.Maui.Markup;

public static class MarkupLayoutExtensions
{
    public static TBindable Row<TBindable>(this TBindable bindable, int row) where TBindable : BindableObject
    {
        Grid.SetRow(bindable, row);
        return bindable;
    }

    public static TBindable Column<TBindable>(this TBindable bindable, int column) where TBindable : BindableObject
    {
        Grid.SetColumn(bindable, column);
        return bindable;
    }

    public static TBindable RowSpan<TBindable>(this TBindable bindable, int span) where TBindable : BindableObject
    {
        Grid.SetRowSpan(bindable, span);
        return bindable;
    }

    public static TBindable ColumnSpan<TBindable>(this TBindable bindable, int span) where TBindable : BindableObject
    {
        Grid.SetColumnSpan(bindable, span);
        return bindable;
    }

    public static TView Start<TView>(this TView view) where TView : View
    {
        view.HorizontalOptions = LayoutOptions.Start;
        return view;
    }

    public static TView End<TView>(this TView view) where TView : View
    {
        view.HorizontalOptions = LayoutOptions.End;
        return view;
    }

    public static TView CenterHorizontal<TView>(this TView view) where TView : View
    {
        view.HorizontalOptions = LayoutOptions.Center;
        return view;
    }

    public static TView FillHorizontal<TView>(this TView view) where TView : View
    {
        view.HorizontalOptions = LayoutOptions.Fill;
        return view;
    }

    public static TView Top<TView>(this TView view) where TView : View
    {
        view.VerticalOptions = LayoutOptions.Start;
        return view;
    }

    public static TView Bottom<TView>(this TView view) where TView : View
    {
        view.VerticalOptions = LayoutOptions.End;
        return view;
    }

    public static TView CenterVertical<TView>(this TView view) where TView : View
    {
        view.VerticalOptions = LayoutOptions.Center;
        return view;
    }

    public static TView FillVertical<TView>(this TView view) where TView : View
    {
        view.VerticalOptions = LayoutOptions.Fill;
        return view;
    }

    public static TView Center<TView>(this TView view) where TView : View => view.CenterHorizontal().CenterVertical();

    public static TView Margin<TView>(this TView view, Thickness margin) where TView : View
    {
        view.Margin = margin;
        return view;
    }

    public static TView Margins<TView>(this TView view, double left = 0, double top = 0, double right = 0, double bottom = 0) where TView : View =>
        view.Margin(new Thickness(left, top, right, bottom));

    public static TBindable Padding<TBindable>(this TBindable bindable, Thickness padding) where TBindable : BindableObject, IPadding
    {
        bindable.SetValue(bindable.StaticBindableProperty("PaddingProperty"), padding);
        return bindable;
    }

    public static TBindable Paddings<TBindable>(this TBindable bindable, double left = 0, double top = 0, double right = 0, double bottom = 0) where TBindable : BindableObject, IPadding =>
        bindable.Padding(new Thickness(left, top, right, bottom));

    public static TElement Behaviors<TElement>(this TElement element, params Behavior[] behaviors) where TElement : VisualElement
    {
        foreach (var behavior in behaviors)
        {
            element.Behaviors.Add(behavior);
        }
        return element;
    }

    public static TLayout Children<TLayout>(this TLayout layout, params IView[] children) where TLayout : Layout
    {
        foreach (var child in children)
        {
            layout.Children.Add(child);
        }
        return layout;
    }
}
