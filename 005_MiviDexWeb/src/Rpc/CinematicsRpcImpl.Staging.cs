using MiviDex.Rpc;

namespace MiviDex.Web.Rpc;

/// <summary>
/// Prop staging: the cinematic's props held in a scene at one time of its clock, for the editor's
/// gizmo to pose.
/// </summary>
public sealed partial class CinematicsRpcImpl
{
    private readonly CinematicStagingStateDto _stagingState = new();

    public bool IsPropStagingActive => _stagingState.Active;

    /// <summary>
    /// Staging needs the scene that holds the cinematic's prop entities; until the scene editor is
    /// joined (SceneManager), no scene holds them.
    /// </summary>
    public Task<CinematicStagingStateDto> BeginPropStaging(string id, float time)
    {
        var cinematic = RequireCinematic(id);
        throw RpcException.NotFound($"No applied scene holds the props of cinematic '{cinematic.Name}'.");
    }

    public Task EndPropStaging() => Task.CompletedTask;

    public Task SetStagingTime(float time) => Task.CompletedTask;

    public Task SetStagingAutoKey(bool enabled)
    {
        _stagingState.AutoKey = enabled;
        return Task.CompletedTask;
    }

    public Task SelectStagedProp(string propId) => Task.CompletedTask;

    public Task<bool> CaptureStagedPose() => Task.FromResult(false);

    public Task<CinematicStagingStateDto> GetStagingState() => Task.FromResult(_stagingState);

    public RpcSubscription<CinematicStagingEventDto> SubscribeStaging() =>
        _staging.Subscribe("cinematics.subscribe_staging", null);
}
