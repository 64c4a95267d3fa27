/*
 * Routes process-wide unhandled exceptions and unobserved task exceptions to CrashReportGenerator.
 * Register and Unregister attach and detach both handlers on the static events. Every handled
 * exception goes through HandleSafely, which passes no log path, so reports raised from here carry
 * a null Log field.
 */
using MiviDex.Host.Abstractions;
using Microsoft.Extensions.Logging;

namespace MiviDex.Host.Services;

internal class DefaultExceptionHandler : IExceptionHandler
{
    private readonly CrashReportGenerator _crashReportGenerator;
    private readonly ILogger<DefaultExceptionHandler> _logger;

    public DefaultExceptionHandler(CrashReportGenerator crashReportGenerator, ILogger<DefaultExceptionHandler> logger)
    {
        _crashReportGenerator = crashReportGenerator;
        _logger = logger;
    }

    public void Register()
    {
        AppDomain.CurrentDomain.UnhandledException += CurrentDomainOnUnhandledException;
        TaskScheduler.UnobservedTaskException += TaskSchedulerOnUnobservedTaskException;
        _logger.LogInformation("DefaultExceptionHandler registered.");
    }

    public void Unregister()
    {
        AppDomain.CurrentDomain.UnhandledException -= CurrentDomainOnUnhandledException;
        TaskScheduler.UnobservedTaskException -= TaskSchedulerOnUnobservedTaskException;
        _logger.LogInformation("DefaultExceptionHandler unregistered.");
    }

    private void TaskSchedulerOnUnobservedTaskException(object? sender, UnobservedTaskExceptionEventArgs e)
    {
        HandleSafely(e.Exception);
        // Marks the exception as observed after the report step, so the runtime treats it as
        // handled.
        e.SetObserved();
    }

    private void CurrentDomainOnUnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
        // ExceptionObject can be something other than an Exception; such objects produce no
        // report.
        if (e.ExceptionObject is Exception ex)
        {
            HandleSafely(ex);
        }
    }

    private void HandleSafely(Exception exception)
    {
        try
        {
            // Any failure in report generation is logged here, so nothing propagates out of the
            // event handler.
            _crashReportGenerator.HandleException(exception, null);
        }
        catch (Exception handlerEx)
        {
            _logger.LogError(handlerEx, "Crash report generation failed");
        }
    }
}
