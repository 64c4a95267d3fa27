using System.Collections.Concurrent;
using System.Text;
using System.Text.Json;
using System.Threading.Channels;
using MiviDex.Common.Api.Cinematics;
using MiviDex.Common.Api.Scene.Events;
using MiviDex.Common.Hotkey;
using MiviDex.Common.JsonConverters;
using MiviDex.GameLib.Cinematics.Data;
using MiviDex.GameLib.Replay;
using MiviDex.GameLib.Replay.Data;
using MiviDex.Rpc;
using Farsight;
using Farsight.BBObject;
using Microsoft.Extensions.Logging;
using NordeTecIPC.LeagueBroadcast.Cinematics;
using NordeTecIPC.LeagueBroadcast.Commands.Cinematics;

namespace MiviDex.Web.Rpc;

/// <summary>
/// The cinematics RPC: the cinematic library (CinematicDbContext), the camera sequence library
/// (SequenceDbContext), playback in the game (the game's module plays the cinematic, its replay API
/// flies the camera sequence) and the editor's event channels.
/// </summary>
public sealed partial class CinematicsRpcImpl : ICinematicsRpc
{
    private readonly CinematicDbContext _db;
    private readonly SequenceDbContext _sequences;
    private readonly LeagueReplayApi _replayApi;
    private readonly SceneManager _sceneManager;
    private readonly SceneEventBroadcaster _sceneEvents;
    private readonly ILogger<CinematicsRpcImpl> _logger;

    private readonly Subscribers<CinematicAuthoringEventDto> _authoring;
    private readonly Subscribers<CinematicPlayback> _playback = new();
    private readonly Subscribers<CinematicStagingEventDto> _staging = new();

    private readonly object _playLock = new();
    private CinematicPlaybackState _state = CinematicPlaybackState.Stopped;
    private bool _entered;
    private Cinematic? _active;
    private float _time;
    private float _duration;
    private bool _autoStopOnComplete = true;

    /// <summary>The camera sequence the renderer was last handed (by arming, saving or applying).</summary>
    private string? _currentSequence;

    public CinematicsRpcImpl(
        CinematicDbContext db,
        SequenceDbContext sequences,
        LeagueReplayApi replayApi,
        SceneManager sceneManager,
        SceneEventBroadcaster sceneEvents,
        CinematicEditorPresence editorPresence,
        ILogger<CinematicsRpcImpl> logger)
    {
        // An editor counts as open while it listens on the authoring channel.
        _authoring = new Subscribers<CinematicAuthoringEventDto>(editorPresence.Enter, editorPresence.Leave);
        _db = db;
        _sequences = sequences;
        _replayApi = replayApi;
        _sceneManager = sceneManager;
        _sceneEvents = sceneEvents;
        _logger = logger;
    }

    /// <summary>True while at least one editor listens on the authoring channel.</summary>
    public bool HasAuthoringSubscribers => _authoring.Any;

    /// <summary>
    /// Goes to every listener of the authoring channel; with none, nothing is sent.
    /// </summary>
    public void PublishAuthoring(CinematicAuthoringEventDto e) => _authoring.Publish(e);

    // ---- the cinematic library ----

    public Task<CinematicList> ListCinematics() =>
        Task.FromResult(new CinematicList { Cinematics = _db.List() });

    public Task<Cinematic> GetCinematic(string id) => Task.FromResult(RequireCinematic(id));

    public Task<Cinematic> CreateCinematic(string name)
    {
        // Props starts as an empty list so later prop calls can add to it without a null check.
        var cinematic = new Cinematic { Id = NewId(), Name = RequireName(name), Props = [] };
        _db.Save(cinematic);
        return Task.FromResult(cinematic);
    }

    public Task<Cinematic> DuplicateCinematic(string sourceId, string targetName)
    {
        // The JSON round trip gives the copy its own props, tracks and keys, so editing one
        // cinematic never changes the other.
        var copy = Clone(RequireCinematic(sourceId));
        copy.Id = NewId();
        copy.Name = RequireName(targetName);
        _db.Save(copy);
        return Task.FromResult(copy);
    }

    public Task DeleteCinematic(string id)
    {
        // Deleting an id that is not stored is a NotFound, not a silent success.
        if (!_db.Delete(id))
            throw RpcException.NotFound($"Cinematic '{id}' was not found.");
        return Task.CompletedTask;
    }

