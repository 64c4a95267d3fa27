/*
 * Lets an editor gizmo pose the props of a cinematic inside a scene and turns the resulting moves
 * into keyframes. BeginAsync strips each prop entity's animation script, pushes the pose sampled
 * at the edit time, selects the props and starts a background pump over scene events. The pump
 * feeds gizmo transform and selection events into OnTransformsAsync and OnSelectionChanged.
 * Transforms that differ from the sampled curve are upserted as keys, either at once (auto-key) or
 * later through CaptureAsync, then saved. EndAsync tears the session down and can regenerate
 * playback scripts. All mutable state is guarded by _lock, and async scene calls run on local
 * copies taken under it.
 */
using System.Numerics;
using System.Threading.Channels;
using MiviDex.Common.Api.Scene.Events;
using MiviDex.GameLib.Cinematics;
using MiviDex.GameLib.Cinematics.Data;
using NordeTecIPC.LeagueBroadcast.Cinematics;
using NordeTecIPC.LeagueBroadcast.Entity;
using NordeTecIPC.LeagueBroadcast.Scene;
using Farsight.BBObject;
using Microsoft.Extensions.Logging;

namespace MiviDex.Web.Rpc;

internal sealed class CinematicPropStaging : IDisposable
{
    /// <summary>
    /// Only used by PersistAsync, which saves the whole cinematic under _lock.
    /// </summary>
    private readonly CinematicDbContext _db;
    private readonly SceneEventBroadcaster _broadcaster;
    private readonly SceneManager _sceneManager;
    private readonly ILogger _logger;

    // Translation changes below this distance (world units) don't spawn keyframes
    // — avoids keyframe spam from sub-pixel gizmo drags.
    private const float PositionEpsilon = 0.05f;

    /// <summary>
    /// Scale is compared per axis as an absolute difference; a prop with no sampled scale is
    /// compared against (1,1,1).
    /// </summary>
    private const float ScaleEpsilon     = 0.0001f;
    // Less than ~0.05° of rotation is below gizmo numeric input resolution.
    private const float RotationDegreesEpsilon = 0.05f;

    /// <summary>
    /// Guards every mutable field below and the cinematic's prop tracks. Scene calls are awaited
    /// outside it on locals copied while holding it.
    /// </summary>
    private readonly object _lock = new();
    /// <summary>
    /// Maps native entity id to prop id. It is filled only in BeginAsync, for props whose
    /// "cinematic_&lt;id&gt;" entity was found. It doubles as the set of staged entities:
    /// transforms and selections for any other entity are ignored.
    /// </summary>
    private readonly Dictionary<ulong, string> _propIdByEntity = new();
    /// <summary>
    /// Last known transform per staged entity, written both by PushPoseAsync and by incoming gizmo
    /// events; CaptureAsync commits whatever is here. It is cleared on Begin, not on End.
    /// </summary>
    private readonly Dictionary<ulong, ComponentTransform> _liveTransforms = new();

    private Cinematic? _cinematic;
    private Scene? _scene;
    /// <summary>
    /// Edit time in seconds; every key written by CommitTransform lands at this time.
    /// </summary>
    private float _time;
    private bool _autoKey;
    private string? _selectedPropId;
    /// <summary>
    /// _unsubscribe and _pumpCts are set together by SubscribeToSceneEvents and swapped out
    /// together by UnsubscribeFromSceneEvents.
    /// </summary>
    private Action? _unsubscribe;
    private CancellationTokenSource? _pumpCts;
    private bool _disposed;

    /// <summary>
    /// Raised with Kind "selection" from OnSelectionChanged and "committed" from CommitTransform.
    /// It is invoked outside the lock, and may be invoked on the pump's thread-pool thread.
    /// </summary>
    public event EventHandler<CinematicStagingEventDto>? Changed;

    public CinematicPropStaging(
        CinematicDbContext db,
        SceneEventBroadcaster broadcaster,
        SceneManager sceneManager,
        ILogger logger)
    {
        _db = db;
        _broadcaster = broadcaster;
        _sceneManager = sceneManager;
        _logger = logger;
        // Default ON: any real drag keys us.
        _autoKey = true;
    }

