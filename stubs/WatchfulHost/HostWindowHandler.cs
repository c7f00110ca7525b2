// Stand-in for the Windows head's window handler: it draws nothing, and only hands the app's
// MauiContext (its services) to the elements of the window, which is how the Shell creates its
// pages through the container.
using Microsoft.Maui;

namespace WatchfulHost;

public sealed class HostWindowHandler(IMauiContext mauiContext) : IElementHandler
{
    public IMauiContext? MauiContext { get; private set; } = mauiContext;
    public object? PlatformView => null;
    public IElement? VirtualView { get; private set; }

    public void SetMauiContext(IMauiContext mauiContext) => MauiContext = mauiContext;
    public void SetVirtualView(IElement view) => VirtualView = view;
    public void UpdateValue(string property) { }
    public void Invoke(string command, object? args) { }
    public void DisconnectHandler() => VirtualView = null;
}
