/*
 * A value paired with rules of its type. Validate checks Value against every rule in Validations,
 * stores the messages of the failing ones in Errors, and sets IsValid true only when none fail.
 * Before the first Validate call the object reads as valid with no errors. Changing Value does not
 * validate it again by itself.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using WatchfulAppMaui.Validations.ValidationRules;
namespace WatchfulAppMaui.Validations;
public class ValidatableObject<T> : ObservableObject, IValidity
{
    public List<IValidationRule<T>> Validations { get; } = new List<IValidationRule<T>>();

    private IEnumerable<string> _errors;
    public IEnumerable<string> Errors
    {
        get => _errors;
        private set => SetProperty(ref _errors, value);
    }

    private bool _isValid;
    public bool IsValid
    {
        get => _isValid;
        set => SetProperty(ref _isValid, value);
    }

    private T _value;
    public T Value
    {
        get => _value;
        set => SetProperty(ref _value, value);
    }

    public ValidatableObject()
    {
        _isValid = true;
        _errors = Enumerable.Empty<string>();
    }

    public bool Validate()
    {
        // ToArray makes the failing messages fixed at this call, instead of rerunning Check each
        // time Errors is enumerated.
        Errors = Validations
            ?.Where(v => !v.Check(Value))
            .Select(v => v.ValidationMessage)
            .ToArray()
            ?? Enumerable.Empty<string>();

        IsValid = !Errors.Any();

        return IsValid;
    }
}
