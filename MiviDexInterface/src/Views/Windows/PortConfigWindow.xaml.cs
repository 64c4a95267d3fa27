/*
 * Lets the user pick a replacement port after the configured one could not be used, then saves it
 * and triggers a restart. Test parses the text box and tries to bind the port, and only a
 * successful bind enables Save. The `_portVerified` flag and the Save button's enabled state move
 * together. Editing the text, a failed test or a failed re-check clears both. Save binds the port
 * again, then writes the config and global port, sets `PortChanged` and calls the restart
 * callback.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Windows;
using System.Windows.Input;
using MiviDex.Common.Config;
using MiviDex.Web;
using MiviDex.Web.Config;
using Microsoft.Extensions.Logging;

namespace MiviDex.Interface.Views.Windows
{
    public partial class PortConfigWindow : Window
    {
        private readonly AppConfig _appConfig;
        private readonly ILogger _logger;
        private readonly Action _restartAction;
        /// <summary>
        /// True only after a bind test passed for the text currently in the box; Save does nothing
        /// while it is false.
        /// </summary>
        private bool _portVerified;

        /// <summary>
        /// Becomes true only on the successful save path, just before the restart callback runs.
        /// </summary>
        public bool PortChanged { get; private set; }

        public PortConfigWindow(AppConfig appConfig, uint failedPort, ILogger logger, Action restartAction)
        {
            _appConfig = appConfig;
            _logger = logger;
            _restartAction = restartAction;
            InitializeComponent();

            // Setting Text here raises `PortInput_TextChanged`, so the window opens unverified
            // with Save disabled.
            PortInput.Text = failedPort.ToString();
            ErrorMessage.Text = $"Port {failedPort} is unavailable. It may be in use by another application or reserved by the OS. Please choose a different port.";

            // Center on screen
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }

        private void BtnTest_Click(object sender, RoutedEventArgs e)
        {
            if (!TryParsePort(out int port)) return;

            StatusText.Foreground = (System.Windows.Media.Brush)FindResource("ApplicationPrimaryBrightBrush");
            StatusText.Text = $"Testing port {port}...";
            btnSaveRestart.IsEnabled = false;
            // Cleared before testing so that a failed bind leaves Save disabled even if an earlier
            // test passed.
            _portVerified = false;

            if (TryBindPort(port, out string? error))
            {
                StatusText.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(0x51, 0xFF, 0x60));
                StatusText.Text = $"Port {port} is available.";
                btnSaveRestart.IsEnabled = true;
                _portVerified = true;
                _logger?.LogDebug("Port test succeeded for port {port}", port);
            }
            else
            {
                StatusText.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(0xFF, 0x51, 0x51));
                StatusText.Text = $"Port {port} is unavailable. {error}";
                _logger?.LogDebug("Port test failed for port {port}: {error}", port, error);
            }
        }

        private void BtnSaveRestart_Click(object sender, RoutedEventArgs e)
        {
            // The flag check repeats the button's disabled state, so Save cannot proceed without a
            // passed test.
            if (!_portVerified || !TryParsePort(out int port)) return;

            // Re-verify right before committing so the app never restarts on a port
            // that became unavailable between the user's test and their save click.
            if (!TryBindPort(port, out string? failError))
            {
                StatusText.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(0xFF, 0x51, 0x51));
                StatusText.Text = $"Port {port} is no longer available. {failError}";
                btnSaveRestart.IsEnabled = false;
                _portVerified = false;
                return;
            }

            _logger?.LogInformation("Saving new port {port} and restarting", port);
            // The config is written to disk before the in-memory global is updated. The uint cast
            // is safe because `TryParsePort` has already limited the value to 1–65535.
            _appConfig.Port = port;
            ConfigUtils.SaveConfig(_appConfig);
            WebAppGlobals.Port = (uint)port;
            PortChanged = true;

            // The caller's restart action runs only after the new port is stored in both the
            // config and `WebAppGlobals`.
            _restartAction();
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

	    private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) => DragMove();

        private void PortInput_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Blocks each typed chunk that is not an integer, so "7" is accepted and "a" or "-" is
            // rejected.
            e.Handled = !int.TryParse(e.Text, out _);
        }

        private void PortInput_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            _portVerified = false;
            // Null checks allow for this handler running before the named controls have been
            // assigned.
            if (btnSaveRestart != null) btnSaveRestart.IsEnabled = false;
            if (StatusText != null) StatusText.Text = "";
        }

        private bool TryParsePort(out int port)
        {
            port = 0;
            // Rejects non-numbers and values outside 1–65535, so "0" and "70000" both show the
            // range message.
            if (!int.TryParse(PortInput.Text, out port) || port <= 0 || port > 65535)
            {
                StatusText.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(0xFF, 0x51, 0x51));
                StatusText.Text = "Enter a valid port number (1–65535).";
                return false;
            }
            return true;
        }

        /// <summary>
        /// Tests whether a port is bindable by attempting to start a TcpListener.
        /// Only catches SocketException specifically — all other exception types propagate normally.
        /// </summary>
        private static bool TryBindPort(int port, out string? errorDetail)
        {
            errorDetail = null;
            try
            {
                // Binds on all IPv4 interfaces. The `using` disposes the listener even if `Start`
                // throws.
                using var listener = new TcpListener(IPAddress.Any, port);
                listener.Start();
                listener.Stop();
                return true;
            }
            catch (SocketException ex)
            {
                // Access-denied and already-in-use errors get specific hints, and any other socket
                // error falls back to the exception message.
                errorDetail = ex.SocketErrorCode switch
                {
                    SocketError.AccessDenied => "Access denied. Ports below 1024 may require administrator privileges.",
                    SocketError.AddressAlreadyInUse => "The port is already in use by another application.",
                    _ => $"Socket error: {ex.Message}"
                };
                return false;
            }
        }
    }
}
