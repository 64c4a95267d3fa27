namespace MiviDex.Host.Abstractions;

/// <summary>
/// The host program's steps around the generic host's start and stop.
/// </summary>
public interface IAppLifecycleHooks
{
    Task OnHostStartingAsync(CancellationToken ct);
    Task OnHostStartedAsync(CancellationToken ct);
    Task OnHostStoppingAsync(CancellationToken ct);
    void OnInitializationError(Exception ex);
}
