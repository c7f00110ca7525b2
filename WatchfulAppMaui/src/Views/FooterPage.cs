/*
 * Base page that applies the "FooterTemplate" resource as its control template.
 */
using Microsoft.Maui.Controls;

namespace WatchfulAppMaui.Views;

public abstract class FooterPage : ContentPage
{
    public FooterPage()
        => SetDynamicResource(ControlTemplateProperty, "FooterTemplate");
}
