// Stand-in for the maker's NordeTecIPC library (not served): one transition of a mesh's animation state
// machine.
namespace NordeTecIPC.LeagueBroadcast.Entity;

public sealed class AnimationTransition
{
    public string FromState { get; set; } = "";
    public string ToState { get; set; } = "";
    public byte Condition { get; set; }
    public string Trigger { get; set; } = "";
    public float AfterTime { get; set; }
    public float BlendDuration { get; set; } = 0.15f;
    public int Priority { get; set; }
}
