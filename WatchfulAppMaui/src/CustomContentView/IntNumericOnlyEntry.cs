/*
 * An Entry that shows the numeric keyboard and, on every text change, hands the event and its
 * optional minimum and maximum to a shared validation helper. The bounds are bindable properties,
 * so they can change after construction and the handler reads their current values each time.
 */
namespace WatchfulAppMaui.CustomContentView;

public class IntNumericOnlyEntry : Entry
{
    public IntNumericOnlyEntry(int? minValue, int? maxValue)
    {
        MinValue = minValue;
        MaxValue = maxValue;
       
        // The bounds are stored before the handler is attached.
        CreateNumericOnlyEntry();
    }

    public static BindableProperty MinValueProperty = BindableProperty.Create(
        propertyName: nameof(MinValue),
        returnType: typeof(int?),
        declaringType: typeof(IntNumericOnlyEntry)
    );

    public int? MinValue
    {
        get => (int?)GetValue(MinValueProperty);
        set => SetValue(MinValueProperty, (int?)value);
    }

    public static BindableProperty MaxValueProperty = BindableProperty.Create(
        propertyName: nameof(MaxValue),
        returnType: typeof(int?),
        declaringType: typeof(IntNumericOnlyEntry)
    );
    public int? MaxValue
    {
        get => (int?)GetValue(MaxValueProperty);
        set => SetValue(MaxValueProperty, (int?)value);
    }


    private bool updatingInCode;
    private void CreateNumericOnlyEntry()
    {
        Keyboard = Keyboard.Numeric;

        TextChanged += (s, e) =>
        {
            if (s == null)
                return;

            // If the helper sets Text, the TextChanged it raises returns here instead of
            // validating again.
            if (updatingInCode)
                return;

            updatingInCode = true;

            Templates.InputValidation.ForceIntNumericOnlyEntry(s, e, MinValue, MaxValue);

            updatingInCode = false;
        };
    }
}
