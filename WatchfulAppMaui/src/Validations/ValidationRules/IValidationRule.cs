/*
 * Checks one value of type T, with a message for failure.
 */
namespace WatchfulAppMaui.Validations.ValidationRules;

public interface IValidationRule<T>
{
    string ValidationMessage { get; set; }
    bool Check(T value);
}
