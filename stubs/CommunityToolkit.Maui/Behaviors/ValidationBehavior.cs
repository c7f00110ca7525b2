// Stand-in for CommunityToolkit.Maui's ValidationBehavior (CommunityToolkit.Maui.Behaviors): the
// base of the app's own validation behaviours, holding the bindable IsValid they are bound by.
using Microsoft.Maui.Controls;

namespace CommunityToolkit.Maui.Behaviors;

public class ValidationBehavior : BaseBehavior<VisualElement>
{
    public static readonly BindableProperty IsValidProperty =
        BindableProperty.Create(nameof(IsValid), typeof(bool), typeof(ValidationBehavior), true);

    public bool IsValid
    {
        get => (bool)GetValue(IsValidProperty);
        set => SetValue(IsValidProperty, value);
    }
}