    public Task<CinematicProp> AddBoundText(string requestB64)
    {
        var request = DecodeRequest<AddBoundTextRequest>(requestB64);
        return Task.FromResult(AddProp(request.CinematicId, new CinematicProp
        {
            Kind = CinematicPropKind.BoundText,
            Text = request.Text,
            Font = request.Font,
        }));
    }

    public Task<CinematicProp> AddLogoBillboard(string requestB64)
    {
        var request = DecodeRequest<AddLogoBillboardRequest>(requestB64);
        return Task.FromResult(AddProp(request.CinematicId, new CinematicProp
        {
            Kind = CinematicPropKind.LogoBillboard,
            Source = request.Source,
        }));
    }

    public Task<CinematicProp> AddPlayerVideo(string requestB64)
    {
        var request = DecodeRequest<AddPlayerVideoRequest>(requestB64);
        return Task.FromResult(AddProp(request.CinematicId, new CinematicProp
        {
            Kind = CinematicPropKind.PlayerVideo,
            Source = request.Source,
            TeamSlot = request.TeamSlot,
            PlayerSlot = request.PlayerSlot,
        }));
    }

    public Task RemoveProp(string id, string propId)
    {
        var cinematic = RequireCinematic(id);
        var prop = RequireProp(cinematic, propId);
        // Props cannot be null here because RequireProp found the prop in it.
        cinematic.Props!.Remove(prop);
        _db.Save(cinematic);
        return Task.CompletedTask;
    }

    /// <summary>Replaces the prop's track of the request's kind (or adds it), keys in time order.</summary>
    public Task SetTrack(string requestB64)
    {
        var request = DecodeRequest<SetTrackRequest>(requestB64);
        var cinematic = RequireCinematic(request.CinematicId);
        var prop = RequireProp(cinematic, request.PropId);
        var track = request.Track;
        // Null keys become an empty list. OrderBy is stable, so keys with equal times keep the
        // request's order; for example, keys at 3, 1, 1 become 1, 1, 3.
        track.Keys = (track.Keys ?? []).OrderBy(key => key.Time).ToList();
        prop.Tracks ??= [];
        // A prop holds at most one track per kind here. Only the first track of that kind is
        // replaced, in place, so track order is kept.
        var existing = prop.Tracks.FirstOrDefault(t => t.Kind == track.Kind);
        if (existing is not null)
            prop.Tracks[prop.Tracks.IndexOf(existing)] = track;
        else
            prop.Tracks.Add(track);
        _db.Save(cinematic);
        return Task.CompletedTask;
    }

    public Task SetPropStyle(string requestB64)
    {
        var request = DecodeRequest<SetPropStyleRequest>(requestB64);
        var cinematic = RequireCinematic(request.CinematicId);
        var prop = RequireProp(cinematic, request.PropId);
        // Style is always overwritten, even with null. Font changes only when the request carries
        // one.
        prop.Style = request.Style;
        if (request.Font is not null)
            prop.Font = request.Font;
        _db.Save(cinematic);
        return Task.CompletedTask;
    }

    public Task SetPlayerBinding(string id, string propId, byte teamSlot, byte playerSlot)
    {
        var cinematic = RequireCinematic(id);
        var prop = RequireProp(cinematic, propId);
        prop.TeamSlot = teamSlot;
        prop.PlayerSlot = playerSlot;
        _db.Save(cinematic);
        return Task.CompletedTask;
    }

    public Task<CinematicFontListDto> ListFonts() =>
        Task.FromResult(new CinematicFontListDto { Fonts = CinematicFontDefaults.ListFonts() });

    /// <summary>An empty name takes the cinematic's camera sequence away.</summary>
    public Task SetCameraSequence(string id, string sequenceName)
    {
        var cinematic = RequireCinematic(id);
        // A null, empty or whitespace name clears the binding instead of failing.
        if (string.IsNullOrWhiteSpace(sequenceName))
        {
            cinematic.CameraSequenceName = null;
        }
        else
        {
            var name = sequenceName.Trim();
            // The sequence must exist when it is bound; the binding is stored trimmed.
            if (_sequences.Get(name) is null)
                throw RpcException.NotFound($"Camera sequence '{name}' was not found.");
            cinematic.CameraSequenceName = name;
        }
        _db.Save(cinematic);
        return Task.CompletedTask;
    }

