using System.Threading;
using MiviDex.Web.Config;
using MiviDex.Common.Hotkey;

namespace MiviDex.Web.Services;

/// <summary>
/// Lifecycle service that installs the global keyboard hook and routes key events to the
/// configured hotkey sources. The hook is only installed when hotkeys are enabled and at
/// least one enabled source has at least one active binding — otherwise no hook is an active
/// part of the app's operation. Reevaluated whenever the config toggle or a binding set changes.
/// </summary>
public partial class GlobalHotKeyRegistration(
    AppConfig appConfig,
    IEnumerable<IHotkeySource> sources,
    ILogger<GlobalHotKeyRegistration> logger
) : IHostedService {
    /// <summary>
    /// Copied once at construction so every dispatch and reevaluation walks the same fixed set of
    /// sources.
    /// </summary>
    private readonly IHotkeySource[] _sources = [.. sources];
    private readonly Lock _hookLock = new();
    private GlobalHotKey? _globalHotKey;

    private void OnKeyPressed(object? sender, KeyWithModifiers e) => DispatchKeyDown(e);

    /// <summary>
    /// Each source is isolated in its own try block: one source throwing is logged and the
    /// remaining sources still see the key. Every enabled source is offered the key, even after one
    /// reports it handled.
    /// </summary>
    internal void DispatchKeyDown(KeyWithModifiers e) {
        foreach (var source in _sources) {
            try {
                if (!source.IsEnabled) continue;
                if (source.HandleKeyDown(e)) {
                    LogKeyDownHandled(logger, e, source.GetType().Name);
                }
            } catch (Exception ex) {
                LogKeyDownDispatchError(logger, ex, e, source.GetType().Name);
            }
        }
    }

    private void OnKeyReleased(object? sender, KeyWithModifiers e) => DispatchKeyUp(e);

    /// <summary>
    /// Mirrors key-down dispatch so a source that saw a press also sees the matching release while
    /// it stays enabled.
    /// </summary>
    internal void DispatchKeyUp(KeyWithModifiers e) {
        foreach (var source in _sources) {
            try {
                if (!source.IsEnabled) continue;
                if (source.HandleKeyUp(e)) {
                    LogKeyUpHandled(logger, e, source.GetType().Name);
                }
            } catch (Exception ex) {
                LogKeyUpDispatchError(logger, ex, e, source.GetType().Name);
            }
        }
    }

    /// <summary>
    /// Sources are initialized and subscribed before the first Reevaluate, so HasBindings reflects
    /// their loaded state when the hook decision is first made.
    /// </summary>
    public Task StartAsync(CancellationToken cancellationToken) {
        foreach (var source in _sources) {
            source.Initialize();
            source.BindingsChanged += OnBindingsChanged;
        }
        appConfig.PropertyChanged += OnAppConfigChanged;
        Reevaluate();
        // The watchdog starts after the initial evaluation; it only reinstalls a hook that is
        // already present.
        _watchdogCts = new CancellationTokenSource();
        _ = FreezeWatchdogAsync(_watchdogCts.Token);
        return Task.CompletedTask;
    }

    /// <summary>
    /// The watchdog is cancelled and handlers detached before the hook is removed, so no late
    /// change event can reinstall it after StopHook.
    /// </summary>
    public Task StopAsync(CancellationToken cancellationToken) {
        _watchdogCts?.Cancel();
        _watchdogCts = null;
        appConfig.PropertyChanged -= OnAppConfigChanged;
        foreach (var source in _sources) source.BindingsChanged -= OnBindingsChanged;
        StopHook();
        return Task.CompletedTask;
    }

    CancellationTokenSource? _watchdogCts;

    /// <summary>
    /// Windows may remove a low-level keyboard hook from its chain if its callback takes too
    /// long to return (LowLevelHooksTimeout), after which it stops receiving events. When the
    /// process has been frozen for a long while, the hook is reinstalled in case that happened.
    /// </summary>
    private async Task FreezeWatchdogAsync(CancellationToken token) {
        var interval = TimeSpan.FromSeconds(2);
        // A tick normally arrives every 2s; a gap above 6s (2s interval plus 4s slack) counts as a
        // freeze.
        var freezeThreshold = interval + TimeSpan.FromSeconds(4);
        // TickCount64 measures elapsed time without wrapping and is unaffected by wall-clock
        // changes.
        var lastTick = Environment.TickCount64;

        using var timer = new PeriodicTimer(interval);
        try {
            while (await timer.WaitForNextTickAsync(token)) {
                var now = Environment.TickCount64;
                var elapsed = now - lastTick;
                lastTick = now;

                if (elapsed <= freezeThreshold.TotalMilliseconds) continue;

                // The lock is reentrant per thread, so StopHook and Reevaluate can take it again
                // while it is held here, keeping the teardown and reinstall atomic with respect to
                // other reevaluations.
                using var guard = _hookLock.EnterScope();
                // Nothing to reinstall when the hook is intentionally off.
                if (_globalHotKey == null) continue;
                logger.LogDebug("Process was frozen for ~{Seconds:F1}s — reinstalling the global hotkey hook in case Windows removed it", elapsed / 1000.0);
                // Stopping first forces Reevaluate to create a fresh hook instead of seeing one
                // already present.
                StopHook();
                Reevaluate();
            }
        }
        catch (OperationCanceledException) { }
    }

    private void OnBindingsChanged(object? sender, EventArgs e) => Reevaluate();

    private void OnAppConfigChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e) {
        // Other config properties do not affect whether the hook is needed.
        if (e.PropertyName == nameof(AppConfig.HotkeysEnabled)) Reevaluate();
    }

    /// <summary>
    /// The hook is installed exactly when it should be: hotkeys enabled AND some enabled source
    /// has bindings. Otherwise it is removed so it is not an active part of the app's operation.
    /// </summary>
    private void Reevaluate() {
        using var guard = _hookLock.EnterScope();
        var shouldBeInstalled = appConfig.HotkeysEnabled
            && _sources.Any(source => source.IsEnabled && source.HasBindings);

        if (shouldBeInstalled && _globalHotKey == null) {
            logger.LogDebug("Initializing global hotkey hook");
            _globalHotKey = new GlobalHotKey();
            _globalHotKey.KeyPressed += OnKeyPressed;
            _globalHotKey.KeyReleased += OnKeyReleased;
        } else if (!shouldBeInstalled) {
            // Safe to call when no hook exists; StopHook returns early in that case.
            StopHook();
        }
    }

    private void StopHook() {
        using var guard = _hookLock.EnterScope();
        if (_globalHotKey == null) return;
        // Sources are reset before the hook goes away so any key state they track from presses
        // whose release will never arrive is cleared.
        foreach (var source in _sources) source.Reset();
        logger.LogDebug("Global hotkey hook stopping");
        _globalHotKey.Dispose();
        _globalHotKey = null;
    }

    [LoggerMessage(Level = LogLevel.Trace, Message = "Key-down {Hotkey} handled by {Source}")]
    private static partial void LogKeyDownHandled(ILogger logger, KeyWithModifiers hotkey, string source);

    [LoggerMessage(Level = LogLevel.Trace, Message = "Key-up {Hotkey} handled by {Source}")]
    private static partial void LogKeyUpHandled(ILogger logger, KeyWithModifiers hotkey, string source);

    [LoggerMessage(Level = LogLevel.Error, Message = "Unhandled exception dispatching hotkey {Hotkey} to {Source}")]
    private static partial void LogKeyDownDispatchError(ILogger logger, Exception exception, KeyWithModifiers hotkey, string source);

    [LoggerMessage(Level = LogLevel.Error, Message = "Unhandled exception dispatching hotkey release {Hotkey} to {Source}")]
    private static partial void LogKeyUpDispatchError(ILogger logger, Exception exception, KeyWithModifiers hotkey, string source);
}
