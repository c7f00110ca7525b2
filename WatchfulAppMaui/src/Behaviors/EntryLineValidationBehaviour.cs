namespace WatchfulAppMaui.Behaviors;

/// <summary>
/// The same tint for a single-line entry.
/// </summary>
public class EntryLineValidationBehaviour : EditorValidationBehavior
{
}