    // ---- the camera sequence library ----

    public Task<CameraSequenceListDto> ListSequences() =>
        Task.FromResult(new CameraSequenceListDto
        {
            Sequences = _sequences.List()
                .Select(entry => CinematicSequenceRpcUtils.BuildSummary(entry.Name, entry.Sequence))
                .ToList(),
            CurrentSequence = _currentSequence ?? "",
        });

    public Task<CameraSequenceDetailDto> GetSequence(string name)
    {
        // ValidateSequenceName returns the trimmed name, which is used for every lookup after it.
        var trimmed = CinematicSequenceRpcUtils.ValidateSequenceName(name);
        return Task.FromResult(CinematicSequenceRpcUtils.BuildDetail(trimmed, RequireSequence(trimmed)));
    }

    public Task<CameraSequenceDetailDto> CreateSequence(string name) =>
        Task.FromResult(SaveNew(name, new ExtendedSequence()));

    public Task<CameraSequenceDetailDto> ImportSequence(string name, string sequenceJson, float skyboxRotation, float skyboxOffset)
    {
        // The name is checked before the JSON is read, so a collision is reported whatever the payload.
        var trimmed = CinematicSequenceRpcUtils.ValidateSequenceName(name);
        RequireFreeName(trimmed);
        return Task.FromResult(SaveNew(trimmed, new ExtendedSequence
        {
            Sequence = CinematicSequenceRpcUtils.DeserializeSequenceJson(sequenceJson),
            SkyboxRotation = skyboxRotation,
            SkyboxOffset = skyboxOffset,
        }));
    }

    public Task<CameraSequenceDetailDto> DuplicateSequence(string sourceName, string targetName)
    {
        var source = RequireSequence(CinematicSequenceRpcUtils.ValidateSequenceName(sourceName));
        // The target name is validated and checked for collisions inside SaveNew. CloneSequence
        // keeps the two sequences from sharing data.
        return Task.FromResult(SaveNew(targetName, new ExtendedSequence
        {
            Sequence = CinematicSequenceRpcUtils.CloneSequence(source.Sequence),
            SkyboxRotation = source.SkyboxRotation,
            SkyboxOffset = source.SkyboxOffset,
        }));
    }

    public async Task<CameraSequenceDetailDto> SaveSequence(string name, string sequenceJson, float skyboxRotation, float skyboxOffset, bool applyIfActive)
    {
        var trimmed = CinematicSequenceRpcUtils.ValidateSequenceName(name);
        var sequence = new ExtendedSequence
        {
            Sequence = CinematicSequenceRpcUtils.DeserializeSequenceJson(sequenceJson),
            SkyboxRotation = skyboxRotation,
            SkyboxOffset = skyboxOffset,
        };
        // Saving overwrites or creates without a collision check. The game gets the new data only
        // when asked to and only if this is the current sequence, compared without regard to case.
        _sequences.Save(trimmed, sequence);
        if (applyIfActive && string.Equals(_currentSequence, trimmed, StringComparison.OrdinalIgnoreCase))
            await _replayApi.SetSequenceAsync(sequence);
        return CinematicSequenceRpcUtils.BuildDetail(trimmed, sequence);
    }

    public Task<CameraSequenceDetailDto> RenameSequence(string oldName, string newName)
    {
        var oldTrimmed = CinematicSequenceRpcUtils.ValidateSequenceName(oldName);
        var newTrimmed = CinematicSequenceRpcUtils.ValidateSequenceName(newName);
        var sequence = RequireSequence(oldTrimmed);
        // A change of case only is a rename onto itself, not a collision.
        if (!string.Equals(oldTrimmed, newTrimmed, StringComparison.OrdinalIgnoreCase))
            RequireFreeName(newTrimmed);
        // Delete comes before save: on a case-only rename both names may address the same entry,
        // and saving first would let the delete remove it.
        _sequences.Delete(oldTrimmed);
        _sequences.Save(newTrimmed, sequence);
        // The current sequence follows the rename, so SetSequenceApplied still finds it.
        if (string.Equals(_currentSequence, oldTrimmed, StringComparison.OrdinalIgnoreCase))
            _currentSequence = newTrimmed;
        return Task.FromResult(CinematicSequenceRpcUtils.BuildDetail(newTrimmed, sequence));
    }

