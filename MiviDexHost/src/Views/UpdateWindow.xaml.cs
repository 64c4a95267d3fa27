using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Encodings.Web;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Markup;
using Microsoft.Extensions.Logging;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using MiviDex.Common;
using MiviDex.Common.Config;
using MiviDex.Host.Abstractions;
using MiviDex.Host.Utils;
using MiviDex.Web.Config;
using Velopack;

namespace MiviDex.Host.Views
{
    /// <summary>
    /// Interaction logic for UpdateWindow.xaml
    /// </summary>
    public partial class UpdateWindow : Window
    {
        private readonly UpdateManager _updateManager;
        private readonly UpdateInfo? _updateInfo;
        private readonly IReadOnlyList<UpdateReleaseNote> _releaseNotes;
        private readonly AppConfig _config;
        private readonly ILogger<UpdateWindow> _logger;
        private readonly string _emptyHtml = "<p></p>";
        private readonly string _embeddedHtml = "<html><head><meta charset=\"utf-8\"></head><body></body></html>";
        private readonly string _embeddedCss = """
<style>
    body { margin: 0; padding: 18px; background: #262628; font-family: Arial, sans-serif; font-size: 14px; color: white; }
    .release-notes { display: flex; flex-direction: column; gap: 12px; }
    details { border: 1px solid rgba(255,255,255,0.12); border-radius: 6px; background: rgba(255,255,255,0.04); }
    details[open] { background: rgba(255,255,255,0.06); }
    summary { cursor: pointer; padding: 12px 14px; font-weight: 700; color: #fff; user-select: none; }
    summary::marker { color: #8175ff; }
    .notes-html { padding: 0 14px 14px; color: rgba(255,255,255,0.86); line-height: 1.45; }
    .notes-html h1, .notes-html h2, .notes-html h3, .notes-html h4 { margin: 10px 0 4px; font-size: 15px; }
    .notes-html ul, .notes-html ol { margin: 6px 0; padding-left: 22px; }
    .notes-html li { margin: 3px 0; }
    .notes-html p { margin: 7px 0; }
    .notes-html a { color: #a9a2ff; }
    .notes-html code { font-family: Consolas, monospace; font-size: 0.9em; }
    .empty { color: rgba(255,255,255,0.65); }
</style>
""";

        private bool _downloadComplete = false;
        private bool _isDebugMock = false;

        /// <summary> 
        /// Initializes a new instance of the <see cref="UpdateWindow"/> class. 
        /// </summary> 
        /// <param name="manager"> The update manager used to download updates.</param> 
        /// <param name="updateInfo">Information about the available update.</param> 
        /// <param name="releaseNotes">Release notes to display.</param> 
        /// <param name="config">The applications configuration.</param> 
        public UpdateWindow(UpdateManager manager, UpdateInfo? updateInfo, IReadOnlyList<UpdateReleaseNote>? releaseNotes, AppConfig config, ILogger<UpdateWindow> logger)
        {
            _updateManager = manager;
            _updateInfo = updateInfo;
            // Runs after _updateInfo is assigned, because the fallback reads
            // _updateInfo.TargetFullRelease; moving it above line 122 would always yield an empty
            // list when no notes are passed in.
            _releaseNotes = BuildReleaseNotes(releaseNotes);
            _config = config;
            _logger = logger;

            _logger?.LogDebug("Creating update notification");
            InitializeComponent();

            var page = BuildPatchNotesPage();
            // With no update info, only the Close button remains and the window shrinks to 280
            // pixels, since there is nothing to download.
            if (_updateInfo == null)
            {
                Title = $"No Update Available";
                ContentTitle.Text = "No Update Available";
                btnAskAgain.Visibility = Visibility.Collapsed;
                btnUpdate.Visibility = Visibility.Collapsed;
                btnRestart.Visibility = Visibility.Collapsed;
                btnExit.Visibility = Visibility.Visible;
                Height = 280;
            }
            else
            {
                Title = $"Update Available: {_updateInfo?.TargetFullRelease.Version}";
                ContentTitle.Text = $"Update Available: {_updateInfo?.TargetFullRelease.Version}";
                btnAskAgain.Visibility = Visibility.Visible;
                btnUpdate.Visibility = Visibility.Visible;
                btnRestart.Visibility = Visibility.Collapsed;
                btnExit.Visibility = Visibility.Collapsed;
            }

            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Show();
            Activate();

            // CreationProperties must be set before EnsureCoreWebView2Async starts initialization,
            // or the browser argument is ignored.
            UpdateWebView.CreationProperties = new CoreWebView2CreationProperties
            {
                AdditionalBrowserArguments = "--enable-features=msWebView2EnableDraggableRegions"
            };
            try
            {
                // Only synchronous throws reach the catch below; an initialization failure
                // surfaces here as a faulted task and is logged in the IsFaulted branch.
                UpdateWebView.EnsureCoreWebView2Async(null).ContinueWith(task =>
                {
                    if (task.IsFaulted)
                    {
                        _logger?.LogError(task.Exception, "Failed to start WebView2");
                    }
                    else
                    {
                        // The continuation runs on a thread-pool thread, and CoreWebView2 may only
                        // be touched on the UI thread, so each access is marshalled through the
                        // Dispatcher.
                        Dispatcher.Invoke(() =>
                        {
                            UpdateWebView.CoreWebView2.Settings.IsStatusBarEnabled = false;
                        });
                        _logger?.LogDebug("Displaying patch notes");
                        Dispatcher.Invoke(() =>
                        {
                            UpdateWebView.CoreWebView2.NavigateToString(page);
                        });
                    }
                });
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "Update WebView could not be init.");
            }
        }

