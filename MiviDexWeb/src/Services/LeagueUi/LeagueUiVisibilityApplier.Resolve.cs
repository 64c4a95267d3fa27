namespace MiviDex.Web.Services.LeagueUi;

public sealed partial class LeagueUiVisibilityApplier
{
    /// <summary>
    /// The element states for the active in-game style set, the League UI settings and the
    /// caller's features. The auto-init rule holds while the in-game component starts on its own.
    /// </summary>
    private IReadOnlyList<LeagueUiElementState> Resolve() =>
        Resolve(TryGetActiveIngameSet()!, config, ingameConfig.ComponentEnabled, featureProvider.HasFeature);
}