    public bool IsActive
    {
        get { lock (_lock) return _cinematic is not null; }
    }

    public string? CinematicId
    {
        get { lock (_lock) return _cinematic?.Id; }
    }

    public CinematicStagingStateDto State
    {
        get
        {
            // SceneApplied is derived from a nonzero NativeSceneId; with no scene it is false.
            lock (_lock)
                return new CinematicStagingStateDto
                {
                    Active = _cinematic is not null,
                    CinematicId = _cinematic?.Id ?? "",
                    Time = _time,
                    AutoKey = _autoKey,
                    SelectedPropId = _selectedPropId ?? "",
                    SceneApplied = (_scene?.NativeSceneId ?? 0u) != 0u,
                };
        }
    }

    /// <summary>
    /// For each prop, unhooks its cinematic animation script (so playback stops driving
    /// it), pushes the snapshot pose for <paramref name="time"/>, then hands the prop's
    /// entity to the zone's gizmo by putting the scene into exclusive edit mode.
    /// </summary>
    public async Task BeginAsync(Cinematic cinematic, Scene scene, float time)
    {
        // Ending any previous session first stops its pump and releases edit mode. Passing a null
        // anchor means the previous cinematic's scripts are not rewritten.
        await EndAsync(propClockAnchor: null);
        lock (_lock)
        {
            _cinematic = cinematic;
            _scene = scene;
            _time = time;
            _selectedPropId = null;
            _propIdByEntity.Clear();
            _liveTransforms.Clear();
        }

        // Props with no Id or no matching entity are skipped and never enter _propIdByEntity, so
        // the gizmo cannot key them.
        foreach (var prop in cinematic.Props ?? [])
        {
            var entity = FindPropEntity(scene, prop.Id);
            if (entity is null) continue;
            lock (_lock)
                _propIdByEntity[entity.Id] = prop.Id ?? "";

            // Removing the Script component stops playback from overwriting the poses pushed below
            // while the user edits.
            await scene.RemoveComponentAsync(entity.Id, ComponentKind.Script);
        }

        scene.IsActive = true;
        await ClearForeignSelectionsAsync(scene);
        await PushPoseAsync(cinematic, scene, time);

        // Starts with every staged entity selected; with no matched props the selection is empty.
        await scene.SetSelectionAsync(_propIdByEntity.Keys.ToList());
        _sceneManager.SetExclusiveEditMode(scene);
        // The pump starts last. From here on, gizmo transforms on the staged scene become keys.
        SubscribeToSceneEvents();

        _logger.LogInformation(
            "Cinematic {Name}: prop staging started at t={Time}s ({Count} prop(s) armed for the gizmo).",
            cinematic.Name, time, _propIdByEntity.Count);
    }

    /// <summary>
    /// Move the shared clock and repaint every staged prop from its snapshot at the
    /// new time.
    /// </summary>
    public async Task SetTimeAsync(float time)
    {
        Cinematic? cin;
        Scene? scene;
        lock (_lock)
        {
            // Returns without effect when no session is active.
            if (_cinematic is null || _scene is null) return;
            _time = time;
            cin = _cinematic;
            scene = _scene;
        }
        // PushPoseAsync overwrites _liveTransforms with the sampled pose, so a drag not yet
        // captured at the old time is dropped. A later CaptureAsync then finds no difference from
        // the baseline.
        await PushPoseAsync(cin, scene, time);
    }

    public void SetAutoKey(bool enabled)
    {
        lock (_lock) _autoKey = enabled;
    }

    /// <summary>Move the editor gizmo onto one prop (or all of them, given "").</summary>
    public async Task SelectPropAsync(string propId)
    {
        Scene scene;
        List<ulong> ids;
        lock (_lock)
        {
            if (_cinematic is null || _scene is null) return;
            scene = _scene;
            _selectedPropId = propId;
            // An empty id selects all staged entities; an id not staged yields an empty selection.
            ids = string.IsNullOrEmpty(propId)
                ? _propIdByEntity.Keys.ToList()
                : _propIdByEntity.Where(kv => kv.Value == propId).Select(kv => kv.Key).ToList();
        }
        await scene.SetSelectionAsync(ids);
    }

