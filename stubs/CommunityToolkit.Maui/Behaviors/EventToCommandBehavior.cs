// Stand-in for CommunityToolkit.Maui's EventToCommandBehavior (CommunityToolkit.Maui.Behaviors):
// subscribes to the event named EventName on the element it is attached to and, when the event
// is raised, executes Command with CommandParameter (null while none is bound: no caller's
// command takes the event args, and a typed command refuses them), if the command can execute.
using System.Reflection;
using System.Windows.Input;
using Microsoft.Maui.Controls;

namespace CommunityToolkit.Maui.Behaviors;

public class EventToCommandBehavior : BaseBehavior<VisualElement>
{
    public static readonly BindableProperty CommandProperty =
        BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));

    public static readonly BindableProperty CommandParameterProperty =
        BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(EventToCommandBehavior));

    static readonly MethodInfo onEventRaisedMethod =
        typeof(EventToCommandBehavior).GetMethod(nameof(OnEventRaised), BindingFlags.NonPublic | BindingFlags.Instance)!;

    EventInfo? eventInfo;
    Delegate? eventHandler;

    public string? EventName { get; set; }

    public ICommand? Command
    {
        get => (ICommand?)GetValue(CommandProperty);
        set => SetValue(CommandProperty, value);
    }

    public object? CommandParameter
    {
        get => GetValue(CommandParameterProperty);
        set => SetValue(CommandParameterProperty, value);
    }

    protected override void OnAttachedTo(VisualElement bindable)
    {
        base.OnAttachedTo(bindable);
        if (string.IsNullOrWhiteSpace(EventName))
        {
            return;
        }

        eventInfo = bindable.GetType().GetRuntimeEvent(EventName)
            ?? throw new ArgumentException($"{nameof(EventToCommandBehavior)}: no event '{EventName}' on {bindable.GetType().Name}.");
        eventHandler = onEventRaisedMethod.CreateDelegate(eventInfo.EventHandlerType!, this);
        eventInfo.AddEventHandler(bindable, eventHandler);
    }

    protected override void OnDetachingFrom(VisualElement bindable)
    {
        if (eventInfo is not null && eventHandler is not null)
        {
            eventInfo.RemoveEventHandler(bindable, eventHandler);
        }
        eventInfo = null;
        eventHandler = null;
        base.OnDetachingFrom(bindable);
    }

    void OnEventRaised(object? sender, object? eventArgs)
    {
        var parameter = CommandParameter;
        if (Command?.CanExecute(parameter) == true)
        {
            Command.Execute(parameter);
        }
    }
}
