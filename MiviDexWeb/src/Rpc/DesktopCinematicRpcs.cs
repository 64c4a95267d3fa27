using System.Numerics;
using System.Threading.Tasks;
using MiviDex.Rpc;
using NordeTecIPC.LeagueBroadcast.Cinematics;

#pragma warning disable IDE1006

namespace MiviDex.Web.Rpc;

/// <summary>
/// Whether the capture playhead has crossed the loaded sequence's first cut, i.e. whether
/// the camera blend-off owns world clearing. Lives with the ICinematicsRpc shapes (which
/// reference it) so the JS generator sees it as a plain (non-IPC) enum.
/// </summary>
public enum CinematicPlaybackState
{
    /// <summary>
    /// Order runs from idle, to armed, to running, to finished.
    /// </summary>
    Stopped,
    Armed,
    Playing,
    Completed,
}

/// <summary>
/// Registered under "cinematics"; covers the cinematic library, camera sequences, in-game playback
/// and staging.
/// </summary>
[FlatBuffersRpc("cinematics")]
public interface ICinematicsRpc
{
    // ---- the cinematic library ----
    Task<CinematicList> ListCinematics();
    /// <summary>
    /// Ids are strings chosen by the desktop; names passed to Create and Duplicate are display
    /// names.
    /// </summary>
    Task<Cinematic> GetCinematic(string id);
    Task<Cinematic> CreateCinematic(string name);
    Task<Cinematic> DuplicateCinematic(string sourceId, string targetName);
    Task DeleteCinematic(string id);

    /// <summary>
    /// The prop-adding calls and SetTrack and SetPropStyle take a Base64-encoded request string
    /// instead of typed arguments.
    /// </summary>
    Task<CinematicProp> AddBoundText(string requestB64);
    Task<CinematicProp> AddLogoBillboard(string requestB64);
    Task<CinematicProp> AddPlayerVideo(string requestB64);
    Task RemoveProp(string id, string propId);
    Task SetTrack(string requestB64);
    Task SetPropStyle(string requestB64);
    /// <summary>
    /// teamSlot and playerSlot are bytes, so each must fall within 0 to 255.
    /// </summary>
    Task SetPlayerBinding(string id, string propId, byte teamSlot, byte playerSlot);
    Task<CinematicFontListDto> ListFonts();
    Task SetCameraSequence(string id, string sequenceName);

    // ---- the camera sequence library (what the Cinematics editor authors and saves) ----
    Task<CameraSequenceListDto> ListSequences();
    /// <summary>
    /// Sequences are addressed by name rather than id, so a rename changes the key every caller
    /// uses.
    /// </summary>
    Task<CameraSequenceDetailDto> GetSequence(string name);
    Task<CameraSequenceDetailDto> CreateSequence(string name);

    /// <summary>
    /// The List-tab *Add Sequence* entry point. Same shape as <see cref="SaveSequence"/> except the
    /// library is checked FIRST and the call fails on a name collision, so a freshly imported path
    /// can never clobber an existing hand-authored sequence (not even the default "Cinematics").
    /// </summary>
    Task<CameraSequenceDetailDto> ImportSequence(string name, string sequenceJson,
        float skyboxRotation, float skyboxOffset);

    /// <summary>
    /// The List-tab Duplicate button. Reads the source, relabels its items to the target name and
    /// saves them with their track times preserved. Replaces the client-side read + relabel + save
    /// chain, and with it the 4000 ms file-read cap and the swallowed save failure.
    /// </summary>
    Task<CameraSequenceDetailDto> DuplicateSequence(string sourceName, string targetName);

    /// <summary>
    /// applyIfActive lets a save also update the renderer when this sequence is the one in use.
    /// </summary>
    Task<CameraSequenceDetailDto> SaveSequence(string name, string sequenceJson,
        float skyboxRotation, float skyboxOffset, bool applyIfActive);

    /// <summary>
    /// Renames a sequence by saving the payload under the new filename and deleting the old one.
    /// </summary>
    Task<CameraSequenceDetailDto> RenameSequence(string oldName, string newName);
    /// <summary>
    /// Removes a sequence by name; cinematics pointing at it through SetCameraSequence keep the old
    /// name.
    /// </summary>
    Task DeleteSequence(string name);

    /// <summary>
    /// Reads the LIVE Unity camera / render state: the fit-world CM rig (or main
    /// camera) position + rotation, the render-texture size, and whether the rig's
    /// Brain is driving it. Drives the editor's title-bar chrome. The old read went
    /// through DebugMapFrame, which returns "no debug frame" whenever League is
    /// between iterations (map load, hover loss) and flickered the controls; this is
    /// an explicit, observable read that does not depend on a retained debug frame.
    /// </summary>
    Task<CameraRenderSnapshotDto> CaptureRenderState();