    /// <summary>Bake the current visual poses as keyframes, for props dragged without auto-key.</summary>
    public async Task<bool> CaptureAsync()
    {
        Cinematic cinematic;
        float time;
        List<(ulong EntityId, ComponentTransform Transform)> live;
        lock (_lock)
        {
            if (_cinematic is null) return false;
            cinematic = _cinematic;
            time = _time;
            // Copied under the lock so the commits below iterate a snapshot while gizmo events
            // keep updating the dictionary.
            live = _liveTransforms.Select(kv => (kv.Key, kv.Value)).ToList();
        }

        var changed = false;
        // Non-short-circuit |= makes every entity get committed even after one has already
        // changed.
        foreach (var (entityId, transform) in live)
            changed |= CommitTransform(cinematic, entityId, transform, time);

        // Saves once per capture rather than once per entity.
        if (changed)
            await PersistAsync(cinematic);
        return changed;
    }

    /// <summary>
    /// Hand the scene back to the event animation clock. When a clock anchor is given, each
    /// prop's animation script is rewritten from that anchor so playback takes over.
    /// </summary>
    public async Task EndAsync(float? propClockAnchor)
    {
        Cinematic? cinematic;
        Scene? scene;
        lock (_lock)
        {
            cinematic = _cinematic;
            scene = _scene;
            // State is cleared before any await, so a pump event arriving mid-teardown sees no
            // cinematic and is dropped.
            _cinematic = null;
            _scene = null;
            _selectedPropId = null;
        }
        // Runs even when nothing was staged, which lets BeginAsync call this safely on a fresh
        // instance.
        UnsubscribeFromSceneEvents();
        if (cinematic is null || scene is null) return;

        await scene.SetSelectionAsync([]);
        _sceneManager.SetExclusiveEditMode(null);

        // With no anchor the props keep no animation script, so playback does not drive them.
        if (propClockAnchor is { } anchor)
        {
            foreach (var prop in cinematic.Props ?? [])
            {
                var entity = FindPropEntity(scene, prop.Id);
                if (entity is null) continue;

                // Replaces the script component with a single generated entry built from the
                // prop's current tracks, including keys added during this session.
                await scene.SetComponentAsync(entity.Id, new Component(new ComponentScript
                {
                    Scripts =
                    [
                        new ScriptEntry
                        {
                            Name = "cinematic_anim_" + prop.Id,
                            Content = CinematicScriptGenerator.Generate(prop, anchor),
                            Enabled = true,
                        }
                    ]
                }));
            }
        }

        _logger.LogInformation("Cinematic {Name}: prop staging ended.", cinematic.Name);
    }

    // ------------------------------------------------------------------ //

    private async Task PushPoseAsync(Cinematic cinematic, Scene scene, float time)
    {
        // Collects two components per found prop so the whole pose goes to the scene in one batch
        // call.
        var batch = new List<SetComponent>();
        foreach (var prop in cinematic.Props ?? [])
        {
            var entity = FindPropEntity(scene, prop.Id);
            if (entity is null) continue;

            CinematicSampler.CinematicPose pose;
            ComponentTransform transform;

            lock (_lock)
            {
                // Sampling happens under the lock because CommitTransform mutates the same tracks
                // under it.
                pose = CinematicSampler.Sample(prop, time);
                transform = ToTransform(pose);
                _liveTransforms[entity.Id] = transform;
            }

            batch.Add(new SetComponent
            {
                EntityId = entity.Id,
                Component = new Component(transform),
            });

            // A keyframed Opacity can fade the prop out (alpha 0), which would hide it from
            // the gizmo: keep the prop shown with at least a little alpha while staging.
            batch.Add(new SetComponent
            {
                EntityId = entity.Id,
                Component = new Component(new ComponentVisibility
                {
                    Visible = true,
                    Opacity = MathF.Max(pose.Opacity ?? 1f, 0.25f),
                }),
            });
        }

        // Skips the scene call when no prop entity was found.
        if (batch.Count > 0)
            await scene.SetComponentBatchAsync(batch);
    }

