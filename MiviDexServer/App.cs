using System.Diagnostics.CodeAnalysis;
using Microsoft.Extensions.DependencyInjection;

namespace MiviDex.Interface;

/// <summary>
/// Stand-in for the WPF shell's App (002 App.xaml.cs) in the headless program: what the shell's
/// start-up (ApplicationHostService) takes from it. There is no UI thread: the main-thread context
/// posts to the thread pool and work for the main thread runs at once; services are the running
/// host's.
/// </summary>
public static class App
{
    public static SynchronizationContext MainThreadContext { get; } = new();

    /// <summary>The services of the host the program built.</summary>
    internal static IServiceProvider? Services { get; set; }

    public static void RunOnMainThread(Action action) => action();

    public static T? GetService<T>() where T : class => Services?.GetService<T>();

    public static bool TryGetService<T>([NotNullWhen(true)] out T? service) where T : class
    {
        service = GetService<T>();
        return service != null;
    }
}