    public Task DeleteSequence(string name)
    {
        var trimmed = CinematicSequenceRpcUtils.ValidateSequenceName(name);
        if (!_sequences.Delete(trimmed))
            throw RpcException.NotFound($"Camera sequence '{trimmed}' was not found.");
        return Task.CompletedTask;
    }

    public async Task<CameraRenderSnapshotDto> CaptureRenderState()
    {
        // A null render means the replay API did not answer. Time and speed are read separately
        // afterwards, so they can belong to a slightly later moment than the render.
        var render = await _replayApi.ReadRenderAsync()
            ?? throw RpcException.NotFound("The game's replay API did not answer; no render state to read.");
        var playbackTime = _replayApi.Time;
        var playbackSpeed = _replayApi.Speed;
        return ToRenderSnapshot(render, playbackTime, playbackSpeed);
    }

    public async Task PreviewSequenceDraft(string sequenceJson, float skyboxRotation, float skyboxOffset, bool preservePlaybackTime)
    {
        var sequence = CinematicSequenceRpcUtils.DeserializeSequenceJson(sequenceJson);
        await _replayApi.SetSequenceAsync(new ExtendedSequence
        {
            Sequence = sequence,
            SkyboxRotation = skyboxRotation,
            SkyboxOffset = skyboxOffset,
        });
        // GetStartTime gives float.MaxValue when the sequence has no start; then the playback time
        // is left alone.
        var start = sequence.GetStartTime();
        if (!preservePlaybackTime && start != float.MaxValue)
            _replayApi.Time = start;
    }

    public RpcSubscription<CinematicAuthoringEventDto> SubscribeAuthoring() =>
        _authoring.Subscribe("cinematics.subscribe_authoring", null);

    /// <summary>True hands the game the current sequence; false takes the sequence off the game.</summary>
    public async Task SetSequenceApplied(bool applied)
    {
        if (!applied)
        {
            // Passing null takes the sequence off the game whether or not one is loaded.
            await _replayApi.SetSequenceAsync(null);
            return;
        }
        // _currentSequence is set by Arm, StartAsync and RenameSequence.
        var name = _currentSequence
            ?? throw RpcException.NotFound("No camera sequence is loaded.");
        await _replayApi.SetSequenceAsync(RequireSequence(name));
    }

    // ---- play-in-game ----

    public Task Arm(string id)
    {
        var cinematic = RequireCinematic(id);
        // Arming resets the clock and completion tracking. A cinematic without a camera sequence
        // keeps the previous current sequence.
        lock (_playLock)
        {
            _active = cinematic;
            _state = CinematicPlaybackState.Armed;
            _entered = false;
            _time = 0f;
            _duration = DurationOf(cinematic);
            if (cinematic.CameraSequenceName is not null)
                _currentSequence = cinematic.CameraSequenceName;
        }
        // Published outside the lock, since the snapshot takes the lock itself.
        PublishPlayback();
        return Task.CompletedTask;
    }

    public Task Go()
    {
        Cinematic active;
        lock (_playLock)
        {
            // Go only starts from Armed; Playing, Completed or Stopped is a BadRequest.
            if (_state != CinematicPlaybackState.Armed || _active is null)
                throw RpcException.BadRequest("No cinematic is armed.");
            active = _active;
        }
        // Runs outside the lock because StartAsync awaits the game.
        return StartAsync(active, 0f);
    }

    public async Task Play(string id)
    {
        await Arm(id);
        await Go();
    }

    public Task PlayRelative(string id)
    {
        float from;
        lock (_playLock)
        {
            // Resumes from the current time only for the same cinematic while it is Playing or
            // Completed. Armed, Stopped or another cinematic starts from 0.
            var running = _active?.Id == id && _state is CinematicPlaybackState.Playing or CinematicPlaybackState.Completed;
            from = running ? _time : 0f;
        }
        return StartAsync(RequireCinematic(id), from);
    }

