/*
 * Enum picker rule that passes a zero-based index only when it is not negative and is a defined
 * value of TEnum. The unselected index -1 therefore fails.
 */
using System;

namespace WatchfulAppMaui.Validations.ValidationRules;

public class IsEnumPickerItemValidRule<TEnum> : IEnumPickerValidationRule<TEnum>
    where TEnum : Enum
{
    public IsEnumPickerItemValidRule(string validationMessage = "This field is required")
    {
        ValidationMessage = validationMessage;
    }
    public string ValidationMessage { get; set; }

    public bool IsValid { get; set; }

    public bool Check(int value)
    {
        return Enum.IsDefined(typeof(TEnum), value) && value >= 0;
    }
}
