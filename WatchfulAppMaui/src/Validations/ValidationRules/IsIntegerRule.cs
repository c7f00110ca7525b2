/*
 * Passes only strings that int.TryParse accepts under the current culture. Null, non-string
 * values, empty strings and values beyond the int range, such as "2147483648", fail.
 */
namespace WatchfulAppMaui.Validations.ValidationRules;

public class IsIntegerRule<T> : IValidationRule<T>
{
    public IsIntegerRule()
    {
        ValidationMessage = "Field is required to be an integer number.";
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
            return int.TryParse(Convert.ToString(value), out _);
        }
    }
}
