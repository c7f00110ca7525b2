// Stand-in for CommunityToolkit.Maui.Markup's text extensions (CommunityToolkit.Maui.Markup):
// Text, Bold, FontSize and TextBottom, set through the receiver type's own bindable properties.
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;

namespace CommunityToolkit.Maui.Markup;

public static class MarkupTextExtensions
{
    public static TBindable Text<TBindable>(this TBindable bindable, string text) where TBindable : BindableObject, IText
    {
        bindable.SetValue(bindable.StaticBindableProperty("TextProperty"), text);
        return bindable;
    }

    public static TBindable Bold<TBindable>(this TBindable bindable) where TBindable : BindableObject, IFontElement
    {
        bindable.SetValue(bindable.StaticBindableProperty("FontAttributesProperty"), FontAttributes.Bold);
        return bindable;
    }

    public static TBindable FontSize<TBindable>(this TBindable bindable, double size) where TBindable : BindableObject, IFontElement
    {
        bindable.SetValue(bindable.StaticBindableProperty("FontSizeProperty"), size);
        return bindable;
    }

    public static TBindable TextBottom<TBindable>(this TBindable bindable) where TBindable : BindableObject, ITextAlignment
    {
        bindable.SetValue(bindable.StaticBindableProperty("VerticalTextAlignmentProperty"), TextAlignment.End);
        return bindable;
    }
}
