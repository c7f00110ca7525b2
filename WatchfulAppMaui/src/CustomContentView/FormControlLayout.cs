/*
 * Stacks a caption label, an input control and an optional warning label, in that order, in one
 * StackLayout that becomes this view's content.
 */
namespace WatchfulAppMaui.CustomContentView;

public class FormControlLayout : ContentView
{
    public FormControlLayout(Microsoft.Maui.Controls.Label lable, IView control, Microsoft.Maui.Controls.Label? controlWarningLabel = null, StackOrientation orientation = StackOrientation.Vertical, double spacing=5)
    {
        StackLayout formControlLayout = new StackLayout() 
        { 
            Spacing = spacing,
            Orientation = orientation
        };

        formControlLayout.Children.Add(lable);
        formControlLayout.Children.Add(control);
        // With no warning label only two children are added, so no empty warning slot takes space.
        if (controlWarningLabel != null)
            formControlLayout.Children.Add(controlWarningLabel);

        Content = formControlLayout;
    }
}
