using System;
using System.Runtime.ExceptionServices;

namespace WatchfulAppMaui.Helpers
{
    public static class MauiExceptions
    {
        static Exception? _lastFirstChanceException;

        public static event UnhandledExceptionEventHandler? UnhandledException;

        /// <summary>
        /// The static constructor runs on first use of this class, so the WinUI Application.Current
        /// must already exist by then.
        /// </summary>
        static MauiExceptions()
        {
            //Catch unhandled exceptions
            AppDomain.CurrentDomain.UnhandledException += (sender, args) =>
            {
                UnhandledException?.Invoke(sender, args);
            };

            //Catch exceptions before they are maybe handled try..catch
            AppDomain.CurrentDomain.FirstChanceException += (_, args) =>
            {
                // This records every first-chance exception, including ones later caught. The
                // substitute used below may therefore not be the real cause.
                _lastFirstChanceException = args.Exception;
            };

            //Catch exceptions by Microsoft.UI.Xaml.Application
            global::Microsoft.UI.Xaml.Application.Current.UnhandledException += (sender, args) =>
            {
                Exception exception = args.Exception;

                //Because Microsoft.UI.Xaml.Application's exceptions overrides orginal exceptions with a generic one, we are going to try to count on First exception
                if (exception.StackTrace is null)
                    exception = _lastFirstChanceException!;

                // WinUI errors are always reported as terminating.
                UnhandledException?.Invoke(sender, new UnhandledExceptionEventArgs(exception, true));
            };
        }
    }
}