    private static ComponentTransform ToTransform(CinematicSampler.CinematicPose pose)
    {
        // Missing channels fall back to the origin, unit scale and identity rotation; ParentId is
        // always 0.
        var position = pose.Position ?? Vector3.Zero;
        var scale = pose.Scale ?? Vector3.One;
        var rotation = pose.RotationEulerDegrees is { } r
            ? CinematicRotation.ToQuaternion(r.X, r.Y, r.Z)
            : Quaternion.Identity;

        return new ComponentTransform
        {
            Position = new NordeTecIPC.LeagueBroadcast.Common.Vector3 { X = position.X, Y = position.Y, Z = position.Z },
            Rotation = new NordeTecIPC.LeagueBroadcast.Common.Quaternion { X = rotation.X, Y = rotation.Y, Z = rotation.Z, W = rotation.W },
            Scale = new NordeTecIPC.LeagueBroadcast.Common.Vector3 { X = scale.X, Y = scale.Y, Z = scale.Z },
            ParentId = 0,
        };
    }

    /// <summary>
    /// Deselect everything in every other applied scene the manager knows about, so only
    /// the staged scene owns the selection.
    /// </summary>
    private async Task ClearForeignSelectionsAsync(Scene staged)
    {
        foreach (var scene in _sceneManager.Scenes)
        {
            // Skips the staged scene and any scene whose NativeSceneId is 0.
            if (ReferenceEquals(scene, staged) || scene.NativeSceneId == 0)
                continue;
            await scene.SetSelectionAsync([]);
        }
    }

    private static EntityRecord? FindPropEntity(Scene scene, string? propId)
    {
        if (string.IsNullOrEmpty(propId))
            return null;
        // Logical identity = the "cinematic_<propId>" entity name.
        return scene.GetAllEntities().FirstOrDefault(e => e.Name == $"cinematic_{propId}");
    }

    private void SubscribeToSceneEvents()
    {
        // The pump runs on the thread pool and its task is discarded. Cancelling cts ends
        // ReadAllAsync with OperationCanceledException.
        var (reader, unsubscribe) = _broadcaster.Subscribe();
        var cts = new CancellationTokenSource();
        lock (_lock)
        {
            _unsubscribe = unsubscribe;
            _pumpCts = cts;
        }
        _ = Task.Run(() => PumpAsync(reader, cts.Token), cts.Token);
    }

    private void UnsubscribeFromSceneEvents()
    {
        Action? unsubscribe;
        CancellationTokenSource? cts;
        lock (_lock)
        {
            unsubscribe = _unsubscribe;
            cts = _pumpCts;
            _unsubscribe = null;
            _pumpCts = null;
        }
        // Cancels and disposes the pump token before unsubscribing from the broadcaster.
        cts?.Cancel();
        cts?.Dispose();
        unsubscribe?.Invoke();
    }

