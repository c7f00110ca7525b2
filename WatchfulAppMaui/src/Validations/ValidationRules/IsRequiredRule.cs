/*
 * Passes only non-empty strings. Only the length is checked, so whitespace such as "  " passes,
 * while null and non-string values fail.
 */
namespace WatchfulAppMaui.Validations.ValidationRules;

public class IsRequiredRule<T> : IValidationRule<T>
{
    public IsRequiredRule()
    {
        ValidationMessage = "Field is required.";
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
            return Convert.ToString(value)?.Length > 0;
        }
    }
}