        /// <summary>
        /// Passed-in notes win when non-empty. Otherwise there is one entry built from the target
        /// release, for example version 1.2.3 with its NotesHTML, or an empty list when there is no
        /// update info.
        /// </summary>
        private IReadOnlyList<UpdateReleaseNote> BuildReleaseNotes(IReadOnlyList<UpdateReleaseNote>? releaseNotes)
        {
            if (releaseNotes is { Count: > 0 })
            {
                return releaseNotes;
            }

            var release = _updateInfo?.TargetFullRelease;
            return release is null
                ? []
                : [new UpdateReleaseNote(release.Version.ToString(), release.NotesHTML ?? "")];
        }

        private string BuildPatchNotesPage()
        {
            var notesHtml = _releaseNotes.Count > 0
                ? BuildReleaseNotesHtml()
                : _emptyHtml;

            // Notes go into the body and the stylesheet into the head of a fixed shell that has
            // exactly one of each closing tag.
            return _embeddedHtml
                .Replace("</body>", notesHtml + "</body>")
                .Replace("</head>", _embeddedCss + "</head>");
        }

        private string BuildReleaseNotesHtml()
        {
            var sb = new StringBuilder();
            sb.Append("<div class=\"release-notes\">");

            for (var i = 0; i < _releaseNotes.Count; i++)
            {
                var note = _releaseNotes[i];
                // Only the version text is encoded; NotesHtml is placed as-is so its tags render
                // as markup.
                var version = HtmlEncoder.Default.Encode(note.Version);
                // Only the first entry is expanded; the rest start collapsed.
                var openAttr = i == 0 ? " open" : "";
                var notesContent = string.IsNullOrWhiteSpace(note.NotesHtml)
                    ? "<p class=\"empty\">No patch notes available for this release.</p>"
                    : note.NotesHtml;

                sb.Append(CultureInfo.InvariantCulture, $"<details{openAttr}><summary>Version {version}</summary><div class=\"notes-html\">{notesContent}</div></details>");
            }

            sb.Append("</div>");
            return sb.ToString();
        }

        /// <summary>
        /// Calls to this method are removed from non-DEBUG builds, so the test button stays
        /// collapsed in release.
        /// </summary>
        [Conditional("DEBUG")]
        private void SetupDebugMode()
        {
            btnDebugTest.Visibility = Visibility.Visible;

            if (_updateInfo == null)
            {
                Title = "[DEBUG] Update Window Test";
                ContentTitle.Text = "[DEBUG] Update Window Test";
                Height = 760;
            }
        }

        private async void BtnDebugTest_Click(object sender, RoutedEventArgs e)
        {
            _logger?.LogDebug("Starting mock update download flow");

            // Simulate download progress (0% to 100%)
            btnDebugTest.IsEnabled = false;
            btnUpdate.IsEnabled = false;
            btnAskAgain.IsEnabled = false;
            ProgressPanel.Visibility = Visibility.Visible;
            StatusText.Text = "Downloading update...";
            DownloadProgressBar.Value = 0;

            // Simulate progress in steps (faster for testing)
            for (int progress = 0; progress <= 100; progress += 5)
            {
                await Task.Delay(100); // 100ms per 5% = 2 seconds total
                DownloadProgressBar.Value = progress;
                StatusText.Text = $"Downloading update... {progress}%";
            }

            // Simulate download complete
            _downloadComplete = true;
            // Makes Restart close the window instead of applying anything.
            _isDebugMock = true;
            StatusText.Text = "Download complete! Click 'Restart Now' to apply the update.";
            DownloadProgressBar.Value = 100;
            btnUpdate.Visibility = Visibility.Collapsed;
            btnDebugTest.Visibility = Visibility.Collapsed;
            btnAskAgain.Visibility = Visibility.Collapsed;
            btnRestart.Visibility = Visibility.Visible;

            _logger?.LogDebug("Mock update download completed");
        }

