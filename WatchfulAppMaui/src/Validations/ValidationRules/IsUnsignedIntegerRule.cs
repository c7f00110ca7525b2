/*
 * Passes only strings that UInt32.TryParse accepts. "0" and "4294967295" pass, while "-1",
 * "4294967296", "" and non-string values fail.
 */
namespace WatchfulAppMaui.Validations.ValidationRules;

public class IsUnsignedIntegerRule<T> : IValidationRule<T>
{
    public IsUnsignedIntegerRule()
    {
        ValidationMessage = "Field is required to be a whole number.";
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
            return false;
        }
        else
        {
            return UInt32.TryParse(Convert.ToString(value), out _);
        }
    }
}
