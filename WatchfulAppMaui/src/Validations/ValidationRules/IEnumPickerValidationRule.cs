namespace WatchfulAppMaui.Validations.ValidationRules;

/// <summary>
/// Checks an enum picker's underlying number, -1 while nothing is chosen.
/// </summary>
public interface IEnumPickerValidationRule<TEnum> where TEnum : Enum
{
    string ValidationMessage { get; set; }
    bool Check(int value);
}
