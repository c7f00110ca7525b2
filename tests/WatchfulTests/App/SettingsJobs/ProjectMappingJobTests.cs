/*
 * Runs each of the ten export buttons on the project mapping page for the chosen project and opens
 * the zip file each one reports saving.
 */
using System.IO.Compression;
using System.Text.RegularExpressions;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using WatchfulAppMaui.Views;

namespace WatchfulTests.App.SettingsJobs;

[Collection(nameof(AppCollection))]
public class ProjectMappingJobTests(RunningApp app)
{
    [Fact]
    public async Task EachPlotterExportButtonWritesItsZipWithTheReadMe()
    {
        await app.ChosenAsync();
        var page = app.OnMainThread(() => app.Get<ProjectMappingPage>());
        var buttons = ((IVisualTreeElement)page).GetVisualTreeDescendants().OfType<Button>().ToList();

        Assert.Equal(10, buttons.Count);
        foreach (var button in buttons)
        {
            var shown = Assert.Single(await app.Tap(() => ((IAsyncRelayCommand)button.Command).ExecuteAsync(null)));
            // The path is captured from between the quotes of the success message, and the button
            // text labels any failure.
            var saved = Regex.Match(shown, "^Success: File is saved to '(.+)'\\.$");
            Assert.True(saved.Success, $"{button.Text}: {shown}");
            using var zip = ZipFile.OpenRead(saved.Groups[1].Value);
            // Each zip must hold a non-empty READ_ME.pdf, matched case-insensitively, plus at
            // least one other entry.
            Assert.Contains(zip.Entries, e => e.Name.Equals("READ_ME.pdf", StringComparison.OrdinalIgnoreCase) && e.Length > 0);
            Assert.True(zip.Entries.Count > 1, button.Text);
        }
    }
}
