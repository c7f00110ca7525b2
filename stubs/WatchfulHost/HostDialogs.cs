// Stand-in for the Windows head's dialogs (alerts, action sheets, prompts): there is no screen, so
// each dialog is printed and kept, and answered as a user would: accept, the first choice of an
// action sheet, the initial text of a prompt. MAUI asks the window's services for these answers
// under its dialog keys.
using System.Collections.Concurrent;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;

namespace WatchfulHost;

public sealed class HostDialogs(Action<string> print)
{
    /// <summary>"Title: message" of every dialog shown, oldest first.</summary>
    public ConcurrentQueue<string> Shown { get; } = new();

    private Task<bool> Alert(Page page, AlertArguments alert)
    {
        Show(alert.Title, alert.Message);
        return Task.FromResult(alert.Accept is not null);
    }

    private Task<string> ActionSheet(Page page, ActionSheetArguments sheet)
    {
        Show(sheet.Title, string.Join(", ", sheet.Buttons));
        return Task.FromResult(sheet.Buttons.FirstOrDefault() ?? sheet.Cancel);
    }

    private Task<string> Prompt(Page page, PromptArguments prompt)
    {
        Show(prompt.Title, prompt.Message);
        return Task.FromResult(prompt.InitialValue);
    }

    private void Show(string title, string message)
    {
        Shown.Enqueue($"{title}: {message}");
        print($"[DIALOG] {title}: {message}");
    }

    /// <summary>
    /// The app's services, with these answers under the keys MAUI asks for.
    /// </summary>
    public IServiceProvider Services(IServiceProvider appServices) => new WithDialogs(appServices, this);

    private sealed class WithDialogs(IServiceProvider inner, HostDialogs dialogs) : IServiceProvider, IKeyedServiceProvider
    {
        public object? GetService(Type serviceType) => inner.GetService(serviceType);

        public object? GetKeyedService(Type serviceType, object? serviceKey) => serviceKey switch
        {
            "Microsoft.Maui.Controls.DisplayAlert" => (Func<Page, AlertArguments, Task<bool>>)dialogs.Alert,
            "Microsoft.Maui.Controls.DisplayActionSheet" => (Func<Page, ActionSheetArguments, Task<string>>)dialogs.ActionSheet,
            "Microsoft.Maui.Controls.DisplayPrompt" => (Func<Page, PromptArguments, Task<string>>)dialogs.Prompt,
            _ => (inner as IKeyedServiceProvider)?.GetKeyedService(serviceType, serviceKey)
        };

        public object GetRequiredKeyedService(Type serviceType, object? serviceKey) =>
            GetKeyedService(serviceType, serviceKey) ?? throw new InvalidOperationException($"No service for {serviceType} under {serviceKey}.");
    }
}
