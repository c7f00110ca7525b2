/*
 * An entry restricted to decimal numbers: it shows the numeric keyboard and passes every text
 * change to the shared decimal validator along with optional lower and upper bounds.
 */
namespace WatchfulAppMaui.CustomContentView
{
    public class DecimalNumericOnlyEntry : Entry
    {
        public static BindableProperty MinValueProperty = BindableProperty.Create(nameof(MinValue), typeof(decimal?), typeof(DecimalNumericOnlyEntry), null, BindingMode.OneWayToSource);
        public static BindableProperty MaxValueProperty = BindableProperty.Create(nameof(MaxValue), typeof(decimal?), typeof(DecimalNumericOnlyEntry), null, BindingMode.OneWayToSource);

        /// <summary>
        /// Set around the validator call so that, if the validator changes Text, the nested
        /// TextChanged it raises skips validation instead of recursing.
        /// </summary>
        private bool updatingInCode;

        /// <summary>
        /// Bounds are stored before the handler is attached, so the first text change is already
        /// checked against them.
        /// </summary>
        public DecimalNumericOnlyEntry(decimal? minValue, decimal? maxValue)
        {
            MinValue = minValue;
            MaxValue = maxValue;
            CreateNumericOnlyEntry();
        }

        public decimal? MinValue
        {
            get => (decimal?)GetValue(MinValueProperty);
            set => SetValue(MinValueProperty, value);
        }

        public decimal? MaxValue
        {
            get => (decimal?)GetValue(MaxValueProperty);
            set => SetValue(MaxValueProperty, value);
        }

        private void CreateNumericOnlyEntry()
        {
            Keyboard = Keyboard.Numeric;
            TextChanged += new EventHandler<TextChangedEventArgs>((s, e) =>
            {
                if (s != null && !updatingInCode)
                {
                    updatingInCode = true;
                    Templates.InputValidation.ForceDecimalNumericOnlyEntry(s, e, MinValue, MaxValue);
                    updatingInCode = false;
                }
            });
        }
    }
}
