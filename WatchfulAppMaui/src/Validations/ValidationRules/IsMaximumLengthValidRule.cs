/*
 * Passes only string values whose length is at most MaximumLength, which defaults to 10. Null and
 * non-string values fail.
 */
namespace WatchfulAppMaui.Validations.ValidationRules;

public class IsMaximumLengthValidRule<T> : IValidationRule<T>
{
    private uint maximumLength;

    public IsMaximumLengthValidRule()
    {
        MaximumLength = 10;
    }
    public string ValidationMessage { get; set; } = "";
    public uint MaximumLength
    {
        get => maximumLength;
        // Assigning a length also overwrites ValidationMessage, so any custom message must be set
        // afterwards.
        set
        {
            maximumLength = value;
            ValidationMessage = $"Field has a maximum length of {value}.";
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
            // With the default, "" and "0123456789" pass, while an 11-character string fails.
            return Convert.ToString(value)?.Length <= MaximumLength;
        }
    }
}
