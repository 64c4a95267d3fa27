/*
 * Keeps at most one WPF window per WindowType in a dictionary and implements the window service on
 * top of it: open, focus, close, minimize, maximize, lookup and process restart. Most operations
 * run through Dispatcher.Invoke, so a caller on any thread blocks until the UI thread has done the
 * work. New windows come from the service provider: MainWindow for Main and WebWindow for every
 * other type. Each tracked window gets a Closed handler that drops its entry, so the dictionary
 * follows the windows' real lifetime. Web windows are shown at a relative URL chosen per type by
 * GetBaseUrlForWindowType.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using MiviDex.Common.Window;
using MiviDex.Interface.Views.Windows;
using MiviDex.Web.Services;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace MiviDex.Interface.Services
{
    internal class WindowManager : IWindowService
    {
        private readonly ILogger<WindowManager> _logger;
        private readonly IServiceProvider _serviceProvider;

        /// <summary>
        /// One entry per type. Entries are removed by the Closed handler, by CloseWindow, or by
        /// GetWindow when it finds a stale entry. The dictionary has no lock; most access goes
        /// through the dispatcher.
        /// </summary>
        private readonly Dictionary<WindowType, Window> _windows;

        public WindowManager(ILogger<WindowManager> logger, IServiceProvider serviceProvider)
        {
            _logger = logger;
            _serviceProvider = serviceProvider;

            _windows = new Dictionary<WindowType, Window>();
        }

        public void CloseWindow(WindowType windowType)
        {
            // Dispatcher.Invoke is synchronous, so the window has been closed, or the failure
            // logged, by the time this method returns.
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (!_windows.TryGetValue(windowType, out var windowToClose))
                {
                    _logger.LogWarning("Attempted to close a window of type {WindowType} which is not open",
                        windowType);
                    return;
                }

                _logger.LogInformation("Closing window of type {WindowType}", windowType);

                try
                {
                    // Close raises Closed, whose handler from RegisterWindowCleanup already
                    // removes the entry. Calling Remove on a key that is already gone just returns
                    // false.
                    windowToClose.Close();
                    _windows.Remove(windowType);
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "Failed to close window of type {WindowType}", windowType);
                }
            });
        }

        /// <summary>
        /// Set by BeginRestart and Restart and never cleared in this class.
        /// </summary>
        public bool IsRestarting { get; private set; }

        public void BeginRestart()
        {
            IsRestarting = true;
        }

        /// <summary>
        /// Launches a new copy of the current executable with the same arguments, then ends this
        /// process with exit code 0 even if the launch failed. Only a missing process path returns
        /// without exiting.
        /// </summary>
        public void Restart()
        {
            IsRestarting = true;
            var executablePath = Environment.ProcessPath;
            if (string.IsNullOrEmpty(executablePath))
            {
                _logger.LogError("Cannot restart application: process path is unavailable.");
                return;
            }

            // GetCommandLineArgs puts the executable first, hence Skip(1). For example, args
            // app.exe, --port, 80 become "--port 80".
            var arguments = string.Join(" ", Environment.GetCommandLineArgs().Skip(1));
            _logger.LogInformation("Restarting application: {Executable} {Arguments}", executablePath, arguments);

            try
            {
                Process.Start(new ProcessStartInfo
                {
                    FileName = executablePath,
                    Arguments = arguments,
                    UseShellExecute = true
                });
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed to launch the replacement process during restart.");
            }

            // Terminates immediately from the calling thread. Nothing after this line runs.
            Environment.Exit(0);
        }

        /// <summary>
        /// Returns the focused window, or null when no window of that type is tracked.
        /// </summary>
        public object FocusWindow(WindowType windowType)
        {
            return Application.Current.Dispatcher.Invoke(() =>
            {
                if (!_windows.TryGetValue(windowType, out var foundWindow))
                {
                    _logger.LogWarning("Attempted to focus a window of type {WindowType} which is not open",
                        windowType);
                    return null;
                }

                FocusWindowOnMainThread(foundWindow);
                return foundWindow;
            });
        }

        /// <summary>
        /// An already open window of this type is only focused and returned; the parent argument is
        /// ignored in that case. Failures after the window is resolved are logged and yield null.
        /// Resolution itself happens outside the try, so a failure there propagates to the caller.
        /// </summary>
        public object OpenWindow(WindowType windowType, WindowType? parentWindow = null)
        {
            return Application.Current.Dispatcher.Invoke(() =>
            {
                if (_windows.TryGetValue(windowType, out var existingWindow))
                {
                    FocusWindowOnMainThread(existingWindow);
                    return existingWindow;
                }

                var foundWindow = GetWindowForType(windowType);

                try
                {
                    // The owner is set only when the parent type is currently tracked; otherwise
                    // the window opens without an owner.
                    if (parentWindow is not null && _windows.TryGetValue(parentWindow.Value, out var parent))
                        foundWindow.Owner = parent;

                    if (foundWindow is WebWindow webWindow)
                    {
                        webWindow.ViewModel.WindowType = windowType;
                        webWindow.Show(GetBaseUrlForWindowType(windowType));
                        webWindow.Activate();

                        // The window is stored only after Show succeeded, so a window whose Show
                        // throws is never tracked.
                        _windows[windowType] = webWindow;
                        RegisterWindowCleanup(windowType, webWindow);
                    }
                    else
                    {
                        foundWindow.Show();
                        foundWindow.Activate();

                        _windows[windowType] = foundWindow;
                        RegisterWindowCleanup(windowType, foundWindow);
                    }

                    return foundWindow;
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "Failed to open window of type {WindowType}", windowType);
                    return null;
                }
            });
        }

        /// <summary>
        /// Main resolves MainWindow; all other types resolve WebWindow.
        /// </summary>
        private Window GetWindowForType(WindowType type)
        {
            if (type == WindowType.Main)
            {
                return _serviceProvider.GetRequiredService<MainWindow>();
            }
            else
            {
                return _serviceProvider.GetRequiredService<WebWindow>();
            }
        }

        /// <summary>
        /// Main and WebView are rejected before anything is dispatched. An existing window of the
        /// type is reused and navigated to url, or to the type's base URL when url is null. A new
        /// window gets a title made of a fixed prefix and the enum name.
        /// </summary>
        public INavigatableWindow? OpenWebWindow(WindowType type, WindowType? parentWindow = null, string? url = null)
        {
            if (type is WindowType.Main or WindowType.WebView)
            {
                _logger.LogWarning("Attempted to open a web window of type {WindowType} which is not a web window", type);
                return null;
            }

            return Application.Current.Dispatcher.Invoke(() =>
            {
                if (_windows.TryGetValue(type, out var existingWindow))
                {
                    FocusWindowOnMainThread(existingWindow);
                    // The cast assumes the entry is a WebWindow. A non-WebWindow registered for
                    // this type through RegisterWindow would throw InvalidCastException here.
                    var existingWebWindow = (WebWindow)existingWindow;
                    existingWebWindow.Navigate(url ?? GetBaseUrlForWindowType(type));
                    return existingWebWindow;
                }

                var foundWindow = (WebWindow)GetWindowForType(type);

                try
                {
                    if (parentWindow is not null && _windows.TryGetValue(parentWindow.Value, out var parent))
                        foundWindow.Owner = parent;

                    var title = "LeagueBroadcast - " + Enum.GetName(type);

                    foundWindow.ViewModel.WindowType = type;
                    foundWindow.Show(url ?? GetBaseUrlForWindowType(type), title);
                    foundWindow.Activate();

                    _windows[type] = foundWindow;
                    RegisterWindowCleanup(type, foundWindow);

                    return foundWindow;
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "Failed to open web window of type {WindowType}", type);
                    return null;
                }
            });
        }

        /// <summary>
        /// Adopts a window created elsewhere. It runs on the caller's thread without the
        /// dispatcher. Objects that are not WPF windows are rejected, and for duplicates the first
        /// registration wins.
        /// </summary>
        public void RegisterWindow(WindowType type, object window)
        {
            if (window is not Window typedWindow)
            {
                _logger.LogWarning("Attempted to register a window of type {WindowType} which is not a WPF Window", type);
                return;
            }

            if (_windows.ContainsKey(type))
            {
                _logger.LogWarning("Attempted to register a window of type {WindowType} which is already registered",
                    type);
                return;
            }

            _logger.LogTrace("Registering window of type {WindowType}", type);

            _windows[type] = typedWindow;
            RegisterWindowCleanup(type, typedWindow);
        }

        /// <summary>
        /// The handler captures type rather than looking the window up. Closing a window therefore
        /// removes whatever entry that type has at that moment.
        /// </summary>
        private void RegisterWindowCleanup(WindowType type, Window window)
        {
            window.Closed += (s, e) =>
            {
                _logger.LogTrace("Window of type {WindowType} was closed, unregistering", type);
                _windows.Remove(type);

                // Closing the LiveGameWindow also closes its child Scripts window
                if (type == WindowType.LiveGameWindow && _windows.ContainsKey(WindowType.Scripts))
                {
                    CloseWindow(WindowType.Scripts);
                }
            };
        }

        /// <summary>
        /// Must be called on the UI thread. A minimized window is restored first, because Activate
        /// alone leaves it minimized. Briefly setting Topmost pulls the window in front of other
        /// windows before focus is requested.
        /// </summary>
        private static void FocusWindowOnMainThread(Window window)
        {
            if (window.WindowState == WindowState.Minimized)
                window.WindowState = WindowState.Normal;

            // Combine TopMost toggle with Activate for most reliable focus
            window.Activate();
            window.Topmost = true;
            window.Topmost = false;

            window.Focus();
        }

        /// <summary>
        /// Paths are relative, and LiveGameWindow carries a query string. Main, WebView and any
        /// type not listed throw NotImplementedException.
        /// </summary>
        private static string GetBaseUrlForWindowType(WindowType type)
        {
            return type switch
            {
                WindowType.Main => throw new NotImplementedException(),
                WindowType.WebView => throw new NotImplementedException(),
                WindowType.Login => "webui/login",
                WindowType.Settings => "webui/settings",
                WindowType.PowerSettings => "webui/drawing",
                WindowType.Scripts => "webui/scene-editor/scripts",
                WindowType.ConsoleLogs => "webui/scene-editor/console",
                WindowType.LiveGameWindow => "webui/scene?overlay=1",
                _ => throw new NotImplementedException()
            };
        }

        /// <summary>
        /// Runs on the caller's thread without the dispatcher. Only windows implementing IAppWindow
        /// can be minimized; any other window just produces a warning.
        /// </summary>
        public void MinimizeWindow(WindowType windowType)
        {
            if (!_windows.TryGetValue(windowType, out var existingWindow))
            {
                _logger.LogWarning("Attempted to minimize a window of type {WindowType} which is not open", windowType);
                return;
            }

            if (existingWindow is not IAppWindow appWindow)
            {
                _logger.LogWarning("Attempted to minimize a window of type {WindowType}, which is not posssible", windowType);
                return;
            }

            appWindow.Minimize();
        }

        /// <summary>
        /// Returns null when the type is not tracked or its window is not an IAppWindow; otherwise
        /// it passes on the result of IAppWindow.Maximize.
        /// </summary>
        public bool? MaximizeWindow(WindowType windowType)
        {
            if (!_windows.TryGetValue(windowType, out var existingWindow))
            {
                _logger.LogWarning("Attempted to maximize a window of type {WindowType} which is not open", windowType);
                return null;
            }

            if (existingWindow is not IAppWindow appWindow)
            {
                _logger.LogWarning("Attempted to maximize a window of type {WindowType}, which is not posssible", windowType);
                return null;
            }

            return appWindow.Maximize();
        }

        /// <summary>
        /// Unlike the other lookups, this one checks the window is still alive. An entry without a
        /// presentation source, or one whose check throws, is removed and reported as null.
        /// </summary>
        public object? GetWindow(WindowType windowType)
        {
            return System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                if (!_windows.TryGetValue(windowType, out var window))
                    return null;

                // Detect stale references: window no longer has a live presentation source
                try
                {
                    if (PresentationSource.FromVisual(window) == null)
                    {
                        _logger.LogWarning(
                            "Window of type {WindowType} had a stale reference (no presentation source), cleaning up",
                            windowType);
                        _windows.Remove(windowType);
                        return null;
                    }
                }
                catch
                {
                    _logger.LogWarning(
                        "Window of type {WindowType} had a stale reference (exception checking health), cleaning up",
                        windowType);
                    _windows.Remove(windowType);
                    return null;
                }

                return window;
            });
        }
    }
}
