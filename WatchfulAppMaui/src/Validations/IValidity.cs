namespace WatchfulAppMaui.Validations;

/// <summary>
/// A form field that validates itself and keeps the messages of the rules it failed.
/// </summary>
public interface IValidity
{
    bool IsValid { get; set; }
    IEnumerable<string> Errors { get; }
    bool Validate();
}

public interface IValidatable<T>
{
}