        private async void BtnUpdate_Click(object sender, RoutedEventArgs e)
        {
            if (_updateInfo == null)
            {
                _logger?.LogError("UpdateInfo is null. Cannot update. Will ask again next app startup!");
                Close();
                return;
            }

            // Disabled for the whole download so a second click cannot start a parallel download
            // or close the window mid-way.
            btnUpdate.IsEnabled = false;
            btnAskAgain.IsEnabled = false;
            ProgressPanel.Visibility = Visibility.Visible;
            StatusText.Text = "Downloading update...";
            DownloadProgressBar.Value = 0;

            try
            {
                await _updateManager.DownloadUpdatesAsync(_updateInfo, OnUpdateDownloadProgress);
                // Set only after the download succeeds; BtnRestart refuses to apply without it.
                _downloadComplete = true;

                Dispatcher.Invoke(() =>
                {
                    StatusText.Text = "Download complete! Click 'Restart Now' to apply the update.";
                    DownloadProgressBar.Value = 100;
                    btnUpdate.Visibility = Visibility.Collapsed;
                    btnAskAgain.Visibility = Visibility.Collapsed;
                    btnRestart.Visibility = Visibility.Visible;
                });

                _logger?.LogInformation("Update download completed successfully");
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "Failed to download update");

                Dispatcher.Invoke(() =>
                {
                    StatusText.Text = "Download failed. Please try again later.";
                    // Re-enabled so the user can retry or dismiss; the progress panel stays
                    // visible with the failure text.
                    btnUpdate.IsEnabled = true;
                    btnAskAgain.IsEnabled = true;
                    btnAskAgain.Visibility = Visibility.Visible;
                });
            }
        }

        private void BtnRestart_Click(object sender, RoutedEventArgs e)
        {
            // Checked first so a simulated download never reaches ApplyUpdatesAndRestart.
            if (_isDebugMock)
            {
                _logger?.LogDebug("Mock restart triggered - closing window instead");
                StatusText.Text = "[DEBUG] Restart simulated - closing window";
                Close();
                return;
            }

            // Applying requires both the info and a finished download; a click before the download
            // completes only logs.
            if (_updateInfo == null || !_downloadComplete)
            {
                _logger?.LogError("Cannot restart: update not downloaded");
                return;
            }

            _logger?.LogInformation("Applying update and restarting application");
            _updateManager.ApplyUpdatesAndRestart(_updateInfo);
        }

        private void BtnAskAgain_Click(object sender, RoutedEventArgs e)
        {
            // Just close - will ask again later
            Close();
        }

        private void BtnSkip_Click(object sender, RoutedEventArgs e)
        {
            if (_config == null)
            {
                _logger?.LogError("AppConfig is null. Cannot skip update. Will ask again next app startup!");
                Close();
                return;
            }

            if (_updateInfo == null)
            {
                _logger?.LogError("Cannot determine vesion to skip. Will ask again next app startup!");
                return;
            }

            // Only major, minor and patch are kept, so a pre-release label on the target version
            // is not part of the skipped version.
            _config.LastSkippedVersion = new StringVersion(_updateInfo.TargetFullRelease.Version.Major, _updateInfo.TargetFullRelease.Version.Minor, _updateInfo.TargetFullRelease.Version.Patch);
            // Saved, so the startup check of the next run skips this version too.
            ConfigUtils.SaveConfig(_config);
            Close();
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void BtnMinimize_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        private void BtnMaximize_Click(object sender, RoutedEventArgs e)
        {
            // Toggles between maximized and normal.
            WindowState = WindowState == WindowState.Maximized ? WindowState.Normal : WindowState.Maximized;
        }

        private void OnUpdateDownloadProgress(int progress)
        {
            _logger?.LogDebug("Download progress: {progress}%", progress);
            // Velopack may report progress off the UI thread. The value goes straight into the
            // bar, whose Maximum is 100.
            Dispatcher.Invoke(() =>
            {
                DownloadProgressBar.Value = progress;
                StatusText.Text = $"Downloading update... {progress}%";
            });
        }
    }
}
