// Stand-in for the maker's NordeTecIPC library (not served): a 3D model with its animation state.
namespace NordeTecIPC.LeagueBroadcast.Entity;

public sealed class ComponentMeshRenderer
{
    public string? ModelAsset { get; set; }
    public string? TextureAsset { get; set; }
    public string? AnimationName { get; set; }
    public float AnimationTime { get; set; }
    public float AnimationSpeed { get; set; } = 1f;
    public bool AnimationLoop { get; set; } = true;
    public bool AnimationPlaying { get; set; } = true;
    public bool CastShadow { get; set; } = true;
    public bool StateMachineEnabled { get; set; }
    public string EntryState { get; set; } = "";
    public IList<AnimationState> AnimationStates { get; set; } = new List<AnimationState>();
    public IList<AnimationTransition> AnimationTransitions { get; set; } = new List<AnimationTransition>();
}
