// Stand-in for CommunityToolkit.Maui's Toast (CommunityToolkit.Maui.Alerts) with IToast and
// ToastDuration (CommunityToolkit.Maui.Core). This machine has no screen, so Show shows nothing
// and completes at once.
using CommunityToolkit.Maui.Core;

namespace CommunityToolkit.Maui.Alerts
{
    public class Toast : IToast
    {
        public static IToast Make(string message, ToastDuration duration = ToastDuration.Short, double textSize = 14) =>
            new Toast();

        public Task Show(CancellationToken token = default) => Task.CompletedTask;
    }
}

namespace CommunityToolkit.Maui.Core
{
    public interface IToast
    {
        Task Show(CancellationToken token = default);
    }

    public enum ToastDuration
    {
        Short,
    }
}
