// Stand-in for CommunityToolkit.Maui's behaviour base (CommunityToolkit.Maui.Behaviors). A MAUI
// behaviour does not take the binding context of the element it is attached to; the app binds
// behaviour properties without a source (CommandParameter, IsValid), so this base follows the
// attached element's BindingContext.
using Microsoft.Maui.Controls;

namespace CommunityToolkit.Maui.Behaviors;

public abstract class BaseBehavior<TView> : Behavior<TView> where TView : VisualElement
{
    protected override void OnAttachedTo(TView bindable)
    {
        base.OnAttachedTo(bindable);
        BindingContext = bindable.BindingContext;
        bindable.BindingContextChanged += OnViewBindingContextChanged;
    }

    protected override void OnDetachingFrom(TView bindable)
    {
        bindable.BindingContextChanged -= OnViewBindingContextChanged;
        BindingContext = null;
        base.OnDetachingFrom(bindable);
    }

    void OnViewBindingContextChanged(object? sender, EventArgs e) =>
        BindingContext = ((BindableObject)sender!).BindingContext;
}
