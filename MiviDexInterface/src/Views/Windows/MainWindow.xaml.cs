/*
 * Hosts the application's web UI in a WebView2 control inside the main shell window, and manages
 * the window's lifetime around it. The constructor starts WebView2 setup. The setup configures the
 * core, then navigates once the server reports ready, and then completes _webViewCoreReadyTcs so
 * that later URL changes can navigate. Navigation failures and 404s on script chunks share one
 * retry counter and a pending URL, which drive delayed re-navigation or a page reload. Closing may
 * be cancelled once to flush a cloud backup, then re-issued. Closed tears down the WebView, child
 * windows and the host before shutting the application down.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using MiviDex.Common.Config;
using MiviDex.Common.Constants;
using MiviDex.Common.Http.WS;
using MiviDex.Common.Window;
using MiviDex.Host.Config;
using MiviDex.Host.Shell;
using MiviDex.Interface.ViewModels.Windows;
using MiviDex.Web.Config;
using MiviDex.Web.Services;
using MiviDex.Web.Services.OverlayHealth;
using MiviDex.Web.Websocket;
using MiviDex.Web.Websocket.Messages.UI;
using Microsoft.Extensions.Logging;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;

namespace MiviDex.Interface.Views.Windows
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : ShellWindow, IAppWindow
    {
        private readonly ILogger<MainWindow> _logger;
        private readonly AppConfig _appConfig;
        private readonly WindowCache _windowCache;
        private readonly ServerReadinessService? _serverReadinessService;
        private readonly CloudDbAutoBackupService? _cloudDbAutoBackup;
        private readonly WebUISocketServer? _webSocketServer;
        private readonly OverlayHealthService? _overlayHealthService;
        /// <summary>
        /// Set on the first cancelled close so that the re-issued Close passes through
        /// WindowClosing without running the backup again.
        /// </summary>
        private bool _shutdownBackupHandled;
        /// <summary>
        /// Completed only in the success branch of WebView2 setup, so any code awaiting it proceeds
        /// only once CoreWebView2 exists and is configured.
        /// </summary>
        private TaskCompletionSource<bool> _webViewCoreReadyTcs = new TaskCompletionSource<bool>();
        /// <summary>
        /// Kept in a field so WindowClosed can unsubscribe the same delegate from the view model.
        /// </summary>
        private System.ComponentModel.PropertyChangedEventHandler? _viewModelPropertyChangedHandler;
        /// <summary>
        /// Shared by navigation retries and chunk reloads. NavigateWhenReadyAsync and every
        /// successful navigation reset it to zero.
        /// </summary>
        private int _navigationFailureCount = 0;
        private const int MaxNavigationRetries = 3;
        private const int NavigationRetryDelayMs = 500;
        /// <summary>
        /// The last URL passed to NavigateWhenReadyAsync; RetryNavigationAsync re-navigates to it.
        /// </summary>
        private string? _pendingNavigationUrl;
        private bool _chunkReloadAttempted;

        public MainWindowViewModel ViewModel { get; }
        
        public MainWindow(MainWindowViewModel viewModel, ILogger<MainWindow> logger, AppConfig appConfig, WindowCache windowCache,
                          ServerReadinessService? serverReadinessService = null,
                          CloudDbAutoBackupService? cloudDbAutoBackup = null,
                          WebUISocketServer? webSocketServer = null,
                          OverlayHealthService? overlayHealthService = null)
        {
            ViewModel = viewModel;
            _logger = logger;
            _appConfig = appConfig;
            _windowCache = windowCache;
            _serverReadinessService = serverReadinessService;
            _cloudDbAutoBackup = cloudDbAutoBackup;
            _webSocketServer = webSocketServer;
            _overlayHealthService = overlayHealthService;
            // The window is its own data context, so XAML bindings reach the view model through
            // the ViewModel property.
            DataContext = this;
            InitializeComponent();
            
            _logger.LogInformation("Starting Main Window...");
            
            // Reset the TaskCompletionSource for each window instance
            _webViewCoreReadyTcs = new TaskCompletionSource<bool>();

            Closed += WindowClosed;
            Closing += WindowClosing;

            // Assigned before InitializeWebViewAsync starts; it passes a browser flag that turns
            // on draggable regions in page content.
            MainWebView.CreationProperties = new CoreWebView2CreationProperties
            {
                AdditionalBrowserArguments = "--enable-features=msWebView2EnableDraggableRegions"
            };

            try
            {
                // Not awaited: the constructor returns while setup continues, and errors inside
                // setup are logged by InitializeWebViewAsync's own catch.
                InitializeWebViewAsync();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error starting webview");
            }
        }

        /// <summary>
        /// Resize hit-testing follows the same config flag that is later passed to
        /// WebViewWindowChrome.Attach.
        /// </summary>
        protected override bool IsResizeHitTestEnabled => _appConfig.WindowResizeable;

        private void CoreWebView2_NewWindowRequested(object? sender, CoreWebView2NewWindowRequestedEventArgs e)
        {
            // Only about:blank popups are hosted here. For any other URI the method returns
            // without setting Handled or NewWindow, so WebView2 applies its default popup
            // handling.
            if (!e.Uri.StartsWith("about:blank", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            // Host the popup ourselves on the same environment. The deferral must stay open
            // until the new CoreWebView2 is assigned.
            CoreWebView2Deferral deferral = e.GetDeferral();
            // Fire-and-forget; HostPopupAsync completes the deferral itself in every outcome.
            _ = HostPopupAsync(e, deferral);
        }

        /// <summary>
        /// Shows a PopupHostWindow owned by the main window, sizes it from the page's window.open
        /// features, and gives the request a CoreWebView2 built on the main WebView's environment
        /// with the same user agent. If anything throws, Handled stays false, and the finally block
        /// still releases the deferral so the default popup proceeds.
        /// </summary>
        private async Task HostPopupAsync(CoreWebView2NewWindowRequestedEventArgs e, CoreWebView2Deferral deferral)
        {
            try
            {
                PopupHostWindow popupHost = new PopupHostWindow
                {
                    // Keep popups out of the taskbar; otherwise an owned window joins the app's
                    // taskbar presence.
                    Owner = this,
                    ShowInTaskbar = false,
                    Icon = Icon
                };

                // Honor geometry/chrome the page itself requested (window.open width/height/popup).
                popupHost.ApplyWindowFeatures(e.WindowFeatures);

                popupHost.Show();

                // A CoreWebView2 must be created on the same environment as its CoreWebView2PreCreationProperties, or navigation
                // and messaging between the windows break.
                e.NewWindow = await popupHost.InitializeAsync(MainWebView.CoreWebView2.Environment, ViewModel.UserAgent);
                e.Handled = true;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed to host popup window; falling back to the default WebView2 popup");
            }
            finally
            {
                deferral.Complete();
            }
        }

        private async Task InitializeWebViewAsync()
        {
            try
            {
                // Profile data lives in a "Main" subfolder of the browser cache path, separate
                // from any other WebView profile there.
                string userDataFolder = Path.Combine(ConfigUtils.BrowserCachePath, "Main");
                CoreWebView2Environment environment = await CoreWebView2Environment.CreateAsync(null, userDataFolder, null);
                // The ContinueWith continuation is not bound to the UI thread, which is why the
                // WebView configuration below is marshalled through Dispatcher.Invoke.
                await MainWebView.EnsureCoreWebView2Async(environment).ContinueWith(task =>
                {
                    if (task.IsFaulted)
                    {
                        _logger.LogError(task.Exception, "Failed to start WebView2");
                    }
                    else
                    {
                        // Runs synchronously on the UI thread before the view-model handler is
                        // attached and the ready source is completed, so handlers and user agent
                        // are set before anything else can navigate.
                        Dispatcher.Invoke(() =>
                        {
                            WebViewWindowChrome.Attach(this, MainWebView.CoreWebView2, _appConfig.WindowResizeable);

                            MainWebView.CoreWebView2.Settings.UserAgent = ViewModel.UserAgent;
                            MainWebView.CoreWebView2.Settings.IsStatusBarEnabled = false;
                            MainWebView.CoreWebView2.ContextMenuRequested += CoreWebView2_ContextMenuRequested;
                            MainWebView.CoreWebView2.NavigationCompleted += CoreWebView2_NavigationCompleted;
                            MainWebView.CoreWebView2.WebResourceResponseReceived += CoreWebView2_WebResourceResponseReceived;
                            MainWebView.CoreWebView2.DownloadStarting += CoreWebView2_DownloadStarting;
                            MainWebView.CoreWebView2.NewWindowRequested += CoreWebView2_NewWindowRequested;

                            // Wait for server readiness before navigating
                            NavigateWhenReadyAsync(ViewModel.ApplicationUrl);
                        });

                        // Re-applies the user agent whenever the view model changes it, and also
                        // re-sets the status-bar flag alongside it.
                        _viewModelPropertyChangedHandler = (sender, e) =>
                        {
                            if (e.PropertyName == nameof(ViewModel.UserAgent))
                            {
                                MainWebView.CoreWebView2.Settings.UserAgent = ViewModel.UserAgent;
                                MainWebView.CoreWebView2.Settings.IsStatusBarEnabled = false;
                            }
                        };
                        ViewModel.PropertyChanged += _viewModelPropertyChangedHandler;

                        _webViewCoreReadyTcs.SetResult(true);
                    }
                });
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error setting up WebView2");
            }
        }
        /// <summary>
        /// Empty URLs are ignored. Otherwise it records the URL for retries and clears both retry
        /// flags, so each new navigation gets a fresh budget. It then waits up to 10 seconds for
        /// ServerReady. On timeout it logs and navigates anyway. The Source assignment runs on the
        /// UI thread and is skipped if the core does not exist.
        /// </summary>
        private async Task NavigateWhenReadyAsync(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return;
            }

            _pendingNavigationUrl = url;
            _navigationFailureCount = 0;
            _chunkReloadAttempted = false;

            // Wait for server readiness if service is available
            if (_serverReadinessService != null)
            {
                _logger.LogDebug("Waiting for server readiness before navigating to {Url}", url);
                try
                {
                    using CancellationTokenSource cts = new CancellationTokenSource(TimeSpan.FromSeconds(10));
                    await _serverReadinessService.ServerReady.WaitAsync(cts.Token);
                    _logger.LogDebug("Server is ready, proceeding with navigation");
                }
                catch (OperationCanceledException)
                {
                    _logger.LogWarning("Server readiness timeout, proceeding with navigation anyway");
                }
            }

            Dispatcher.Invoke(() =>
            {
                if (MainWebView.CoreWebView2 != null)
                {
                    _logger.LogInformation("Navigating to {Url}", url);
                    MainWebView.Source = new Uri(url);
                }
            });
        }

        /// <summary>
        /// On failure, a retry is scheduled only if ShouldRetryNavigation accepts the error;
        /// non-retryable failures just log.
        /// </summary>
        private void CoreWebView2_NavigationCompleted(object? sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            if (!e.IsSuccess)
            {
                _logger.LogWarning("Navigation failed with error: {Error}, HttpStatusCode: {StatusCode}",
                    e.WebErrorStatus, e.HttpStatusCode);

                // Auto-retry on transient network errors
                if (ShouldRetryNavigation(e.WebErrorStatus, e.HttpStatusCode))
                {
                    _ = RetryNavigationAsync();
                }
            }
            else
            {
                // Reset failure count on successful navigation
                _navigationFailureCount = 0;
            }
        }

        /// <summary>
        /// Uses a URL heuristic: a 404 on a .js URL that contains a hyphen or "chunk". For example,
        /// "/assets/index-abc123.js" returning 404 triggers a reload attempt, while "/app.js" does
        /// not.
        /// </summary>
        private void CoreWebView2_WebResourceResponseReceived(object? sender, CoreWebView2WebResourceResponseReceivedEventArgs e)
        {
            // Check for 404 errors on JS chunk files (often caused by stale cache)
            if (e.Response.StatusCode == 404 && e.Request.Uri.EndsWith(".js", StringComparison.OrdinalIgnoreCase))
            {
                // Only retry for chunk files (hashed JS files) - check for common patterns
                if (e.Request.Uri.Contains('-') || e.Request.Uri.Contains("chunk"))
                {
                    _logger.LogWarning("Failed to load JS chunk: {Uri} (404)", e.Request.Uri);
                    _ = HandleChunkLoadFailureAsync();
                }
            }
        }

        /// <summary>
        /// Once the shared counter reaches MaxNavigationRetries (3), no error is retried. Arms are
        /// checked in order, so the error status wins over the HTTP code. For example,
        /// ConnectionAborted with HTTP 404 retries through the first arm. Unknown with 503 retries,
        /// and any other status with 404 does not.
        /// </summary>
        private bool ShouldRetryNavigation(CoreWebView2WebErrorStatus errorStatus, int httpStatusCode)
        {
            if (_navigationFailureCount >= MaxNavigationRetries)
            {
                return false;
            }

            return errorStatus switch
            {
                // Connection aborted or reset, timeout, or unable to reach server
                CoreWebView2WebErrorStatus.ConnectionAborted => true,
                CoreWebView2WebErrorStatus.ConnectionReset => true,
                CoreWebView2WebErrorStatus.ServerUnreachable => true,
                CoreWebView2WebErrorStatus.Timeout => true,

                // Server errors (500+) could be transient
                CoreWebView2WebErrorStatus.Unknown when httpStatusCode >= 500 => true,

                // Consider 0 HttpStatusCode as network failure
                _ when httpStatusCode == 0 => true,

                // Don't retry for client errors (bad request, not found, etc.)
                _ when httpStatusCode >= 400 && httpStatusCode < 500 => false,

                _ when httpStatusCode >= 500 => true,

                _ => false
            };
        }

        /// <summary>
        /// Increments the shared counter before waiting, so the delay grows with each attempt. It
        /// uses Navigate on the stored URL rather than Source, which leaves _pendingNavigationUrl
        /// and the counter untouched.
        /// </summary>
        private async Task RetryNavigationAsync()
        {
            if (string.IsNullOrEmpty(_pendingNavigationUrl))
            {
                return;
            }

            _navigationFailureCount++;
            _logger.LogInformation("Retrying navigation ({Count}/{Max}) after delay...",
                _navigationFailureCount, MaxNavigationRetries);

            // Linear backoff: 500ms, 1000ms, 1500ms
            await Task.Delay(NavigationRetryDelayMs * _navigationFailureCount);

            await Dispatcher.InvokeAsync(() =>
            {
                MainWebView.CoreWebView2?.Navigate(_pendingNavigationUrl);
            });
        }

        /// <summary>
        /// This shares _navigationFailureCount with navigation retries, so a chunk reload happens
        /// once per navigation, only while no navigation retry has been counted since the last
        /// success, and it also uses up one retry.
        /// </summary>
        private async Task HandleChunkLoadFailureAsync()
        {
            // Only retry once to avoid infinite loop
            if (_navigationFailureCount >= 1 || _chunkReloadAttempted)
            {
                return;
            }

            // Both flags are set before the delay, so further 404s arriving during the wait are
            // rejected by the guard above.
            _chunkReloadAttempted = true;
            _navigationFailureCount++;
            _logger.LogInformation("Chunk load failure detected, reloading page after delay...");

            // Small delay before reload
            await Task.Delay(NavigationRetryDelayMs);

            await Dispatcher.InvokeAsync(() =>
            {
                // Reload rather than Navigate, so the current page is fetched again.
                MainWebView.CoreWebView2?.Reload();
            });
        }

        /// <summary>
        /// Redirects every download into the user profile's Downloads folder. It keeps only the
        /// file name WebView2 suggested and falls back to "download" when none is given.
        /// </summary>
        private void CoreWebView2_DownloadStarting(object? sender, CoreWebView2DownloadStartingEventArgs e)
        {
            try
            {
                // Use ResultFilePath which contains the suggested file path
                string suggestedPath = e.ResultFilePath;

                // If ResultFilePath is empty, fall back to a default file name
                if (string.IsNullOrEmpty(suggestedPath))
                {
                    suggestedPath = "download";
                }
                else
                {
                    // Extract just the filename from the path
                    suggestedPath = Path.GetFileName(suggestedPath);
                }

                string downloadsFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads");
                // Use the suggested filename from WebView2 or its extracted filename
                string filename = Path.GetFileNameWithoutExtension(suggestedPath);
                string extension = Path.GetExtension(suggestedPath);

                // Build the final path in downloads folder
                string finalPath = Path.Combine(downloadsFolder, suggestedPath);
                // Adds a counter until the name is free. For example, if "report.pdf" exists, it
                // tries "report (1).pdf", then "report (2).pdf", and so on.
                int counter = 1;
                while (File.Exists(finalPath))
                {
                    finalPath = Path.Combine(downloadsFolder, $"{filename} ({counter}){extension}");
                    counter++;
                }

                // Set the destination path to the Downloads folder
                e.ResultFilePath = finalPath;

                // Cancel the default download behavior (which would show the Edge download popup)
                e.Handled = true;

                // Track the download completion
                e.DownloadOperation.StateChanged += (s, args) =>
                {
                    if (e.DownloadOperation.State == CoreWebView2DownloadState.Completed)
                    {
                        _logger.LogInformation("Download completed: {FilePath}", finalPath);

                        // Notify the frontend about the completed download via JavaScript
                        Dispatcher.InvokeAsync(async () =>
                        {
                            try
                            {
                                // Properly escape the file path and name for JavaScript string literals
                                string fileName = Path.GetFileName(finalPath);
                                // Backslashes are doubled before quotes are escaped, so the
                                // quote's own escape backslash is not doubled again. For example,
                                // a'b becomes a\'b.
                                string escapedPath = finalPath.Replace("\\", "\\\\").Replace("'", "\\'");
                                string escapedFileName = fileName.Replace("'", "\\'");

                                // Use ExecuteScriptAsync with properly escaped strings
                                await MainWebView.CoreWebView2.ExecuteScriptAsync(
                                    $"window.dispatchEvent(new CustomEvent('download-complete', {{ detail: {{ fileName: '{escapedFileName}', filePath: '{escapedPath}' }} }}));"
                                );
                            }
                            catch (Exception ex)
                            {
                                _logger.LogWarning(ex, "Failed to notify frontend of download completion");
                            }
                        });
                    }
                    else if (e.DownloadOperation.State == CoreWebView2DownloadState.Interrupted)
                    {
                        _logger.LogWarning("Download interrupted: {FilePath}, Reason: {Reason}",
                            finalPath, e.DownloadOperation.InterruptReason);
                    }
                };

                _logger.LogInformation("Download started: {FileName} -> {FilePath}", suggestedPath, finalPath);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error handling download");
            }
        }

        /// <summary>
        /// Saves placement on every closing attempt. When a shutdown flush is needed, Cancel is set
        /// before the first await, because WPF reads it as soon as the handler returns at that
        /// await. After the backup, Close is posted again; that second pass sees
        /// _shutdownBackupHandled and lets the window close.
        /// </summary>
        private async void WindowClosing(object? sender, CancelEventArgs e)
        {
            SaveWindowState();

            // Cancel the close until the pre-shutdown backup finishes, so the window stays
            // alive. The guard keeps the backup from running twice.
            if (_shutdownBackupHandled || _cloudDbAutoBackup is not { NeedsShutdownFlush: true })
            {
                return;
            }

            e.Cancel = true;
            _shutdownBackupHandled = true;

            try
            {
                if (_webSocketServer != null)
                {
                    // Tells connected UI clients that a backup is in progress before the flush
                    // starts.
                    await _webSocketServer.BroadcastAsync(new ApplicationLifetimeMessage("appstatus.backing-up"));
                }

                await _cloudDbAutoBackup.FlushOnShutdownAsync();
            }
            catch (Exception ex)
            {
                // Backup is best-effort - never let it block shutdown.
                _logger.LogWarning(ex, "Backup before close failed");
            }
            finally
            {
                // Posted with BeginInvoke rather than called directly, so the new close runs after
                // this closing handler has finished.
                Dispatcher.BeginInvoke(Close);
            }
        }
        
        /// <summary>
        /// Runs the teardown in order: unsubscribe WebView and view-model handlers, stop
        /// overlay-health reports, close WebWindow children, dispose the WebView, collect, stop the
        /// host, and shut down. Each early step swallows its own errors so later steps still run.
        /// </summary>
        private async void WindowClosed(object? sender, EventArgs e)
        {
            // Remove event handlers early to prevent errors during disposal
            try
            {
                if (MainWebView.CoreWebView2 != null)
                {
                    MainWebView.CoreWebView2.ContextMenuRequested -= CoreWebView2_ContextMenuRequested;
                    MainWebView.CoreWebView2.NavigationCompleted -= CoreWebView2_NavigationCompleted;
                    MainWebView.CoreWebView2.WebResourceResponseReceived -= CoreWebView2_WebResourceResponseReceived;
                    MainWebView.CoreWebView2.DownloadStarting -= CoreWebView2_DownloadStarting;
                }
            } catch { /* Ignore handler removal errors */ }

            try
            {
                if (_viewModelPropertyChangedHandler != null)
                {
                    ViewModel.PropertyChanged -= _viewModelPropertyChangedHandler;
                }
            } catch { /* Ignore handler removal errors */ }

            // Stop accepting overlay-health reports before the WebView goes.
            _overlayHealthService?.StopAcceptingReports();

            // Close child windows (like popout windows) before shutting down
            try
            {
                // Copied to a list first because closing a window changes Application.Windows
                // while it is being iterated.
                List<WebWindow> childWindows = System.Windows.Application.Current.Windows
                    .OfType<WebWindow>()
                    .ToList();

                foreach (WebWindow childWindow in childWindows)
                {
                    childWindow.Close();
                }
            } catch { /* Ignore window closing errors */ }

            // Dispose WebView2 early to release COM objects before finalizer runs
            // This prevents COM InvalidOperationException in the finalizer thread
            try
            {
                MainWebView.Dispose();
            } catch { /* WebView2 might already be disposed or in invalid state */ }
            finally
            {
                // Suppress finalization since we manually disposed
                GC.SuppressFinalize(MainWebView);
            }

            // Force garbage collection to trigger finalizers while still on
            // the main thread.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();

            _logger.LogInformation("Main Window Closed, shutting down application");

            // Await host teardown before shutting down the application.
            try
            {
                // Shutdown sits in finally, so the application exits even if stopping the host
                // throws.
                await App.StopHostAsync();
            }
            finally
            {
                System.Windows.Application.Current.Shutdown();
            }
        }

        private void CoreWebView2_ContextMenuRequested(object? sender, CoreWebView2ContextMenuRequestedEventArgs args)
        {
        }

        public void ShowWindow()
        {
            Show();
        }

        /// <summary>
        /// Hides the base Show. It does nothing if already visible. Without a cached placement it
        /// uses the default size, centred and maximized. Otherwise it restores the saved placement.
        /// </summary>
        public new void Show()
        {
            if (IsVisible)
            {
                return;
            }

            var state = _windowCache.Windows.GetValueOrDefault(WindowType.MainWindow);
            if (state is null)
            {
                var (defaultWidth, defaultHeight) = WindowType.MainWindow.GetDefaultSize();
                Width = defaultWidth;
                Height = defaultHeight;
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
                WindowState = WindowState.Maximized;
                base.Show();
            }
            else
            {
                SetWindowState(state);
                base.Show();
            }
        }

        public void HideWindow()
        {
            Hide();
        }

        public void CloseWindow()
        {
            Close();
        }

        /// <summary>
        /// Explicit interface member that marshals Close onto the UI thread, so callers on any
        /// thread can use it. It returns false only if the invoke throws.
        /// </summary>
        bool IAppWindow.Close()
        {
            try
            {
                Dispatcher.Invoke(() => Close());

                return true;
            }
            catch
            {
                return false;
            }
        }

        public bool Minimize()
        {
            try
            {
                Dispatcher.Invoke(() =>
                {
                    WindowState = WindowState.Minimized;
                });
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Toggles between maximized and normal and returns whether the window ended up maximized.
        /// If the toggle throws, it returns the current maximized state instead.
        /// </summary>
        public bool Maximize()
        {
            try
            {
                return Dispatcher.Invoke(() =>
                {
                    WindowState = WindowState == WindowState.Maximized ? WindowState.Normal : WindowState.Maximized;
                    return WindowState == WindowState.Maximized;
                });
            }
            catch
            {
                return Dispatcher.Invoke(() => WindowState == WindowState.Maximized);
            }
        }
        
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            _logger.LogInformation("Main Window Loaded");

            // Subscribed on Loaded, not in the constructor, along with the ApplicationUrl watcher
            // below.
            KeyDown += MainWindow_KeyDown;

            // handle view model updates
            ViewModel.PropertyChanged += async (f, s) =>
            {
                if (s.PropertyName == nameof(ViewModel.ApplicationUrl))
                {
                    // Waits for WebView setup to finish so that a URL change arriving early does
                    // not navigate before CoreWebView2 exists.
                    await _webViewCoreReadyTcs.Task;
                    if (string.IsNullOrWhiteSpace(ViewModel.ApplicationUrl))
                    {
                        return;
                    }
                    try
                    {
                        await NavigateWhenReadyAsync(ViewModel.ApplicationUrl);
                    }
                    catch (Exception ex)
                    {
                        _logger.LogError(ex, "Failed to navigate to url: {@Url}",  ViewModel.ApplicationUrl);
                    }
                    
                }
            };
        }
        
        private void MainWindow_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.F5 && MainWebView.CoreWebView2 != null)
            {
                MainWebView.Reload();
            }
            else if (e.Key == Key.Home && (Keyboard.Modifiers & (ModifierKeys.Control | ModifierKeys.Shift)) == (ModifierKeys.Control | ModifierKeys.Shift))
            {
                WindowPlacementHelper.CenterOnPrimary(this);
                e.Handled = true;
            }
        }

        private void SetWindowState(WindowCache.WindowStateData state)
        {
            WindowPlacementHelper.Apply(this, state);
        }

        private void SaveWindowState()
        {
            // Overwrites the cached MainWindow entry; Show reads this same key when restoring
            // placement.
            _windowCache.Windows[WindowType.MainWindow] = WindowPlacementHelper.Capture(this);
        }
    }

    /// <summary>
    /// ComVisible marks the class for COM exposure. Each member marshals onto the wrapped popup
    /// window's dispatcher, so it can be called from a non-UI thread.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public class PopupWindowBridge
    {
        private PopupHostWindow _window;
        public PopupWindowBridge(PopupHostWindow window) => _window = window;

        public void Minimize() => _window.Dispatcher.Invoke(() => _window.WindowState = WindowState.Minimized);

        /// <summary>
        /// Toggles between maximized and normal, like MainWindow.Maximize, but returns nothing.
        /// </summary>
        public void Maximize() => _window.Dispatcher.Invoke(() => _window.WindowState = _window.WindowState == WindowState.Maximized
            ? WindowState.Normal
            : WindowState.Maximized);

        public void Close() => _window.Dispatcher.Invoke(_window.Close);
    }
}
