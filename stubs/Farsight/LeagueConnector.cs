// Stand-in for the maker's Farsight library (not served): the link to the League game and the module
// injected into it. The game is a host and is not rebuilt here, so the connector is not connected
// unless a test connects it (Connect) and feeds it game snapshots (FeedGameInfo). While not connected
// every command is refused (false) and no game event is raised.
using NordeTecIPC.LeagueBroadcast.Commands;
using NordeTecIPC.LeagueBroadcast.Commands.Cinematics;
using NordeTecIPC.LeagueBroadcast.Snapshot;

namespace Farsight;

public static class LeagueConnector
{
    private static readonly Lock _lock = new();
    private static bool _connected;
    private static GameInfo? _gameInfo;
    private static Feature[] _features = [];
    private static Func<string, Task<CodeChallengeResult?>>? _challengeResponder;

    public static event EventHandler<NativeGameStartedEventArgs>? GameStarted;
    public static event EventHandler<NativeGameEndedEventArgs>? GameEnded;
    public static event EventHandler<MirrorStateEventArgs>? MirrorStateReceived;
    public static event EventHandler<CameraStateEventArgs>? CameraStateReceived;
    public static event EventHandler<PenEraserStateChangedEventArgs>? PenEraserStateChangedReceived;

    public static bool IsReady => _connected;

    public static bool IsConnected() => _connected;

    public static bool IsConnectedOrConnecting() => _connected;

    /// <summary>
    /// Connects the stand-in as if the game's module had attached, and raises GameStarted.
    /// </summary>
    public static void Connect(GameInfo? snapshot = null)
    {
        lock (_lock)
        {
            if (_connected) return;
            _connected = true;
            _gameInfo = snapshot;
            LastCameraTarget = null;
            CameraZoomUnlocked = null;
            SpectatorGoldFloatingTextFixEnabled = null;
        }
        GameStarted?.Invoke(null, new NativeGameStartedEventArgs());
    }

    /// <summary>
    /// Hands the connector the latest game snapshot, as the module does each tick.
    /// </summary>
    public static void FeedGameInfo(GameInfo snapshot)
    {
        lock (_lock) _gameInfo = snapshot;
    }

    /// <summary>
    /// Disconnects the stand-in as if the game had closed, and raises GameEnded.
    /// </summary>
    public static void Disconnect()
    {
        lock (_lock)
        {
            if (!_connected) return;
            _connected = false;
            _gameInfo = null;
        }
        GameEnded?.Invoke(null, new NativeGameEndedEventArgs());
    }

    /// <summary>
    /// Passes a mirror-sync tick or camera frame or pen state on to the subscribers, as the module's
    /// sync services do while connected.
    /// </summary>
    public static void Receive(EventArgs message)
    {
        if (!_connected) return;
        switch (message)
        {
            case MirrorStateEventArgs mirror: MirrorStateReceived?.Invoke(null, mirror); break;
            case CameraStateEventArgs camera: CameraStateReceived?.Invoke(null, camera); break;
            case PenEraserStateChangedEventArgs pen: PenEraserStateChangedReceived?.Invoke(null, pen); break;
        }
    }

    public static Task<GameInfo?> RequestGameInfo()
    {
        lock (_lock) return Task.FromResult(_connected ? _gameInfo : null);
    }

    /// <summary>
    /// Keeps the caller's features and its answer to the module's feature challenge for the module.
    /// </summary>
    public static void AddFeatures(IEnumerable<Feature> features, Func<string, Task<CodeChallengeResult?>> challengeResponder)
    {
        lock (_lock)
        {
            _features = features.ToArray();
            _challengeResponder = challengeResponder;
        }
    }

    public static Task<bool> SetCameraZoomUnlocked(bool unlocked)
    {
        // Only a connected game takes the setting; the stand-in keeps what it was sent.
        if (_connected) CameraZoomUnlocked = unlocked;
        return Command();
    }

    public static Task<bool> SetSpectatorGoldFloatingTextFixEnabled(bool enabled)
    {
        if (_connected) SpectatorGoldFloatingTextFixEnabled = enabled;
        return Command();
    }

    /// <summary>The zoom unlock the connected game took; null until one since it connected.</summary>
    public static bool? CameraZoomUnlocked { get; private set; }

    /// <summary>The gold floating-text fix the connected game took; null until one since it connected.</summary>
    public static bool? SpectatorGoldFloatingTextFixEnabled { get; private set; }

    public static Task<bool> SetCinematicDemoEnabled(bool enabled) => Command();

    public static Task<bool> PlayCinematic(PlayCinematicCommand command) => Command();

    public static Task<bool> StopCinematic() => Command();

    public static Task<bool> SeekCinematic(float time) => Command();

    public static Task<bool> SetEditorHotkeyOwnership(bool owned) => Command();

    public static Task<bool> SetGizmoMode(GizmoModeChange mode) => Command();

    public static Task<bool> SetGizmoCoordinateSpace(GizmoSpaceChange space) => Command();

    public static Task<bool> SetCameraFollowEnabled(bool enabled) => Command();

    public static Task<bool> StartMirrorSyncService() => Command();

    public static Task StopMirrorSyncService() => Command();

    public static Task<bool> StartCameraSyncService() => Command();

    public static Task StopCameraSyncService() => Command();

    public static void SendCameraTarget(
        float posX, float posY, float posZ,
        float rotYaw, float rotPitch, float rotRoll,
        float velX, float velY, float velZ,
        bool isTeleport, uint sequence)
    {
        // Only a connected game moves its camera; the stand-in keeps where it was sent.
        if (_connected) LastCameraTarget = (posX, posY, posZ, sequence);
    }

    /// <summary>The last camera target the connected game took, with its sequence; null until one.</summary>
    public static (float PosX, float PosY, float PosZ, uint Sequence)? LastCameraTarget { get; private set; }

    // A command reaches the game only while it is connected.
    private static Task<bool> Command() => Task.FromResult(_connected);
}
