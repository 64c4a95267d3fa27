// Stand-in for the maker's NordeTecIPC library (not served): the Feature enum, the features and plan
// tiers a subscription unlocks, with the members the project's code names. Some members are second
// names of one feature (the callers use both spellings); those share one value.
namespace NordeTecIPC.LeagueBroadcast.Commands;

public enum Feature
{
    None = 0,
    NONE = None,
    Unknown = 1,
    UNKNOWN = Unknown,

    // Plan tiers
    Basic = 10,
    Light = Basic,
    Pro = 11,
    ProTier = Pro,
    Premium = Pro,
    Enterprise = 12,
    EnterpriseTier = Enterprise,

    // Plan features (PlanCatalog)
    Api = 20,
    ImpressumWatermark,
    LogoWatermark,
    LobbyObservation,
    Totp,
    StatsOverlays,
    DecoratedOverlays,
    CustomPatches,

    // Overlays and styles
    InGame = 40,
    PostGame,
    PostGameView,
    POST_GAME_API,
    GAMESTATS_UI_POST_GAME,
    DATA_POSTGAME,
    PLAYER_NAMES,
    KILL_EVENTS,
    LOAD_PREVIEW_ONLY,
    OverlayStaticFiles,
    StyleLibraryV2,
    FearlessTree,
    SatSideInfo,
    Announcer,
    ANNOUNCER = Announcer,
    AnnouncerRecapKill,
    Stingers,
    Map_Layouts,
    GameInfo,
    REPLAY,
    RemoteCasting,
    CasterWindow,
    LeagueCaster,
    GameCameraZoomUnlock,

    // Drawing, remote and sync
    Strokes = 80,
    Strokes_Sync,
    Strokes_Remote,
    Remote_Brush,
    BrushingRemote,
    TelestratorDrawing,
    UnifiedDrawing,
    Mirror_Sync,
    LeagueStatus,
    CameraSync,
    OBS,
    Broadcast,

    // Tools and integrations
    SceneEditorViewer = 100,
    SceneEditorOperator,
    SceneEditorDirector,
    SceneEditorEdit,
    SceneEditorView,
    ScriptEditorAccess,
    Webhooks,
    WebhookIntegration,
    CloudDatabase,
    Utility,
}