    /// <summary>
    /// Hands a sequence to the renderer exactly as it sits in the editor — unsaved
    /// cuts, edited cut times, camera offsets and handles included — without persisting
    /// it. The desktop captures the editor's IN-MEMORY sequence (it owns that string):
    /// ferrying the string back through the webview verbatim needed an unsafe
    /// interpolated-string handler with memory-safety validation disabled, which is
    /// gone. Re-sends the same preview per arrival, so the editor re-sends on each
    /// (re)connect rather than once.
    /// </summary>
    Task PreviewSequenceDraft(string sequenceJson, float skyboxRotation, float skyboxOffset,
        bool preservePlaybackTime);

    /// <summary>
    /// Editor-only ingress for hearing that an authoring mutation landed — carries no
    /// playback state; subscribe to <see cref="SubscribePlayback"/> for that.
    /// </summary>
    [RpcSubscribe]
    RpcSubscription<CinematicAuthoringEventDto> SubscribeAuthoring();

    /// <summary>The Cinematics editor's Apply toggle: true adopts the loaded sequence
    /// so the renderer mirrors it, false releases the look. Carries no time travel —
    /// see <see cref="CinematicAuthoringEventDto.SelectionAdvanceTime"/>.</summary>
    Task SetSequenceApplied(bool applied);

    // ---- play-in-game ----
    Task Arm(string id);
    /// <summary>
    /// Starts a cinematic that Arm staged beforehand.
    /// </summary>
    Task Go();
    /// <summary>
    /// Plays from the start, unlike PlayRelative.
    /// </summary>
    Task Play(string id);
    /// <summary>Start from the cut the running cinematic is holding at (translated out of
    /// its clock), so the transport can advance 0/1 from a selected track without
    /// restarting from 0.</summary>
    Task PlayRelative(string id);
    /// <summary>
    /// Stop ends playback; SetAutoStopOnComplete decides whether reaching the end also stops.
    /// </summary>
    Task Stop();
    /// <summary>
    /// time is on the playing cinematic's clock.
    /// </summary>
    Task Seek(float time);
    /// <summary>
    /// A single read; SubscribePlayback pushes the same shape on every change.
    /// </summary>
    Task<CinematicPlayback> GetPlaybackStatus();
    Task<CinematicPlaybackSettingsDto> GetPlaybackSettings();
    Task SetAutoStopOnComplete(bool enabled);
    /// <summary>
    /// Subscribers get the same CinematicPlayback shape that GetPlaybackStatus returns.
    /// </summary>
    [RpcSubscribe]
    RpcSubscription<CinematicPlayback> SubscribePlayback();

    // ---- capture-state authoring (game only; the capture still shows the looked-up state) ----
    /// <summary>Stage the capture at a time that has no recorded state, so the
    /// transforms the artist places on the staging target are what gets recorded,
    /// as seen through the camera sequence as it renders the capture.
    /// `id` is the cinematic the target's parent controller writes.</summary>
    Task<CinematicStagingStateDto> BeginPropStaging(string id, float time);
    /// <summary>
    /// Leaves the staging that BeginPropStaging entered.
    /// </summary>
    Task EndPropStaging();
    /// <summary>
    /// Moves staging to another time without leaving staging.
    /// </summary>
    Task SetStagingTime(float time);

    /// <summary>On: an edited transform keys itself into the prop's state at the
    /// current time, provided the prop has a track from the start. Off: the engine
    /// applies live edits without touching state or track.</summary>
    Task SetStagingAutoKey(bool enabled);

    /// <summary>Selecting a prop at the capture cut retargets the staging target
    /// to that prop's subtree; <c>null</c> returns to the whole cinematic.</summary>
    Task SelectStagedProp(string propId);

    /// <summary>Records the target's current transform as the cut state.</summary>
    Task<bool> CaptureStagedPose();

    /// <summary>
    /// Same shape BeginPropStaging returns, for reading the state again after a reconnect.
    /// </summary>
    Task<CinematicStagingStateDto> GetStagingState();

    /// <summary>Cuts, Remove, typed edits, selection. Track time travel is
    /// <see cref="EventType.StagingSeek"/>, never Advanced — see the enum.</summary>
    [RpcSubscribe]
    RpcSubscription<CinematicStagingEventDto> SubscribeStaging();
}
