// Stand-in for the Windows head's window and page handlers: it draws nothing, and only hands the
// app's MauiContext (its services) to the elements of the window, which is how the Shell creates
// its pages through the container and how MAUI finds the host's dialogs.
using Microsoft.Maui;
using Microsoft.Maui.Graphics;

namespace WatchfulHost;

public sealed class HostWindowHandler(IMauiContext mauiContext) : IViewHandler
{
    public IMauiContext? MauiContext { get; private set; } = mauiContext;
    public object? PlatformView => null;
    public IElement? VirtualView { get; private set; }
    IView? IViewHandler.VirtualView => VirtualView as IView;
    public bool HasContainer { get; set; }
    public object? ContainerView => null;

    public void SetMauiContext(IMauiContext mauiContext) => MauiContext = mauiContext;
    public void SetVirtualView(IElement view) => VirtualView = view;
    public void UpdateValue(string property) { }
    public void Invoke(string command, object? args) { }
    public void DisconnectHandler() => VirtualView = null;
    public Size GetDesiredSize(double widthConstraint, double heightConstraint) => Size.Zero;
    public void PlatformArrange(Rect frame) { }
}
