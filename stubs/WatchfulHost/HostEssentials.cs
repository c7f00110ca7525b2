// Stand-in for the Windows head's Essentials services the app calls (the file picker, the browser
// and the clipboard), which on plain net10.0 throw "not implemented": there is no screen, so the
// file picker answers with the file WATCHFUL_FILEPICKER_FILE names (a cancelled pick when unset),
// the browser prints the address it is asked to open, and the clipboard keeps and prints the text.
// MAUI hands them out as FilePicker.Default, Browser.Default and Clipboard.Default.
using System.Reflection;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Storage;

namespace WatchfulHost;

public sealed class HostEssentials(Action<string> print) : IFilePicker, IBrowser, IClipboard
{
    private volatile string? text;

    public Task<FileResult?> PickAsync(PickOptions? options = null)
    {
        var file = Environment.GetEnvironmentVariable("WATCHFUL_FILEPICKER_FILE");
        print($"[FILEPICKER] {file ?? "cancelled"}");
        return Task.FromResult(string.IsNullOrEmpty(file) ? null : new FileResult(file));
    }

    public Task<IEnumerable<FileResult?>> PickMultipleAsync(PickOptions? options = null) => throw new NotSupportedException();

    public Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options)
    {
        print($"[BROWSER] {uri}");
        return Task.FromResult(true);
    }

    public bool HasText => !string.IsNullOrEmpty(text);

    public event EventHandler<EventArgs>? ClipboardContentChanged;

    public Task SetTextAsync(string? text)
    {
        this.text = text;
        print($"[CLIPBOARD] {text}");
        ClipboardContentChanged?.Invoke(this, EventArgs.Empty);
        return Task.CompletedTask;
    }

    public Task<string?> GetTextAsync() => Task.FromResult(text);

    /// <summary>
    /// Makes these the services MAUI hands out, through the Essentials' own (internal) setters.
    /// </summary>
    public void SetAsDefaults()
    {
        foreach (var type in new[] { typeof(FilePicker), typeof(Browser), typeof(Clipboard) })
            type.GetMethod("SetDefault", BindingFlags.Static | BindingFlags.NonPublic)!.Invoke(null, [this]);
    }
}
