using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Threading;
using MiviDex.Host.Abstractions;
using Microsoft.Extensions.Logging;

namespace MiviDex.Interface.Services.WpfAbstractions
{
    /// <summary>
    /// Routes domain, dispatcher and unobserved task exceptions to the crash callback, and keeps
    /// the app running through isolated dispatcher failures.
    /// </summary>
    internal class WpfExceptionHandler : IExceptionHandler
    {
        /// <summary>
        /// Dispatcher failures are counted over this sliding window; more than
        /// MAX_HANDLED_DISPATCHER_EXCEPTIONS inside it lets the process terminate.
        /// </summary>
        private static readonly TimeSpan DispatcherExceptionWindow = TimeSpan.FromSeconds(60);
        private const int MAX_HANDLED_DISPATCHER_EXCEPTIONS = 5;
        private readonly Queue<DateTime> _recentDispatcherExceptions = new();

        private readonly Action<Exception> _onUnhandledException;
        private readonly ILogger<WpfExceptionHandler> _logger;

        public WpfExceptionHandler(Action<Exception> onUnhandledException, ILogger<WpfExceptionHandler> logger)
        {
            _onUnhandledException = onUnhandledException;
            _logger = logger;
        }

        public void Register()
        {
            AppDomain.CurrentDomain.UnhandledException += CurrentDomainOnUnhandledException;
            // Application.Current must already exist when Register is called, or this line throws.
            System.Windows.Application.Current.DispatcherUnhandledException += DispatcherOnUnhandledException;
            System.Threading.Tasks.TaskScheduler.UnobservedTaskException += TaskSchedulerOnUnobservedTaskException;

            _logger.LogInformation("WpfExceptionHandler registered.");
        }

        public void Unregister()
        {
            try
            {
                AppDomain.CurrentDomain.UnhandledException -= CurrentDomainOnUnhandledException;
                System.Threading.Tasks.TaskScheduler.UnobservedTaskException -= TaskSchedulerOnUnobservedTaskException;

                var app = System.Windows.Application.Current;
                if (app != null)
                {
                    // The dispatcher event is detached on the UI thread; from another thread the
                    // detach is posted and may run after this method returns.
                    if (app.Dispatcher.CheckAccess())
                    {
                        app.DispatcherUnhandledException -= DispatcherOnUnhandledException;
                    }
                    else
                    {
                        app.Dispatcher.InvokeAsync(() =>
                        {
                            app.DispatcherUnhandledException -= DispatcherOnUnhandledException;
                        });
                    }
                }
            }
            // Edge case where during pogram exit Application.Current is null after the check has been done
            catch (NullReferenceException)
            { }

            _logger.LogInformation("WpfExceptionHandler unregistered.");
        }

        private void TaskSchedulerOnUnobservedTaskException(object? sender, UnobservedTaskExceptionEventArgs e)
        {
            ReportSafely(e.Exception);
            // Marking the task exception as observed keeps the runtime from escalating it after it
            // has been reported.
            e.SetObserved();
        }

        private void DispatcherOnUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // WebView2's native COM object is released on the GC finalizer thread, where the CLR
            // probes the uninitialized HwndSource COM view, raising an unrelated (InvalidCastException)
            // that surfaces here. By this point the window and its surface components are already
            // disposed, so the host's cleanup has finished and rethrowing would only crash the app
            // during an otherwise-clean shutdown (e.g. a patch restart). Suppress just this case.
            if (IsWebView2FinalizerException(e.Exception))
            {
                e.Handled = true;
                _logger.LogWarning(e.Exception, "Suppressed known WebView2 COM finalization exception during shutdown.");
                return;
            }

            // Reported before the storm check, so every dispatcher failure reaches the callback,
            // including the one that ends the process.
            ReportSafely(e.Exception);

            // A single dispatcher message failing is often recoverable (e.g. a transient
            // native callback or a single bad send). Don't tear the whole process down for it.
            // Only let the event fall through if we're seeing a storm of them — at that point
            // the loop itself is likely the problem, and continuing would only mask a hang.
            if (IsDispatcherExceptionStorm())
            {
                _logger.LogCritical(e.Exception,
                    "Repeated dispatcher exceptions within {Window}s — letting the application terminate.",
                    DispatcherExceptionWindow.TotalSeconds);
                // Leaving Handled false lets WPF's default handling terminate the application.
                return;
            }

            e.Handled = true;
            _logger.LogError(e.Exception,
                "Unhandled dispatcher exception was suppressed; the application continues in a possibly degraded state.");
        }

        /// <summary>
        /// Records this failure and returns true once more than 5 fall within 60 seconds. For
        /// example, a sixth failure 50 seconds after the first gives a count of 6 and returns true.
        /// </summary>
        private bool IsDispatcherExceptionStorm()
        {
            // Dispatcher failures normally arrive on the UI thread, but the lock keeps the queue
            // consistent if one arrives from elsewhere.
            lock (_recentDispatcherExceptions)
            {
                var now = DateTime.UtcNow;
                _recentDispatcherExceptions.Enqueue(now);

                // Drop timestamps older than the sliding window
                while (_recentDispatcherExceptions.Count > 0
                       && now - _recentDispatcherExceptions.Peek() > DispatcherExceptionWindow)
                {
                    _recentDispatcherExceptions.Dequeue();
                }

                // The entry just added is counted, so the first five failures in a window are all
                // suppressed.
                return _recentDispatcherExceptions.Count > MAX_HANDLED_DISPATCHER_EXCEPTIONS;
            }
        }

        private void CurrentDomainOnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            if (e.ExceptionObject is Exception ex)
            {
                ReportSafely(ex);
            }
        }

        /// <summary>
        /// Exceptions thrown by the crash callback are logged and swallowed so that one failure
        /// cannot cascade out of a global handler.
        /// </summary>
        private void ReportSafely(Exception exception)
        {
            try
            {
                _onUnhandledException(exception);
            }
            catch (Exception handlerException)
            {
                _logger.LogError(handlerException, "Crash report generation failed");
            }
        }

        /// <summary>
        /// Matches on stack-trace text only; both markers plus the exception type must be present,
        /// so other InvalidCastExceptions are still reported.
        /// </summary>
        private static bool IsWebView2FinalizerException(Exception? e)
        {
            return e is InvalidCastException
                   && e.StackTrace is not null
                   && e.StackTrace.Contains("WebView2")
                   && e.StackTrace.Contains("HwndHost.Finalize");
        }
    }
}
