namespace MiviDex.Host.Abstractions;

/// <summary>
/// The host program's part of the startup: what runs once the user has signed in.
/// </summary>
public interface IAppStartupHandler
{
    Task<bool> OnLoginCompletedAsync(CancellationToken ct);
    void CloseMainWindow();
}
