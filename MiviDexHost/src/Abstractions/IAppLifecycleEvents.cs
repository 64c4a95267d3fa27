namespace MiviDex.Host.Abstractions;

public interface IAppLifecycleEvents
{
    /// <summary>
    /// Raised once the application services have been started after login.
    /// </summary>
    event EventHandler? ApplicationStarted;

    /// <summary>
    /// Raised once every startup step has finished and the app is usable.
    /// </summary>
    event EventHandler? ApplicationLoadComplete;
}
