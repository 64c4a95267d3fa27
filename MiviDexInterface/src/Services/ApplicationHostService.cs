/*
 * Runs the startup sequence that follows login: it prepares the CommunityDragon cache, starts
 * controllers and background work, pushes feature flags to the League connector, and optionally
 * enables the in-game controller and repairs stale game state. It then seeds default teams and a
 * match, and finally swaps the login and loading windows for the main window on the UI thread.
 * ApplicationStarted is raised once StyleSetManager resolves, and ApplicationLoadComplete is
 * raised after seeding. Separately, the first web UI socket client to connect triggers a one-time
 * notification listing game versions that failed to load.
 */
using MiviDex.Common;
using MiviDex.Common.CommunityDragon.V2;
using MiviDex.Common.Database;
using MiviDex.Common.Database.Model.Match;
using MiviDex.Common.Database.Model.Member;
using MiviDex.Common.Database.Model.Season;
using MiviDex.Common.Database.Model.Team;
using MiviDex.Common.Config;
using MiviDex.Common.Http.WS;
using MiviDex.Common.Style.Set;
using MiviDex.GameLib.Ingame.Config;
using MiviDex.Host.Abstractions;
using MiviDex.Host.Services;
using MiviDex.GameLib.Pregame.State;
using MiviDex.Web;
using MiviDex.Web.Api.Dto;
using MiviDex.Web.Services;
using MiviDex.Web.Websocket;
using MiviDex.Web.Websocket.Messages.UI;
using MiviDex.Interface.Views.Windows;
using NordeTecIPC.LeagueBroadcast.Commands;
using Farsight;
using Farsight.Auth;
using Farsight.Web;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using MiviDex.GameLib.Ingame;

namespace MiviDex.Interface.Services;

/// <summary>
/// Manages the application's UI thread lifecycle and coordinates with application services
/// </summary>
internal class ApplicationHostService : IAppStartupHandler, IAppLifecycleEvents
{
    public ApplicationHostService(
        IServiceProvider serviceProvider,
        ILogger<ApplicationHostService> logger,
        GameDatabase gameDb,
        LcuState lcuState,
        WebUISocketServer uiSocketServer,
        IWindowService windowManager,
        INotificationRelay notificationRelay,
        TeamDatabase teamDb,
        MatchDatabase matchDb,
        SeasonDatabase seasonDb)
    {
        ServiceProvider = serviceProvider;
        Logger = logger;
        GameDb = gameDb;
        TeamDb = teamDb;
        MatchDb = matchDb;
        SeasonDb = seasonDb;
        LcuState = lcuState;
        WebUISocketServer = uiSocketServer;
        WindowManager = windowManager;
        NotificationRelay = notificationRelay;
        // The handler detaches itself on its first call, so only the first client connection of
        // this instance's lifetime can produce the failed-versions notification.
        WebUISocketServer.ClientConnected += WebUISocketServer_ClientConnected;
    }

    private IServiceProvider ServiceProvider { get; init; }
    private ILogger<ApplicationHostService> Logger { get; init; }
    private GameDatabase GameDb { get; init; }
    private TeamDatabase TeamDb { get; init; }
    private MatchDatabase MatchDb { get; init; }
    private SeasonDatabase SeasonDb { get; init; }
    private LcuState LcuState { get; init; }
    private WebUISocketServer WebUISocketServer { get; init; }
    private IWindowService WindowManager { get; init; }
    private INotificationRelay NotificationRelay { get; init; }
    /// <summary>
    /// Event that fires when the application is fully started
    /// </summary>
    public event EventHandler? ApplicationStarted;

    /// <summary>
    /// Occurs when application load has completed.
    /// </summary>
    public event EventHandler? ApplicationLoadComplete;


