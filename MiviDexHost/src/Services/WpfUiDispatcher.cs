/*
 * Runs callbacks on the WPF application's dispatcher thread. Invoke blocks until the callback
 * finishes, while InvokeAsync returns a task that completes with the callback or its result.
 */
using MiviDex.Host.Abstractions;
using System.Windows;

namespace MiviDex.Host.Services;

internal sealed class WpfUiDispatcher : IUiDispatcher
{
    public void Invoke(Action callback)
    {
        Application.Current.Dispatcher.Invoke(callback);
    }

    public Task InvokeAsync(Action callback)
    {
        return Application.Current.Dispatcher.InvokeAsync(callback).Task;
    }

    public Task<T> InvokeAsync<T>(Func<T> callback)
    {
        return Application.Current.Dispatcher.InvokeAsync(callback).Task;
    }
}
