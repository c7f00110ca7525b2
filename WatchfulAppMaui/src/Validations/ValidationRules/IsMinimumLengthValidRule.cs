/*
 * Passes only string values whose length is at least MinimumLength, which defaults to 1. Null and
 * non-string values fail.
 */
namespace WatchfulAppMaui.Validations.ValidationRules;

public class IsMinimumLengthValidRule<T> : IValidationRule<T>
{
    private uint minimumLength;

    public IsMinimumLengthValidRule()
    {
        MinimumLength = 1;
    }
    public string ValidationMessage { get; set; } = "";

    public uint MinimumLength
    {
        get => minimumLength;
        // Assigning a length replaces ValidationMessage, so a custom message has to be set after
        // it.
        set
        {
            minimumLength = value;
            ValidationMessage = $"Field has a minimum length of {value}.";
        }
    }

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
            // With the default of 1, "" fails and "a" passes. With 0, every string passes.
            return Convert.ToString(value)?.Length >= MinimumLength;
        }
    }
}