    /// <summary>
    /// The steps run strictly in order: web globals get the UI context, the cache is initialized
    /// and verified, and services start; only then is the window swapped. It always returns true,
    /// while exceptions from the awaited steps propagate to the caller. The main window is still
    /// shown when StartApplicationServicesAsync returns early.
    /// </summary>
    public async Task<bool> OnLoginCompletedAsync(CancellationToken ct)
    {
        // Copied before any service starts, so web-side code that posts to the UI thread already
        // has the context to use.
        WebAppGlobals.MainThreadContext = App.MainThreadContext;

        Logger.LogDebug("Login complete. Starting application services.");

        var managerV2 = ServiceProvider.GetRequiredService<CommunityDragonManagerV2>();
        // The instance is resolved and discarded so the container creates it before
        // InitializeAsync and VerifyCacheAsync run.
        _ = ServiceProvider.GetRequiredService<AssetCacheJobBroadcaster>();
        await managerV2.InitializeAsync();
        await managerV2.VerifyCacheAsync(ct);
        await StartApplicationServicesAsync(ct);

        // Show main window now that login completed
        App.RunOnMainThread(() =>
        {
            // Resolved inside the main-thread callback, so the window is constructed on the UI
            // thread. It is registered before being shown so that CloseMainWindow can later find
            // it through WindowManager.
            var mainWindow = ServiceProvider.GetRequiredService<MainWindow>();
            WindowManager.RegisterWindow(WindowType.MainWindow, mainWindow);
            mainWindow.Show();
            mainWindow.Activate();
            // Login and Loading are closed only after the main window is visible and active.
            WindowManager.CloseWindow(WindowType.Login);
            WindowManager.CloseWindow(WindowType.Loading);
        });
        return true;
    }

    public void CloseMainWindow()
    {
        App.RunOnMainThread(() =>
        {
            WindowManager.CloseWindow(WindowType.MainWindow);
        });
    }

    /// <summary>
    /// Because this is an async void event handler, the socket server does not wait for the
    /// notification to be sent.
    /// </summary>
    private async void WebUISocketServer_ClientConnected(object? sender, ConnectionEventArgs e)
    {
        // Unsubscribing happens before any check or await, so there is no retry, even when the
        // manager lookup below fails or no versions failed.
        WebUISocketServer.ClientConnected -= WebUISocketServer_ClientConnected;

        if (!App.TryGetService<CommunityDragonManagerV2>(out var manager))
        {
            Logger.LogError("Failed to get CommunityDragonManagerV2 service.");
            return;
        }
        var failedVersions = manager.GetFailedVersions();
        if (!failedVersions.Any())
            return;

        // For example, failed versions 14.1 and 14.2 become the message body "- 14.1\n- 14.2". The
        // plain ToString values are also passed separately as a list.
        var entries = string.Join("\n", failedVersions.Select(v => $"- {v}"));


        await NotificationRelay.SendNotification("The following game versions could not be loaded:", entries, failedVersions.Select(s => s.ToString()).ToList());
    }