    /// <summary>Ends playback here even when the game no longer answers.</summary>
    public async Task Stop()
    {
        // The game's answer is not checked, so local playback always ends here.
        await LeagueConnector.StopCinematic();
        lock (_playLock)
        {
            _state = CinematicPlaybackState.Stopped;
            _entered = false;
            _time = 0f;
        }
        PublishPlayback();
    }

    public async Task Seek(float time)
    {
        lock (_playLock)
        {
            // Seeking is allowed while Armed, Playing or Completed.
            if (_active is null || _state == CinematicPlaybackState.Stopped)
                throw RpcException.BadRequest("No cinematic is playing.");
        }
        // The game seeks first. If it refuses, the local state is left untouched.
        if (!await LeagueConnector.SeekCinematic(time))
            throw RpcException.Conflict("The game is not connected.");
        bool stop;
        lock (_playLock)
        {
            _time = time;
            // CinematicFlightCompletion decides the new state. Auto-stop fires only on the seek
            // that completed the cinematic, and only while the setting is on.
            var decision = CinematicFlightCompletion.Evaluate(_state, _entered, time, 0f, _duration);
            _state = decision.State;
            _entered = decision.Entered;
            stop = decision.CompletedNow && _autoStopOnComplete;
        }
        // Stop runs outside the lock and publishes its own snapshot.
        if (stop)
            await Stop();
        else
            PublishPlayback();
    }

    public Task<CinematicPlayback> GetPlaybackStatus() => Task.FromResult(PlaybackSnapshot());

    public Task<CinematicPlaybackSettingsDto> GetPlaybackSettings()
    {
        lock (_playLock)
            return Task.FromResult(new CinematicPlaybackSettingsDto { AutoStopOnComplete = _autoStopOnComplete });
    }

    public Task SetAutoStopOnComplete(bool enabled)
    {
        lock (_playLock)
            _autoStopOnComplete = enabled;
        return Task.CompletedTask;
    }

    public RpcSubscription<CinematicPlayback> SubscribePlayback() =>
        _playback.Subscribe("cinematics.subscribe_playback", PlaybackSnapshot());

    // ------------------------------------------------------------------ //

    /// <summary>
    /// Has the game's module play the cinematic from the time and the replay API fly its camera
    /// sequence; the cinematic stays armed when the game does not take it.
    /// </summary>
    private async Task StartAsync(Cinematic cinematic, float from)
    {
        // The game must take the cinematic before any local state changes. A refusal throws, so an
        // armed cinematic stays armed.
        if (!await LeagueConnector.PlayCinematic(new PlayCinematicCommand { Cinematic = cinematic, StartTime = from }))
            throw RpcException.Conflict("The game is not connected.");

        // A bound sequence missing from the store is skipped. A sequence the game refuses is only
        // logged, and playback still goes on.
        if (cinematic.CameraSequenceName is { } sequenceName && _sequences.Get(sequenceName) is { } sequence)
        {
            if (!await _replayApi.SetSequenceAsync(sequence))
                _logger.LogWarning("Cinematic {Name}: the game did not take camera sequence {Sequence}", cinematic.Name, sequenceName);
        }

        lock (_playLock)
        {
            _active = cinematic;
            _duration = DurationOf(cinematic);
            _time = from;
            _state = CinematicPlaybackState.Playing;
            _entered = false;
            if (cinematic.CameraSequenceName is not null)
                _currentSequence = cinematic.CameraSequenceName;
        }
        _logger.LogInformation("Cinematic {Name} playing from {Time}s", cinematic.Name, from);
        PublishPlayback();
    }

    private CinematicPlayback PlaybackSnapshot()
    {
        lock (_playLock)
            return new CinematicPlayback
            {
                CinematicId = _state == CinematicPlaybackState.Stopped ? "" : _active?.Id ?? "",
                Armed = _state == CinematicPlaybackState.Armed,
                Playing = _state == CinematicPlaybackState.Playing,
                Completed = _state == CinematicPlaybackState.Completed,
                Time = _time,
                Duration = _duration,
            };
    }

    private void PublishPlayback() => _playback.Publish(PlaybackSnapshot());

