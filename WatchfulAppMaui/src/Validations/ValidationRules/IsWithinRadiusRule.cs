/*
 * Validation rule that holds a maximum distance and a failure message, which is rebuilt from the
 * distance each time the distance is assigned.
 */
namespace WatchfulAppMaui.Validations.ValidationRules;

public class IsWithinRadiusRule<T> : IValidationRule<T>
{
    private double maximumDistance;

    public IsWithinRadiusRule(double maximumDistance)
    {
        // Assigning through the property rather than the field is what gives ValidationMessage its
        // first value, so a new rule starts with a message quoting its distance.
        MaximumDistance = maximumDistance;
    }
    /// <summary>
    /// The setter replaces ValidationMessage with the distance text, so any message set earlier is
    /// lost.
    /// </summary>
    public double MaximumDistance
    {
        get => maximumDistance;
        set
        {
            maximumDistance = value;
            ValidationMessage = $"Target Position must be within {value} nms.";
        }
    }
    public string ValidationMessage { get; set; }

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
            return false;
        }
    }
}