    private async Task PumpAsync(ChannelReader<SceneEventWrapper> reader, CancellationToken token)
    {
        try
        {
            // Events are handled one at a time in arrival order; each handler is awaited before
            // the next read.
            await foreach (var wrapper in reader.ReadAllAsync(token))
                await HandleSceneEventAsync(wrapper);
        }
        catch (OperationCanceledException) { }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Cinematic prop staging: scene event pump stopped unexpectedly.");
        }
    }

    private async Task HandleSceneEventAsync(SceneEventWrapper wrapper)
    {
        uint nativeSceneId;
        lock (_lock)
        {
            // Events arriving while no session is active are discarded.
            if (_cinematic is null || _scene is null) return;
            nativeSceneId = _scene.NativeSceneId;
        }

        if (wrapper.Event is { } evt)
        {
            // Only events for the staged scene's native id are handled, and at most one of the
            // three kinds per wrapper.
            if (evt.TryGet<SceneEntityTransformUpdates>(out var updates) && updates.SceneId == nativeSceneId)
            {
                await OnTransformsAsync(updates.Updates ?? []);
            }
            else if (evt.TryGet<SceneEntityChanged>(out var changed) && changed.SceneId == nativeSceneId)
            {
                var transformComp = (changed.ChangedComponents ?? [])
                    .FirstOrDefault(c => c.Kind == Component.ItemKind.Transform);
                // The Kind recheck tells a found transform apart from the default value
                // FirstOrDefault yields when no transform entry exists.
                if (transformComp.Kind == Component.ItemKind.Transform && transformComp.Transform is not null)
                {
                    // A single-entity change is wrapped as a one-element update list so it follows
                    // the same path as batched updates.
                    await OnTransformsAsync([new EntityTransformUpdate
                    {
                        EntityId = changed.EntityId,
                        Transform = transformComp.Transform,
                    }]);
                }
            }
            else if (evt.TryGet<SceneSelectionChanged>(out var selection) && selection.SceneId == nativeSceneId)
            {
                OnSelectionChanged(selection.SelectedEntityIds ?? []);
            }
        }
    }

    private async Task OnTransformsAsync(IList<EntityTransformUpdate> updates)
    {
        Cinematic? cinematic;
        float time;
        bool autoKey;
        lock (_lock)
        {
            cinematic = _cinematic;
            time = _time;
            autoKey = _autoKey;
            foreach (var update in updates)
            {
                // Transforms are cached even with auto-key off, which is what CaptureAsync later
                // commits.
                if (_propIdByEntity.ContainsKey(update.EntityId))
                    _liveTransforms[update.EntityId] = update.Transform;
            }
        }
        // With auto-key off, updates only refresh the cache.
        if (cinematic is null || !autoKey) return;

        var changed = false;
        foreach (var update in updates)
            changed |= CommitTransform(cinematic, update.EntityId, update.Transform, time);

        if (changed)
            await PersistAsync(cinematic);
    }

    private void OnSelectionChanged(IList<ulong> selectedIds)
    {
        string? propId;
        lock (_lock)
        {
            // Exactly one staged entity selected gives its prop id. Zero, several or unknown
            // entities give null, reported as "".
            propId = selectedIds.Count == 1 && _propIdByEntity.TryGetValue(selectedIds[0], out var id)
                ? id
                : null;
            _selectedPropId = propId;
        }
        Changed?.Invoke(this, new CinematicStagingEventDto { Kind = "selection", PropId = propId ?? "" });
    }

    /// <summary>
    /// Upsert one channel keyframe per changed TRS channel at <paramref name="time"/>, so each
    /// channel's WHOLE curve is preserved instead of being collapsed to a flat constant across
    /// the prop's span. Returns true if any channel's keyframe was created or updated.
    ///
    /// Each channel is compared to its own previously-sampled value at the edit time and
    /// keyed independently.
    /// </summary>
    private bool CommitTransform(Cinematic cinematic, ulong entityId, ComponentTransform transform, float time)
    {
        string propId;
        lock (_lock)
        {
            if (!_propIdByEntity.TryGetValue(entityId, out propId!))
                return false;
        }

        var changed = false;
        lock (_lock)
        {
            // Looks the prop up on the passed cinematic. If it is no longer there, nothing is
            // keyed.
            var prop = (cinematic.Props ?? []).FirstOrDefault(p => p.Id == propId);
            if (prop is null) return false;

            // The baseline is sampled once, before any upsert in this call, so keying one channel
            // cannot shift another channel's comparison.
            var baseline = CinematicSampler.Sample(prop, time);

            var gizmoPosition = new Vector3(transform.Position.X, transform.Position.Y, transform.Position.Z);
            // Example: a baseline of (1,0,0) and a gizmo value of (1.03,0,0) differ by 0.03 ≤
            // 0.05, so no key is written; (1.1,0,0) writes a key. A prop with no sampled position
            // always gets a key.
            if (Differs(baseline.Position, gizmoPosition, PositionEpsilon))
            {
                UpsertKey(prop, TrackKind.Translation, time, gizmoPosition);
                changed = true;
            }

            var gizmoScale = new Vector3(transform.Scale.X, transform.Scale.Y, transform.Scale.Z);
            // Unlike position, a missing scale baseline becomes (1,1,1), so an unscaled prop left
            // at scale 1 is not keyed.
            if (Differs(baseline.Scale ?? Vector3.One, gizmoScale, ScaleEpsilon))
            {
                UpsertKey(prop, TrackKind.Scale, time, gizmoScale);
                changed = true;
            }

            var gizmoRotation = new Quaternion(
                transform.Rotation.X, transform.Rotation.Y, transform.Rotation.Z, transform.Rotation.W);
            var baselineEuler = baseline.RotationEulerDegrees ?? Vector3.Zero;
            // Rotation is compared in Euler degrees. With no baseline rotation the conversion gets
            // zero angles as its reference, and Differs reports a change.
            var gizmoEuler = CinematicRotation.ToEulerDegrees(gizmoRotation, baselineEuler);
            if (Differs(baseline.RotationEulerDegrees, gizmoEuler, RotationDegreesEpsilon))
            {
                UpsertKey(prop, TrackKind.Rotation, time, gizmoEuler);
                changed = true;
            }
        }

        // Raised at most once per call, after the lock is released.
        if (changed)
            Changed?.Invoke(this, new CinematicStagingEventDto { Kind = "committed", PropId = propId ?? "" });
        return changed;
    }

    private static bool Differs(Vector3? baseline, Vector3 value, float epsilon)
    {
        // A missing baseline always counts as different.
        if (baseline is not { } v)
            return true;
        // Strict > means a difference exactly equal to epsilon does not count.
        return MathF.Abs(v.X - value.X) > epsilon
            || MathF.Abs(v.Y - value.Y) > epsilon
            || MathF.Abs(v.Z - value.Z) > epsilon;
    }

    private static void UpsertKey(CinematicProp prop, TrackKind kind, float time, Vector3 value)
    {
        // Creates the track list and a track of this kind on demand; if several tracks share the
        // kind, the first is used.
        prop.Tracks ??= [];
        var track = prop.Tracks.FirstOrDefault(t => t.Kind == kind);
        if (track is null)
        {
            track = new CinematicTrack { Kind = kind, Keys = [] };
            prop.Tracks.Add(track);
        }
        track.Keys ??= [];

        // Keys within 0.001 s count as the same time and are overwritten in place, keeping their
        // own time and easing. Example: an edit at 2.0 updates a key stored at 2.0004.
        var existing = track.Keys.FirstOrDefault(k => MathF.Abs(k.Time - time) < 0.001f);
        if (existing is not null)
        {
            existing.X = value.X;
            existing.Y = value.Y;
            existing.Z = value.Z;
            return;
        }

        // New keys use linear easing, with FloatValue 0 and BoolValue true.
        track.Keys.Add(new CinematicKeyframe
        {
            Time = time,
            X = value.X,
            Y = value.Y,
            Z = value.Z,
            FloatValue = 0f,
            BoolValue = true,
            Easing = BlendEasing.Linear,
        });
        // Re-sorting into the existing list keeps track.Keys the same object. OrderBy is stable,
        // so keys with equal times keep their order.
        var ordered = track.Keys.OrderBy(k => k.Time).ToList();
        track.Keys.Clear();
        foreach (var k in ordered) track.Keys.Add(k);
    }

    /// <summary>
    /// Saves synchronously and returns a completed task. A save failure is logged and swallowed,
    /// leaving the new keys only in memory while callers still report a change.
    /// </summary>
    private Task PersistAsync(Cinematic cinematic)
    {
        try
        {
            // Holding the lock keeps a save from running while another commit mutates the tracks.
            lock (_lock)
                _db.Save(cinematic);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Cinematic {Name}: failed to persist gizmo-driven keyframes.", cinematic.Name);
        }
        return Task.CompletedTask;
    }

    public void Dispose()
    {
        // Dispose only stops the pump. It does not call EndAsync, so selection, edit mode and
        // removed scripts stay as they were.
        if (_disposed) return;
        _disposed = true;
        UnsubscribeFromSceneEvents();
    }
}
