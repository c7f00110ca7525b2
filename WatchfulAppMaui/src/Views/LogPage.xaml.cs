/*
 * Builds a page that shows the text of an observable log in a label, with buttons to write test
 * log lines, copy the shown text to the clipboard and open the logs folder on Windows. The
 * constructor first sets the view model as the binding context, then CreateLogLabel replaces it
 * with the log source, so the label's "LogLines" binding resolves against the log source.
 */
using CommunityToolkit.Maui.Markup;
using Microsoft.Extensions.Logging;
using WatchfulAppMaui.ViewModels;

namespace WatchfulAppMaui.Views
{
    public class LogPage : FooterPage
    {
        /// <summary>
        /// Static, so the number in test messages keeps rising across every LogPage instance; after
        /// two clicks the messages end in #2.
        /// </summary>
        private static int counter = 0;
        private readonly Label observableLoggingLabel;

        public LogPage(LogViewModel logViewModel, ObservableLog logSource, ILogger<LogPage> logger)
        {
            BindingContext = logViewModel;
            // After this call the page's binding context is the log source, not the view model set
            // above.
            observableLoggingLabel = CreateLogLabel(logSource);

            var grid = new Grid();
            // Star row gives the log label all height left over once the auto-sized button row
            // below is measured.
            grid.RowDefinitions.Add(new RowDefinition(GridLength.Star));
            grid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));

            grid.Children.Add(observableLoggingLabel.Row(0));
            grid.Children.Add(CreateActionButtons(logger).Row(1));

            this.Content = grid;
        }

        private Label CreateLogLabel(ObservableLog logSource)
        {
            var lb = new Label() { Margin = 10};
            // No source is given, so the binding follows the page's binding context, which the
            // next line sets.
            lb.SetBinding(Label.TextProperty, "LogLines");
            BindingContext = logSource;
            return lb;
        }

        private HorizontalStackLayout CreateActionButtons(ILogger<LogPage> logger)
        {
            var hsl = new HorizontalStackLayout 
            { 
                Spacing = 5
            };
            hsl.Children.Add(new Button()
            {
                Text = "Test Logging"
            }.Invoke(b => b.Clicked += (s, e) => TestLoggingButton_Clicked(logger)));
            hsl.Children.Add(new Button()
            {
                Text = "Copy To Clipboard"
            }.Invoke(b => b.Clicked += (s, e) => CopyTextButton_Clicked(observableLoggingLabel.Text)));
            hsl.Children.Add(new Button()
            {
                Text = "Open App Logs Folder"
            }.Invoke(b => b.Clicked += (s, e) => LogsFolderButton_Clicked(logger)));
            return hsl;
        }

        /// <summary>
        /// Writes one line per level from trace to critical; which of them appear depends on the
        /// logger's configured minimum level.
        /// </summary>
        private static void TestLoggingButton_Clicked(ILogger logger)
        {
            counter++;
            logger.LogTrace($"This is a log line on TRACE level #{counter}.");
            logger.LogDebug($"This is a log line on DEBUG level #{counter}.");
            logger.LogInformation($"This is a log line on INFO level #{counter}.");
            logger.LogWarning($"This is a log line on WARNING level #{counter}.");
            logger.LogError($"This is a log line on ERROR level #{counter}.");
            logger.LogCritical($"This is a log line on CRITICAL level #{counter}.");
        }

        private static async void CopyTextButton_Clicked(string textToBeCopied)
        {
            // Clipboard access is run on the UI thread; the handler is async void, so a failure
            // here is not caught by the caller.
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                await Clipboard.Default.SetTextAsync(textToBeCopied);
            });
        }

        private static void LogsFolderButton_Clicked(ILogger logger)
        {
            try
            {
                if (OperatingSystem.IsWindows())
                {
                    System.Diagnostics.Process.Start("explorer.exe", "/open, " + WatchfulModels.Utilities.PathUtilities.GetApplicationDataLogsFolder());
                }
                else
                {
                    // If there is no current application or main page, no alert is shown.
                    Application.Current?.MainPage?.DisplayAlert("Information", "This feature is only supported on Windows.", "Ok");
                }
            } catch (Exception ex)
            {
                // Failures to start Explorer or to resolve the folder are logged instead of being
                // thrown out of the click handler.
                logger.LogError(ex, ex.Message);
            }
        }
    }
}
