using System.Threading.Tasks;
using MiviDex.Rpc;

namespace MiviDex.Web.Rpc;

/// <summary>
/// Desktop-authoritative Champion Detail target state. Subscribers (the
/// Composition WebView, the Controls WebView) all read and write the same
/// <see cref="ChampionDetailStateDto"/>; writes flow desktop-side straight into
/// the GameLib CacheObjectChampionDetailTarget map-frame slot, which rides the
/// existing debug-map-frame telemetry to League as LOCAL_PLAYER_INFO.jsonc.
/// </summary>
[FlatBuffersRpc("championDetail")]
public interface IChampionDetailRpc
{
    /// <summary>Current state, last write wins. Stable shape (fixed number of slots).</summary>
    Task<ChampionDetailStateDto> GetState();

    /// <summary>Roster of five named summoner slots. Searchable, not the cinematic picker.</summary>
    Task<ChampionDetailRosterDto> GetRoster();

    /// <summary>Switch to Auto; GameLib falls back to the local player handle.</summary>
    Task SetAuto();

    /// <summary>Pin one of the five slots; GameLib falls back the same way it does in Auto if the target is unresolvable.</summary>
    Task SetManual(int playerIndex);

    /// <summary>Keep the mode but clear the published handle (target stops refreshing).</summary>
    Task SetHidden();

    /// <summary>Streams the merged ChampionDetailStateDto on every command edge from any sender.</summary>
    [RpcSubscribe]
    RpcSubscription<ChampionDetailStateDto> SubscribeState();
}
