/*
 * Extension methods that use reflection to copy public property values from one object to another,
 * matched by name, whatever the two types are. A property is copied only if it is readable on the
 * source and the same-named destination property has a non-private instance setter whose type is
 * assignable from the source type. CopyModifiedProperties also skips Id and Guid, and skips any
 * value that is the same reference as the destination's current value.
 */
using System.Reflection;

namespace WatchfulModels;

public static class ReflectionExtensions
{
    /// <summary>
    /// Copies every qualifying property, including Id and Guid, and throws a plain Exception if
    /// either argument is null. Protected and internal setters still qualify, because only private
    /// ones are excluded. If the destination type exposes two public properties with the same name,
    /// GetProperty throws.
    /// </summary>
    public static void CopyProperties(this object source, object destination)
    {
        // If the source or the destination is null then throw
        if (source == null || destination == null)
            throw new Exception("Source or/and Destination Objects are null");
        // Getting the Types of the objects
        Type typeDest = destination.GetType();
        // Types are matched with IsAssignableFrom, which ignores numeric widening. An int Count on
        // the source is copied into an object Count, but not into a long Count.
        Type typeSrc = source.GetType();
        
        // Iterate the Properties of the source instance and  
        // populate their destination counterparts
        var filteredProperties = typeSrc.GetProperties()
            .Select(srcProp => new
            {
                srcProp,
                targetProperty = typeDest.GetProperty(srcProp.Name)
            })
            .Where(x => x.srcProp.CanRead
                        && x.targetProperty != null
                        && (x.targetProperty.GetSetMethod(true) != null 
                            && !x.targetProperty.GetSetMethod(true).IsPrivate)
                        && ((x.targetProperty.GetSetMethod(true).Attributes & MethodAttributes.Static) == 0)
                        && x.targetProperty.PropertyType.IsAssignableFrom(x.srcProp.PropertyType))
            .Select(x => new
            {
                sourceProperty = x.srcProp,
                targetProperty = x.targetProperty
            });
        
        // The LINQ query is deferred, so the filtering runs while this loop enumerates it.
        foreach (var prop in filteredProperties)
        {
            prop.targetProperty.SetValue(destination, prop.sourceProperty.GetValue(source, null), null);
        }
    }

    /// <summary>
    /// Keeps Id and Guid out of the copy so the destination retains its identity. The != check
    /// compares object references, and value types are boxed anew on each GetValue. So ints,
    /// doubles and dates never compare equal and are always copied, and equal strings held in
    /// separate instances are copied too.
    /// </summary>
    public static void CopyModifiedProperties(this object source, object destination)
    {
        // If the source or the destination is null then throw
        if (source == null || destination == null)
            throw new Exception("Source or/and Destination Objects are null");
        // Getting the Types of the objects
        Type typeDest = destination.GetType(); 

        // Iterate the Properties of the source instance and  
        // populate their destination counterparts 
        var filteredProperties = source.GetType().GetProperties()
            .Select(srcProp => new
            {
                srcProp,
                targetProperty = typeDest.GetProperty(srcProp.Name)
            })
            .Where(x => x.srcProp.CanRead
                        && x.targetProperty != null
                        && (x.targetProperty.GetSetMethod(true) != null 
                            && !x.targetProperty.GetSetMethod(true).IsPrivate) 
                        && ((x.targetProperty.GetSetMethod(true).Attributes & MethodAttributes.Static) == 0)
                        && x.targetProperty.PropertyType.IsAssignableFrom(x.srcProp.PropertyType) 
                        && x.targetProperty.GetValue(destination, null) != x.srcProp.GetValue(source, null)
                        && x.srcProp.Name != "Id"
                        && x.srcProp.Name != "Guid")
            .Select(x => new
            {
                sourceProperty = x.srcProp,
                targetProperty = x.targetProperty
            });
        
        // Because the query is deferred, each destination value is compared just before that
        // property is set, after the earlier properties have already been copied.
        foreach (var prop in filteredProperties)
        {
            prop.targetProperty.SetValue(destination, prop.sourceProperty.GetValue(source, null), null);
        }
    }
}
