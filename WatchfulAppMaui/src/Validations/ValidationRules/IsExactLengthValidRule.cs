/*
 * Passes only string values whose length is exactly ExactLength, which defaults to 9. Null and
 * non-string values fail.
 */
namespace WatchfulAppMaui.Validations.ValidationRules;

public class IsExactLengthValidRule<T> : IValidationRule<T>
{
    private uint exactLength;

    public IsExactLengthValidRule()
    {
        ExactLength = 9;
    }
    public string ValidationMessage { get; set; } = "";
    public uint ExactLength
    {
        get => exactLength;
        // Setting the length also rewrites ValidationMessage, so a custom message must be assigned
        // after the length.
        set
        {
            exactLength = value;
            ValidationMessage = $"Field needs to have an exact length of {value}.";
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
            // With the default, "123456789" passes and "12345678" fails.
            return Convert.ToString(value)?.Length == ExactLength;
        }
    }
}