    /// <summary>The cinematic's length: its last prop key, or the end of its camera sequence if later.</summary>
    private float DurationOf(Cinematic cinematic)
    {
        // Latest key time over all tracks, or 0 with no keys. For example, keys at 2 and 7.5 with
        // a sequence ending at 10 give a duration of 10.
        var lastKey = (cinematic.Props ?? [])
            .SelectMany(prop => prop.Tracks ?? [])
            .SelectMany(track => track.Keys ?? [])
            .Select(key => key.Time)
            .DefaultIfEmpty(0f)
            .Max();
        if (cinematic.CameraSequenceName is { } name && _sequences.Get(name) is { } sequence)
        {
            var end = sequence.Sequence.GetEndTime();
            // GetEndTime gives float.MinValue for a sequence with no end; then only the prop keys
            // count.
            if (end != float.MinValue)
                lastKey = Math.Max(lastKey, end);
        }
        return lastKey;
    }

    private CinematicProp AddProp(string cinematicId, CinematicProp prop)
    {
        var cinematic = RequireCinematic(cinematicId);
        // The server sets the id and an empty track list whatever the request held.
        prop.Id = NewId();
        prop.Tracks = [];
        cinematic.Props ??= [];
        cinematic.Props.Add(prop);
        _db.Save(cinematic);
        return prop;
    }

    private CameraSequenceDetailDto SaveNew(string name, ExtendedSequence sequence)
    {
        // Validates again, so callers may pass a raw, untrimmed name.
        var trimmed = CinematicSequenceRpcUtils.ValidateSequenceName(name);
        RequireFreeName(trimmed);
        _sequences.Save(trimmed, sequence);
        return CinematicSequenceRpcUtils.BuildDetail(trimmed, sequence);
    }

    private void RequireFreeName(string name)
    {
        if (CinematicSequenceRpcUtils.ContainsSequenceName(_sequences.ListNames(), name))
            throw RpcException.Conflict($"A camera sequence named '{name}' already exists.");
    }

    private ExtendedSequence RequireSequence(string name) =>
        _sequences.Get(name) ?? throw RpcException.NotFound($"Camera sequence '{name}' was not found.");

    private Cinematic RequireCinematic(string id) =>
        (string.IsNullOrWhiteSpace(id) ? null : _db.Get(id))
        ?? throw RpcException.NotFound($"Cinematic '{id}' was not found.");

    private static CinematicProp RequireProp(Cinematic cinematic, string propId) =>
        cinematic.Props?.FirstOrDefault(p => p.Id == propId)
        ?? throw RpcException.NotFound($"Prop '{propId}' was not found in cinematic '{cinematic.Id}'.");

    private static string RequireName(string name) =>
        string.IsNullOrWhiteSpace(name) ? throw RpcException.BadRequest("Cinematic name cannot be empty.") : name.Trim();

    /// <summary>
    /// Format "N" is 32 hex digits without hyphens.
    /// </summary>
    private static string NewId() => Guid.NewGuid().ToString("N");

    private static Cinematic Clone(Cinematic cinematic) =>
        JsonSerializer.Deserialize<Cinematic>(
            JsonSerializer.Serialize(cinematic, JsonSerializerOptionsExtensions.Default),
            JsonSerializerOptionsExtensions.Default)!;

    /// <summary>The prop calls carry their request as Base64 of the request's JSON.</summary>
    private static T DecodeRequest<T>(string requestB64)
    {
        try
        {
            // Bad Base64 raises FormatException and bad JSON raises JsonException; both become
            // BadRequest. A JSON null decodes to null and is reported as an empty request.
            var json = Encoding.UTF8.GetString(Convert.FromBase64String(requestB64));
            return JsonSerializer.Deserialize<T>(json, JsonSerializerOptionsExtensions.Default)
                ?? throw RpcException.BadRequest("The request is empty.");
        }
        catch (Exception ex) when (ex is FormatException or JsonException)
        {
            throw RpcException.BadRequest($"The request is not valid: {ex.Message}");
        }
    }