    /// <summary>
    /// StyleSetManager is used only as a gate: if it is missing, the method returns before either
    /// event is raised and before any controller starts. Other missing services are logged or
    /// skipped individually, and the remaining steps still run.
    /// </summary>
    private async Task StartApplicationServicesAsync(CancellationToken cancellationToken)
    {
        var styleSetManager = App.GetService<StyleSetManager>();
        if (styleSetManager == null)
        {
            Logger.LogError("Failed to get StyleSetManager service.");
            return;
        }
        // Notify that initialization complete
        ApplicationStarted?.Invoke(this, EventArgs.Empty);

        // Collects the independent startup work so the default asset download and table creation
        // run concurrently. WhenAll completes immediately when neither service is available.
        var tasks = new HashSet<Task>();


        #region Controller Enablement


        if (!App.TryGetService<PreGameController>(out var champSelectController))
        {
            Logger.LogError("Failed to get ChampSelectController service.");
        }
        else
        {
            champSelectController.Enable();
        }

        if (App.TryGetService<DefaultFileService>(out var defaultFileService))
        {
            tasks.Add(defaultFileService.DownloadDefaultAssets(cancellationToken));
        }

        // CreateTableTask can be null, and it is only awaited when present.
        if (App.TryGetService<DatabaseController>(out var dbController) && dbController.CreateTableTask != null)
        {
            tasks.Add(dbController.CreateTableTask);
        }

        await Task.WhenAll(tasks);
        tasks.Clear();

        #endregion Controller Enablement

        Logger.LogInformation("Application lifecycle services all init.");
        // Tells connected web UI clients that the resource phase is done. This happens after
        // downloads and table creation finish, but before the feature flags and in-game setup
        // below.
        await WebUISocketServer.BroadcastAsync(new ApplicationLifetimeMessage("appstatus.resources.complete"));

        // Send feature flags to Farsight so it can use the same gating logic inside League tabs
        var featureProviderSvc = App.GetService<IFeatureProvider>();
        if (featureProviderSvc == null)
        {
            Logger.LogError("Failed to get IFeatureProvider service.");
        }
        else
        {
            // Besides the current feature set, the connector receives a callback that signs
            // challenge strings through GetCodesChallengeResponse.
            LeagueConnector.AddFeatures(
                featureProviderSvc.GetCurrentFeatures(),
                async challengeString => await GetCodesChallengeResponse(challengeString));

            // Clear post-game data for free-tier users
            if (!featureProviderSvc.HasFeature(Feature.GAMESTATS_UI_POST_GAME))
            {
                await ClearPostGameDataForFreeTierUsers();
            }
        }

        // Both services are required. If either is missing, in-game enablement and the database
        // integrity check are both skipped.
        if (!App.TryGetService<IngameController>(out var ingameController) || !App.TryGetService<IngameConfigFile>(out var ingameConfigFile))
        {
            Logger.LogError("Failed to get ILeagueGameApi.");
        }
        else
        {
            if (ingameConfigFile.ComponentEnabled)
            {
                await ingameController.Enable(App.MainThreadContext, true);
                // The integrity check runs only after the in-game controller is enabled, and only
                // when the in-game component is switched on.
                await CheckDatabaseIntegrity(cancellationToken);
            }
        }


        // Runs regardless of the feature and in-game outcomes above.
        await InitDefaultTeams();


        ApplicationLoadComplete?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Returns null, rather than throwing, when the gateway service is unavailable, the call
    /// reports failure, the signature is empty, or FeatureBits is null.
    /// </summary>
    private async Task<CodeChallengeResult?> GetCodesChallengeResponse(string challengeString)
    {
        Logger.LogTrace("Requesting code challenge response for challenge: {ChallengeString}", challengeString);
        var apiSvc = App.GetService<ApiGatewayService>();
        if (apiSvc == null)
        {
            Logger.LogError("Failed to get ApiGatewayService.");
            return null;
        }
        CodeChallengeFeaturesResponseDto response = await apiSvc.RequestCodeChallengeWithFeatures(challengeString);
        if (!response.IsSuccess || string.IsNullOrEmpty(response.SignatureBase64) || response.FeatureBits == null)
        {
            Logger.LogError("Failed to get code challenge response from API Gateway");
            return null;
        }
        // Logs the first feature word, or 0 when the array is empty, so an empty FeatureBits still
        // produces a result.
        Logger.LogTrace("Signed challenge received, featureBits[0]: 0x{Bits:X}", response.FeatureBits.Length > 0 ? response.FeatureBits[0] : 0);
        return new CodeChallengeResult(response.SignatureBase64, response.FeatureBits);
    }

    /// <summary>
    /// GetService returns null when no HostedModeConfig is registered, which counts as not hosted.
    /// </summary>
    private bool IsHostedModeActive()
        => ServiceProvider.GetService<HostedModeConfig>()?.HostedWorkspaceActive == true;

    /// <summary>
    /// The current game is finished only if the database reports one as active and no live session
    /// backs it. A live session means the LCU being in ChampSelect, or LeagueConnector being
    /// connected or connecting. With no catch clause, exceptions propagate to
    /// StartApplicationServicesAsync, though the finally log is still written.
    /// </summary>
    private async Task CheckDatabaseIntegrity(CancellationToken cancellationToken)
    {
        if (IsHostedModeActive())
        {
            Logger.LogInformation("[HostedMode] Skipping local database integrity check (hosted workspace active).");
            return;
        }

        try
        {
            Logger.LogDebug("Checking database active state integrity.");
            var game = await GameDb.GetCurrentGameAsync();
            if (game == null)
            {
                return; // No active game in db
            }
            // When the LCU is connected but in any other state, the check falls through to the
            // connector test below.
            if (LcuState.IsConnected && LcuState.CurrentState == "ChampSelect")
            {
                return; // We are connected to an active game process
            }
            if (LeagueConnector.IsConnectedOrConnecting())
            {
                return; // Farsight has a connection to LCU
            }
            Logger.LogWarning("Game is active in db without open champion select or game. Finishing game");
            await GameDb.FinishCurrentGameAsync();
        }
        finally
        {
            Logger.LogDebug("Game Database integrity verfied");
        }
    }

    /// <summary>
    /// Errors are caught and logged here, so a failed status lookup or wipe never stops startup.
    /// </summary>
    private async Task ClearPostGameDataForFreeTierUsers()
    {
        if (IsHostedModeActive())
        {
            Logger.LogInformation("[HostedMode] Skipping free-tier post-game data cleanup (hosted workspace active).");
            return;
        }

        try
        {
            var apiSvc = App.GetService<ApiGatewayService>();
            if (apiSvc == null)
            {
                Logger.LogWarning("ApiGatewayService not available, skipping free-tier post-game data cleanup.");
                return;
            }
            var subscriptionStatus = await apiSvc.GetSubscriptionStatus();
            if (subscriptionStatus == null)
            {
                Logger.LogWarning("Could not retrieve subscription status, skipping free-tier post-game data cleanup.");
                return;
            }
            var featureProviderCheck = App.GetService<IFeatureProvider>();
            // Data is wiped only when there is no subscription end date and DATA_POSTGAME is
            // absent. For example, with EndDate null and no IFeatureProvider, ?. yields null, ==
            // true is false, and the wipe proceeds.
            if (subscriptionStatus.EndDate != null || (featureProviderCheck?.HasFeature(Feature.DATA_POSTGAME) == true))
            {
                // User has had a paid subscription at some point, don't wipe.
                return;
            }
            Logger.LogInformation("Free-tier user with no subscription history detected. Clearing post-game data.");
            await GameDb.ClearAllPostGameDataAsync();
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "Error during free-tier post-game data cleanup.");
        }
    }

