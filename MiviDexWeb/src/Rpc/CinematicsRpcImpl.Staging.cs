using Farsight.BBObject;
using MiviDex.Rpc;
using NordeTecIPC.LeagueBroadcast.Cinematics;

namespace MiviDex.Web.Rpc;

/// <summary>
/// Prop staging: the cinematic's props held in the scene that shows them, at one time of its clock,
/// for the editor's gizmo to pose (CinematicPropStaging does the work).
/// </summary>
public sealed partial class CinematicsRpcImpl : IDisposable
{
    private readonly object _stagingLock = new();
    private CinematicPropStaging? _propStaging;

    public bool IsPropStagingActive => _propStaging?.IsActive == true;

    /// <summary>
    /// Fails with NotFound before the staging object is created when no scene holds an entity named
    /// after one of the cinematic's props.
    /// </summary>
    public async Task<CinematicStagingStateDto> BeginPropStaging(string id, float time)
    {
        var cinematic = RequireCinematic(id);
        var scene = FindStagingScene(cinematic)
            ?? throw RpcException.NotFound($"No scene holds the props of cinematic '{cinematic.Name}'.");
        var staging = PropStaging();
        await staging.BeginAsync(cinematic, scene, time);
        return staging.State;
    }

    /// <summary>The props' animation takes over again from the staged time.</summary>
    public Task EndPropStaging() =>
        _propStaging is { IsActive: true } staging ? staging.EndAsync(staging.State.Time) : Task.CompletedTask;

    /// <summary>
    /// Moving the staging clock needs an active staging; otherwise this is a BadRequest.
    /// </summary>
    public Task SetStagingTime(float time) => RequireStaging().SetTimeAsync(time);

    public Task SetStagingAutoKey(bool enabled)
    {
        // Uses PropStaging() rather than RequireStaging(), so auto-key can be set while no staging
        // is active.
        PropStaging().SetAutoKey(enabled);
        return Task.CompletedTask;
    }

    /// <summary>
    /// A null prop id is passed on as an empty string.
    /// </summary>
    public Task SelectStagedProp(string propId) => RequireStaging().SelectPropAsync(propId ?? "");

    public Task<bool> CaptureStagedPose() =>
        _propStaging is { IsActive: true } staging ? staging.CaptureAsync() : Task.FromResult(false);

    /// <summary>
    /// Creates the staging object on first use, so this never fails, even before any staging has
    /// begun.
    /// </summary>
    public Task<CinematicStagingStateDto> GetStagingState() => Task.FromResult(PropStaging().State);

    public RpcSubscription<CinematicStagingEventDto> SubscribeStaging() =>
        _staging.Subscribe("cinematics.subscribe_staging", null);

    public void Dispose() => _propStaging?.Dispose();

    /// <summary>The scene holding an entity of one of the cinematic's props ("cinematic_&lt;propId&gt;").</summary>
    private Scene? FindStagingScene(Cinematic cinematic)
    {
        // Props without an id are skipped. The first scene, in the scene manager's order, that
        // holds any matching entity is chosen.
        var names = (cinematic.Props ?? [])
            .Where(prop => !string.IsNullOrEmpty(prop.Id))
            .Select(prop => $"cinematic_{prop.Id}")
            .ToHashSet();
        return _sceneManager.Scenes.FirstOrDefault(scene => scene.GetAllEntities().Any(entity => names.Contains(entity.Name)));
    }

    private CinematicPropStaging PropStaging()
    {
        // The lock stops two first calls from building two instances and subscribing two Changed
        // handlers.
        lock (_stagingLock)
        {
            if (_propStaging is null)
            {
                _propStaging = new CinematicPropStaging(_db, _sceneEvents, _sceneManager, _logger);
                // Every change is forwarded to the listeners of the staging channel.
                _propStaging.Changed += (_, e) => _staging.Publish(e);
            }
            return _propStaging;
        }
    }

    private CinematicPropStaging RequireStaging() =>
        _propStaging is { IsActive: true } staging ? staging : throw RpcException.BadRequest("Prop staging is not active.");
}
