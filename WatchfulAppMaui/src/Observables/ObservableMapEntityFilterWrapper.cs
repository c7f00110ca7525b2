/*
 * Exposes a MapEntityFilterWrapper to bindings, writing IsActive and Description back into the
 * wrapped instance with change notification, while Filter can only be read.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using WatchfulModels;
using WatchfulModels.Enums;

namespace WatchfulAppMaui.Observables;

public class ObservableMapEntityFilterWrapper : ObservableObject
{
    private readonly MapEntityFilterWrapper mapEntityFilterWrapper;

    public ObservableMapEntityFilterWrapper(MapEntityFilterWrapper mapEntityFilterWrapper)
        => this.mapEntityFilterWrapper = mapEntityFilterWrapper;

    /// <summary>
    /// Filter has no setter and raises no notification; each read takes the value from the wrapped
    /// object.
    /// </summary>
    public MapEntityFilter Filter => mapEntityFilterWrapper.Filter;

    public bool IsActive
    {
        get => mapEntityFilterWrapper.IsActive;
        set => SetProperty(mapEntityFilterWrapper.IsActive, value, mapEntityFilterWrapper, (f, p) => f.IsActive = p);
    }

    public string Description
    {
        get => mapEntityFilterWrapper.Description;
        set => SetProperty(mapEntityFilterWrapper.Description, value, mapEntityFilterWrapper, (f, p) => f.Description = p);
    }
}
