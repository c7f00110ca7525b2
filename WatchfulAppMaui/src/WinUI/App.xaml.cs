using Microsoft.Maui;
using Microsoft.Maui.Hosting;

#nullable disable
namespace WatchfulAppMaui.WinUI
{
    /// <summary>
    /// Provides application-specific behavior to supplement the default Application class.
    /// </summary>
    public partial class App : MauiWinUIApplication
    {
        /// <summary>
        /// Initializes the singleton instance of the <see cref="T:WatchfulAppMaui.WinUI.App" /> class. This defines the logical execution and is the first line of the execution. Everything at runtime is starting from this point.
        /// </summary>
        public App() => this.InitializeComponent();

        /// <inheritdoc />
        protected override MauiApp CreateMauiApp() => MauiProgram.CreateMauiApp();
    }
}
