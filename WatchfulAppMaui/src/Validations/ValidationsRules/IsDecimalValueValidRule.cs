/*
 * Checks that a string input parses as a number inside an inclusive range, and sets a message
 * describing the first failure it finds. The constructor fixes the bounds and the number of
 * rounding digits. Check parses the text, rounds it, then tests the minimum before the maximum.
 */
using System.Globalization;
using WatchfulAppMaui.Validations.ValidationRules;
using WatchfulModels.Extensions;

namespace WatchfulAppMaui.Validations.ValidationRules
{
    public class IsDecimalValueValidRule<T> : IValidationRule<T>
    {
        public string ValidationMessage { get; set; } = "";
        private double minValue;
        private double maxValue;
        private int rounding;

        /// <summary>
        /// Rejects inverted bounds. Equal bounds accept exactly one value after rounding.
        /// </summary>
        public IsDecimalValueValidRule(double minValue,double maxValue, int rounding = 2)
        {
            if(maxValue < minValue)
            {
                throw new ArgumentException($"Maximum value has to be greater or equal than Minimum value.");
            }
            this.rounding = rounding;
            MinValue = minValue;
            MaxValue = maxValue;   
        }
        public double MinValue
        {
            get { return minValue; }
            set { minValue = value; }
        }

        public double MaxValue
        {
            get { return maxValue; }
            set
            {
                maxValue = value;
            }
        }
        public bool Check(T value)
        {

            if (value == null)
            {
                return false;
            }
            // Null and non-string values fail without setting ValidationMessage, so it keeps
            // whatever text an earlier call left.
            string? valueVarified = value as string;
            if (valueVarified is null)
            {
                return false;
            }
            // Parsing uses the invariant culture, so the text goes through CommaToDot first.
            bool succes = double.TryParse(valueVarified.CommaToDot(), CultureInfo.InvariantCulture, out double valueParsed);
     
            if (!succes)
            {
                ValidationMessage = "Field is not a decimal number.";
                return false;
            }
            // Rounding happens before the range checks: with rounding 2 and maxValue 3.45, input
            // 3.454 becomes 3.45 and passes.
            valueParsed = Math.Round(valueParsed,rounding);
            if (valueParsed < minValue)
            {
                ValidationMessage = $"Field has a minimum value of {minValue}.";
                return false;
            }
            if (valueParsed > maxValue)
            {
                ValidationMessage = $"Field has a maximum value of {maxValue}.";
                return false;
            }

            return true;
        }
    }
}
