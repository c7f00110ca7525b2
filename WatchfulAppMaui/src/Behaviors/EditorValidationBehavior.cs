/*
 * Keeps the view it is attached to and, each time the toolkit's IsValid flag changes, paints that
 * view with InvalidColor or clears its background back to the default.
 */
using CommunityToolkit.Maui.Behaviors;

namespace WatchfulAppMaui.Behaviors;

/// <summary>
/// Tints the attached editor while the field it is bound to is invalid.
/// </summary>
public class EditorValidationBehavior : ValidationBehavior
{
    public static readonly Color InvalidColor = Color.FromArgb("#33FF0000");

    private VisualElement? element;

    public EditorValidationBehavior()
    {
        PropertyChanged += (_, e) =>
        {
            if (e.PropertyName == nameof(IsValid) && element is not null)
                element.BackgroundColor = IsValid ? null : InvalidColor;
        };
    }

    protected override void OnAttachedTo(VisualElement bindable)
    {
        base.OnAttachedTo(bindable);
        element = bindable;
    }

    protected override void OnDetachingFrom(VisualElement bindable)
    {
        // Cleared before the base detaches, so any later IsValid change leaves the old view alone.
        element = null;
        base.OnDetachingFrom(bindable);
    }
}
