// Stand-in for the maker's NordeTecIPC library (not served): one state of a mesh's animation state machine.
namespace NordeTecIPC.LeagueBroadcast.Entity;

public sealed class AnimationState
{
    public string Name { get; set; } = "";
    public string Clip { get; set; } = "";
    public float Speed { get; set; } = 1f;
    public bool Loop { get; set; } = true;
    public float PositionX { get; set; }
    public float PositionY { get; set; }
    public string Group { get; set; } = "";
}
