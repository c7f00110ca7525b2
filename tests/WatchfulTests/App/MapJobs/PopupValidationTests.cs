/*
 * Drives the map popups' validation rules and distance editor as a user would and checks the
 * messages they return. Field builds a ValidatableObject from the given rules, and Errors sets a
 * value, validates and returns the messages, so each assertion reads as one input against its
 * expected errors. The last test builds a real control on the shared app's main thread.
 */
using WatchfulAppMaui.Validations;
using WatchfulAppMaui.Validations.ValidationRules;
using WatchfulModels.Enums;
using WatchfulModels.Utilities.Measurements;
using WatchfulAppMaui.CustomContentView;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace WatchfulTests.App.MapJobs;

/// <summary>The validation rules the map popups' fields rest on.</summary>
[Collection(nameof(AppCollection))]
public class PopupValidationTests(RunningApp app)
{
    private static ValidatableObject<string> Field(params IValidationRule<string>[] rules)
    {
        var field = new ValidatableObject<string>();
        field.Validations.AddRange(rules);
        return field;
    }

    /// <summary>
    /// The value is set and validated on the same field, so one field serves several inputs in
    /// turn; the null-forgiving operator lets null reach the rules.
    /// </summary>
    private static string[] Errors(ValidatableObject<string> field, string? value)
    {
        field.Value = value!;
        field.Validate();
        return field.Errors.ToArray();
    }

    [Fact]
    public void RequiredAndLengthRulesRefuseEmptyShortAndLongTextWithTheirMessages()
    {
        var name = Field(new IsRequiredRule<string>(), new IsMinimumLengthValidRule<string> { MinimumLength = 3 }, new IsMaximumLengthValidRule<string> { MaximumLength = 5 });
        Assert.Equal(new[] { "Field is required.", "Field has a minimum length of 3." }, Errors(name, ""));
        // Unlike the empty string, null also fails the maximum-length rule, so all three messages
        // come back.
        Assert.Equal(new[] { "Field is required.", "Field has a minimum length of 3.", "Field has a maximum length of 5." }, Errors(name, null));
        Assert.Equal(new[] { "Field has a maximum length of 5." }, Errors(name, "abcdef"));
        // Three spaces satisfy both length rules and pass the required rule, so whitespace counts
        // as a present value.
        Assert.Empty(Errors(name, "   "));
        Assert.True(name.IsValid);

        var exact = new IsExactLengthValidRule<string>();
        // The default exact length is 9: the nine-character text passes and the eight-character
        // one fails.
        Assert.Equal((true, false, "Field needs to have an exact length of 9."), (exact.Check("235010009"), exact.Check("23501000"), exact.ValidationMessage));
        Assert.False(new IsRequiredRule<object>().Check(42));
    }

    [Fact]
    public void DecimalAndIntegerRulesReadTheTextAndKeepItInRange()
    {
        var speed = Field(new IsDecimalRule<string>(), new IsDecimalValueValidRule<string>(0, 99.99, 2));
        Assert.Empty(Errors(speed, "12,5"));
        // 99.994 is expected to pass although it lies above 99.99 in its third decimal.
        Assert.Empty(Errors(speed, "99.994"));
        Assert.Equal(new[] { "Field has a maximum value of 99.99." }, Errors(speed, "100"));
        Assert.Equal(new[] { "Field has a minimum value of 0." }, Errors(speed, "-0.5"));
        Assert.Equal(new[] { "Field is required to be a decimal number.", "Field is not a decimal number." }, Errors(speed, "fast"));
        // A minimum of 10 above a maximum of 1 is refused when the rule is built.
        Assert.Throws<ArgumentException>(() => new IsDecimalValueValidRule<string>(10, 1));

        var (integer, unsigned) = (new IsIntegerRule<string>(), new IsUnsignedIntegerRule<string>());
        // 2147483648 is one past int.MaxValue, so it fails the integer rule, while 4294967295,
        // which is uint.MaxValue, passes the unsigned one.
        Assert.Equal((true, false, false), (integer.Check("-3"), integer.Check("1.0"), integer.Check("2147483648")));
        Assert.Equal((true, false), (unsigned.Check("4294967295"), unsigned.Check("-1")));
    }

    [Fact]
    public void AnEnumPickerIsRefusedOnItsPlaceholderAndOnAValueTheEnumDoesNotHold()
    {
        var rating = new ValidatableEnumPickerItem<ThreatRating>(ThreatRating.Pending);
        rating.EnumPickerValidations.Add(new IsEnumPickerItemValidRule<ThreatRating>());
        Assert.Equal((ThreatRating.Pending, false, true), (rating.Value, rating.Validate(), rating.IsInvalidOptionSelected));
        Assert.Equal(new[] { "This field is required" }, rating.Errors);

        rating.SetBindableValue(ThreatRating.High);
        Assert.Equal((ThreatRating.High, 3, true), (rating.Value, rating.BindableValue, rating.Validate()));

        // 9 is not a value of ThreatRating, so the picker is refused.
        rating.BindableValue = 9;
        Assert.False(rating.Validate());
        rating.SetDefault();
        Assert.Equal((ThreatRating.Pending, false), (rating.Value, rating.Validate()));
    }

    [Fact]
    public void TheDistanceEditorKeepsAFractionTypedOrConvertedIntoAnotherUnit()
    {
        // The editor is a MAUI control, so it is built and changed on the main thread and only the
        // two numbers come back out.
        var (typed, converted) = app.OnMainThread(() =>
        {
            var editor = new DistanceBearingEditor { Unit = MeasurementUnits.Meters };
            var controls = ((IVisualTreeElement)editor).GetVisualTreeDescendants();
            controls.OfType<Entry>().ElementAt(1).Text = "2.5";
            var typed = editor.Distance;
            controls.OfType<Picker>().Single().SelectedItem = nameof(MeasurementUnits.Feet);
            return (typed, editor.Distance);
        });
        Assert.Equal(2.5, typed);
        // After the unit changes to feet, the distance must equal the library's conversion of 2.5
        // m to within 1e-9.
        Assert.Equal(MeasurementUnit.ConvertValue(MeasurementUnits.Meters, MeasurementUnits.Feet, 2.5), converted, 1e-9);
    }
}