    private static CameraRenderSnapshotDto ToRenderSnapshot(JsonElement render, float playbackTime, float playbackSpeed)
    {
        // A missing or non-numeric field reads as 0. A flag is true only for a literal JSON true.
        float F(string name) => render.TryGetProperty(name, out var v) && v.ValueKind == JsonValueKind.Number ? v.GetSingle() : 0f;
        bool B(string name) => render.TryGetProperty(name, out var v) && v.ValueKind == JsonValueKind.True;
        float Sub(string name, string part) =>
            render.TryGetProperty(name, out var v) && v.ValueKind == JsonValueKind.Object
            && v.TryGetProperty(part, out var p) && p.ValueKind == JsonValueKind.Number ? p.GetSingle() : 0f;

        return new CameraRenderSnapshotDto
        {
            CameraPositionX = Sub("cameraPosition", "x"),
            CameraPositionY = Sub("cameraPosition", "y"),
            CameraPositionZ = Sub("cameraPosition", "z"),
            CameraRotationX = Sub("cameraRotation", "x"),
            CameraRotationY = Sub("cameraRotation", "y"),
            CameraRotationZ = Sub("cameraRotation", "z"),
            FieldOfView = F("fieldOfView"),
            NearClip = F("nearClip"),
            FarClip = F("farClip"),
            PlaybackTime = playbackTime,
            PlaybackSpeed = playbackSpeed,
            NavGridOffset = F("navGridOffset"),
            SkyboxRotation = F("skyboxRotation"),
            SkyboxOffset = F("skyboxOffset"),
            DepthFogEnabled = B("depthFogEnabled"),
            DepthFogStart = F("depthFogStart"),
            DepthFogEnd = F("depthFogEnd"),
            DepthFogIntensity = F("depthFogIntensity"),
            DepthFogColorR = Sub("depthFogColor", "r"),
            DepthFogColorG = Sub("depthFogColor", "g"),
            DepthFogColorB = Sub("depthFogColor", "b"),
            DepthFogColorA = Sub("depthFogColor", "a"),
            HeightFogEnabled = B("heightFogEnabled"),
            HeightFogStart = F("heightFogStart"),
            HeightFogEnd = F("heightFogEnd"),
            HeightFogIntensity = F("heightFogIntensity"),
            HeightFogColorR = Sub("heightFogColor", "r"),
            HeightFogColorG = Sub("heightFogColor", "g"),
            HeightFogColorB = Sub("heightFogColor", "b"),
            HeightFogColorA = Sub("heightFogColor", "a"),
            DepthOfFieldEnabled = B("depthOfFieldEnabled"),
            DepthOfFieldCircle = F("depthOfFieldCircle"),
            DepthOfFieldWidth = F("depthOfFieldWidth"),
            DepthOfFieldNear = F("depthOfFieldNear"),
            DepthOfFieldMid = F("depthOfFieldMid"),
            DepthOfFieldFar = F("depthOfFieldFar"),
        };
    }

    /// <summary>
    /// The listeners of one subscription channel. A slow listener loses its oldest events rather than
    /// holding up the publisher.
    /// </summary>
    private sealed class Subscribers<T>(Action? opened = null, Action? closed = null)
    {
        /// <summary>
        /// One bounded channel per listener, keyed by a fresh Guid.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, Channel<T>> _channels = new();

        public bool Any => !_channels.IsEmpty;

        public void Publish(T value)
        {
            foreach (var channel in _channels.Values)
                channel.Writer.TryWrite(value);
        }

        /// <summary>A listener that first gets initial (when given), then every publish.</summary>
        public RpcSubscription<T> Subscribe(string name, T? initial)
        {
            var id = Guid.NewGuid();
            // Holds up to 64 unread events; a 65th unread event drops the oldest one.
            var channel = Channel.CreateBounded<T>(new BoundedChannelOptions(64) { FullMode = BoundedChannelFullMode.DropOldest });
            // Registered before the first read, so events published before the listener starts
            // reading are buffered rather than lost.
            _channels[id] = channel;
            if (initial is not null)
                channel.Writer.TryWrite(initial);
            return RpcSubscription<T>.Create(name, () => ReadAsync(id, channel));
        }

        private async IAsyncEnumerable<T> ReadAsync(Guid id, Channel<T> channel,
            [System.Runtime.CompilerServices.EnumeratorCancellation] CancellationToken ct = default)
        {
            // Presence counts from the first read, not from Subscribe.
            opened?.Invoke();
            try
            {
                await foreach (var value in channel.Reader.ReadAllAsync(ct))
                    yield return value;
            }
            finally
            {
                // The finally runs on completion, cancellation or disposal, so the listener stops
                // receiving and closed is called exactly once per enumeration.
                _channels.TryRemove(id, out _);
                closed?.Invoke();
            }
        }
    }
}
