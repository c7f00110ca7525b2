/*
 * Observable, validatable state for a picker that selects an enum value, with the picker index
 * offset by one. BindableValue 0 means no option is selected, and n+1 stands for enum value n.
 * Setting BindableValue stores the zero-based index and sets Value, falling back to DefaultValue
 * for negative indices. Validate runs each enum picker rule against that stored index, keeps the
 * messages of failing rules in Errors and sets IsValid from them.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Collections.Generic;
using System.Linq;
using WatchfulAppMaui.Validations.ValidationRules;

namespace WatchfulAppMaui.Validations;
public class ValidatableEnumPickerItem<TEnum> : ObservableObject, IValidity
    where TEnum : Enum
{
    public List<IEnumPickerValidationRule<TEnum>> EnumPickerValidations { get; } = new List<IEnumPickerValidationRule<TEnum>>();
    public List<IValidatable<TEnum>> OtherValidations { get; } = new List<IValidatable<TEnum>>();

    private IEnumerable<string> errors;
    public IEnumerable<string> Errors
    {
        get => errors;
        private set => SetProperty(ref errors, value);
    }
    public ValidatableEnumPickerItem(TEnum defaultValue)
    {
        // A stored index of -1 makes BindableValue read 0 and IsInvalidOptionSelected true. That
        // holds even though Value starts as the default.
        internalValue = -1;
        isValid = true;
        errors = Enumerable.Empty<string>();
        DefaultValue = defaultValue;
        Value = defaultValue;
    }

    public TEnum DefaultValue { get; init; }

    private bool isValid;

    public bool IsValid
    {
        get => isValid;
        set => SetProperty(ref isValid, value);
    }

    private TEnum enumValue;
    public TEnum Value
    {
        get => enumValue;
        set
        {
            SetProperty(ref enumValue, value);
        }
    }

    private int internalValue;

    public int BindableValue
    {
        get => internalValue + 1;
        set
        {
            var sanitizedValue = value - 1;

            object parsed;
            // Example: BindableValue 0 gives index -1, so Value becomes DefaultValue.
            // BindableValue 3 gives index 2, which parses, so Value becomes the enum member with
            // value 2. A numeric string parses even when it is not a defined member, so only
            // negative indices fall back.
            if (!Enum.TryParse(typeof(TEnum), sanitizedValue.ToString(), out parsed) || sanitizedValue < 0)
            {
                Value = DefaultValue;
            }
            else
            {
                Value = (TEnum)Enum.ToObject(typeof(TEnum), parsed);
            }
            // The index is stored after Value is set. Readers notified of the Value change can
            // still see the previous BindableValue.
            SetProperty(ref internalValue, sanitizedValue);
        }
    }

    public bool IsInvalidOptionSelected => BindableValue == 0;
    public void SetBindableValue(TEnum value)
    {
        // Unboxing to int needs an int-based enum; any other underlying type throws
        // InvalidCastException. Example: a member with value 2 gives BindableValue 3 and index 2.
        BindableValue = (int)(object)value + 1;
    }

    public void SetDefault()
    {
        BindableValue = 0;
    }

    public bool Validate()
    {
        // Rules check the zero-based index, so an untouched or reset item passes -1. ToArray runs
        // the rules once, so reading Errors later does not run them again.
        Errors = EnumPickerValidations
            ?.Where(v => !v.Check(internalValue))
            .Select(v => v.ValidationMessage)
            .ToArray()
            ?? Enumerable.Empty<string>();

        IsValid = !Errors.Any();

        return IsValid;
    }
}
