namespace MiviDex.Host.Abstractions;

/// <summary>
/// Runs work on the UI thread.
/// </summary>
public interface IUiDispatcher
{
    void Invoke(Action callback);
    Task InvokeAsync(Action callback);
    Task<T> InvokeAsync<T>(Func<T> callback);
}
