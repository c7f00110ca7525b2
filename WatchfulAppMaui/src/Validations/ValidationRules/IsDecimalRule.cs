/*
 * Passes only string values that parse as a decimal with the invariant culture after going through
 * CommaToDot. Null and non-string values fail.
 */
using System.Globalization;
using WatchfulModels.Extensions;

namespace WatchfulAppMaui.Validations.ValidationRules;

public class IsDecimalRule<T> : IValidationRule<T>
{
    public IsDecimalRule()
    {
        ValidationMessage = "Field is required to be a decimal number.";
    }

    public string ValidationMessage { get; set; }

    public bool Check(T value)
    {
        if (value is null)
        {
            return false;
        }
        else if (value is not string)
        {
            // A value of any other type fails even if it is numeric; a boxed decimal 1.5 is
            // rejected.
            return false;
        }
        else
        {
            string strValue = Convert.ToString(value);
            return decimal.TryParse(strValue.CommaToDot(), CultureInfo.InvariantCulture, out decimal result);
        }
    }
}