    private async Task InitDefaultTeams()
    {
        // Both checks are taken before anything is created, so hasMatches reflects the database as
        // it was before this method ran.
        bool hasTeams = await TeamDb.HasTeam();
        bool hasMatches = await MatchDb.HasMatchAsync();

        if (!hasTeams)
        {
            Logger.LogInformation("No teams found in database. Creating default teams.");
            TeamWithMembers defaultBlue = new()
            {
                Name = "Blue",
                Tag = "BLUE",
                Members = Array.Empty<TeamMember>()
            };

            TeamWithMembers defaultRed = new()
            {
                Name = "Red",
                Tag = "RED",
                Members = Array.Empty<TeamMember>()
            };

            await TeamDb.AddTeamAsync(defaultBlue);
            await TeamDb.AddTeamAsync(defaultRed);
            Logger.LogInformation("Default teams created.");
        }

        // With an empty database, the block above has already added Blue and Red, so the count
        // below is 2 and no teams are duplicated. With one existing team and no matches, two more
        // are added and the match uses the first two in GetAllTeamsAsync order.
        if (!hasMatches)
        {
            Logger.LogInformation("No matches found in database. Creating default match with existing teams.");

            // Get all teams to find the default teams
            var teams = await TeamDb.GetAllTeamsAsync();
            if (teams.Count < 2)
            {
                Logger.LogInformation("Less than 2 teams found in database. Creating default teams.");
                TeamWithMembers defaultBlue = new()
                {
                    Name = "Blue",
                    Tag = "BLUE",
                    Members = Array.Empty<TeamMember>()
                };

                TeamWithMembers defaultRed = new()
                {
                    Name = "Red",
                    Tag = "RED",
                    Members = Array.Empty<TeamMember>()
                };

                await TeamDb.AddTeamAsync(defaultBlue);
                await TeamDb.AddTeamAsync(defaultRed);
                teams = await TeamDb.GetAllTeamsAsync();
            }

            // A standalone best-of-one match with no bracket links, active immediately, limited to
            // champion select and tied to the current season.
            var defaultMatch = new MatchData()
            {
                IsActive = true,
                Type = BestOfType.BO1,
                SeasonId = await SeasonDb.GetCurrentSeasonIdAsync(),
                NextMatchId = null,
                WinnerNextMatchId = null,
                LoserNextMatchId = null,
                RuleSet = MatchRuleSet.ChampSelectOnly,
                Date = DateTime.UtcNow,
                Name = "Default Match",
                OnStage = false,
            };

            await MatchDb.AddMatchAsync(defaultMatch, [teams[0].TeamId, teams[1].TeamId]);
            Logger.LogInformation("Default match created.");
        }

        Logger.LogInformation("Default teams and matches initialization complete.");
    }
}
