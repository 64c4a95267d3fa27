// Stand-in for the maker's NordeTecIPC library (not served): a texture projected onto the map.
namespace NordeTecIPC.LeagueBroadcast.Entity;

public sealed class ComponentDecalProjector
{
    public string? TextureAsset { get; set; }
    public float AngleThreshold { get; set; }
    public float AspectMultiplier { get; set; } = 1f;
}
