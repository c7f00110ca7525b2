/*
 * One row of a layer list: a visibility checkbox, a fixed-width name label and an opacity slider.
 * The setters only push values into these controls, and once Layer is set, user edits flow back
 * through the handlers to Layer.Enabled and Layer.Opacity.
 */
using Mapsui.Layers;

namespace WatchfulAppMaui.CustomContentView;

public class LayerListItem : ContentView
{
    private CheckBox _checkBox;
    private Label _label;
    private Slider _slider;

    public LayerListItem()
    {
        _checkBox = CreateCheckBox();
        _label = CreateLabel();
        _slider = CreateSlider();

        HorizontalStackLayout layout = new HorizontalStackLayout
        {
            VerticalOptions = LayoutOptions.Fill,
            Margin = 6,
            Spacing = 6,
            Children = {_checkBox,_label,_slider }
        };
        
        Content = layout; 
    }

    public string LayerName { set => _label.Text = value; }
    public double LayerOpacity { set => _slider.Value = value; }
    public bool Enabled { set => _checkBox.IsChecked = value; }
    /// <summary>
    /// The only readable property; both handlers do nothing while it is null.
    /// </summary>
    public ILayer? Layer { get; set; }

    private void OpacitySliderValueChanged (object? sender, ValueChangedEventArgs e)
    {
        ILayer? layer = Layer;
        if (layer != null)
            layer.Opacity = e.NewValue;
    }

    /// <summary>
    /// Reads IsChecked from the control rather than the event args; both hold the new state.
    /// </summary>
    private void EnabledCheckBoxClick (object? sender , CheckedChangedEventArgs e)
    {
        ILayer? layer = Layer;
        if (layer != null)
            layer.Enabled = _checkBox.IsChecked;
    }

    private CheckBox CreateCheckBox()
    {
        CheckBox checkBox = new();
        checkBox.CheckedChanged += EnabledCheckBoxClick;
        return checkBox;
    }

    private Label CreateLabel()
    {
        Label label = new()
        {
            WidthRequest = 160,
            VerticalOptions = LayoutOptions.Center,
        };
        return label;
    }

    /// <summary>
    /// The slider keeps its default 0 to 1 range, which matches opacity, so an opacity of 0.5 puts
    /// the thumb at the midpoint.
    /// </summary>
    private Slider CreateSlider()
    {
        Slider slider = new()
        {
            WidthRequest = 100,
        };
        slider.ValueChanged += OpacitySliderValueChanged;
        return slider;
    }

}
