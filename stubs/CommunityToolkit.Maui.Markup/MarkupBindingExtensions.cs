// Stand-in for CommunityToolkit.Maui.Markup's binding extensions (CommunityToolkit.Maui.Markup):
// Bind, BindCommand, Assign and Invoke, setting real MAUI bindings and returning the receiver
// for chaining. The first parameter of Bind is named prop, as the app's calls name it.
using System.Linq.Expressions;
using System.Reflection;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;

namespace CommunityToolkit.Maui.Markup;

public static class MarkupBindingExtensions
{
    public static TBindable Bind<TBindable>(this TBindable bindable, BindableProperty prop, string path = Binding.SelfPath,
        BindingMode mode = BindingMode.Default, IValueConverter? converter = null, object? converterParameter = null,
        object? source = null) where TBindable : BindableObject
    {
        bindable.SetBinding(prop, new Binding(path, mode, converter, converterParameter, source: source));
        return bindable;
    }

    /// <summary>Binds the receiver's default property (a Label's Text) to path.</summary>
    public static TBindable Bind<TBindable>(this TBindable bindable, string path) where TBindable : BindableObject =>
        bindable.Bind(bindable switch
        {
            Label => Label.TextProperty,
            _ => throw new ArgumentException($"No default bindable property for {bindable.GetType().Name}."),
        }, path);

    /// <summary>
    /// Binds prop to the member chain read by getter on the binding context (for example
    /// vm => vm.A.B), following property changes along the chain; setter writes back in the
    /// two-way modes.
    /// </summary>
    public static TBindable Bind<TBindable, TBindingContext, TSource>(this TBindable bindable, BindableProperty prop,
        Expression<Func<TBindingContext, TSource>> getter, Action<TBindingContext, TSource>? setter = null,
        BindingMode mode = BindingMode.Default, IValueConverter? converter = null) where TBindable : BindableObject
    {
        var read = getter.Compile();
        var handlers = new List<Tuple<Func<TBindingContext, object?>, string>>();
        for (var member = getter.Body as MemberExpression; member is not null; member = member.Expression as MemberExpression)
        {
            var owner = Expression.Lambda<Func<TBindingContext, object?>>(
                Expression.Convert(member.Expression!, typeof(object)), getter.Parameters).Compile();
            handlers.Insert(0, Tuple.Create(owner, member.Member.Name));
        }

        bindable.SetBinding(prop, new TypedBinding<TBindingContext, TSource>(
            context =>
            {
                try
                {
                    return (read(context), true);
                }
                catch (NullReferenceException)
                {
                    return (default!, false);
                }
            },
            setter,
            handlers.ToArray()!)
        {
            Mode = mode,
            Converter = converter,
        });
        return bindable;
    }

    /// <summary>
    /// Binds the receiver's Command to path (on source when given) and, when parameterPath is
    /// given, its CommandParameter to parameterPath on the binding context.
    /// </summary>
    public static TBindable BindCommand<TBindable>(this TBindable bindable, string path, object? source = null,
        string? parameterPath = null) where TBindable : BindableObject
    {
        bindable.SetBinding(bindable.StaticBindableProperty("CommandProperty"), new Binding(path, source: source));
        if (parameterPath is not null)
        {
            bindable.SetBinding(bindable.StaticBindableProperty("CommandParameterProperty"), new Binding(parameterPath));
        }
        return bindable;
    }

    public static TBindable Assign<TBindable>(this TBindable bindable, out TBindable variable) where TBindable : BindableObject
    {
        variable = bindable;
        return bindable;
    }

    public static TBindable Invoke<TBindable>(this TBindable bindable, Action<TBindable> action) where TBindable : BindableObject
    {
        action(bindable);
        return bindable;
    }

    /// <summary>The public static BindableProperty field of the receiver's type, e.g. "TextProperty".</summary>
    internal static BindableProperty StaticBindableProperty(this BindableObject bindable, string name) =>
        bindable.GetType().GetField(name, BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy)?.GetValue(null) as BindableProperty
        ?? throw new ArgumentException($"{bindable.GetType().Name} has no {name}.");
}
