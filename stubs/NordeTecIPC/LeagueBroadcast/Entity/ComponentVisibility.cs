// Stand-in for the maker's NordeTecIPC library (not served): whether an entity is shown, and how opaque.
namespace NordeTecIPC.LeagueBroadcast.Entity;

public sealed class ComponentVisibility
{
    public bool Visible { get; set; } = true;
    public float Opacity { get; set; } = 1f;
}
