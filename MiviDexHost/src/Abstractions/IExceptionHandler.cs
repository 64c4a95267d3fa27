namespace MiviDex.Host.Abstractions;

/// <summary>
/// Hooks the process-wide exception events for the lifetime of the host.
/// </summary>
public interface IExceptionHandler
{
    void Register();
    void Unregister();
}
