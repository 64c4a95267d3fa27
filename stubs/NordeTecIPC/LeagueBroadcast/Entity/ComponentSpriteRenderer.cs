// Stand-in for the maker's NordeTecIPC library (not served): a flat textured quad.
namespace NordeTecIPC.LeagueBroadcast.Entity;

public sealed class ComponentSpriteRenderer
{
    public string? TextureAsset { get; set; }
    public byte TintR { get; set; } = 255;
    public byte TintG { get; set; } = 255;
    public byte TintB { get; set; } = 255;
    public byte TintA { get; set; } = 255;
    public float Width { get; set; } = 1f;
    public float Height { get; set; } = 1f;
    public bool Billboard { get; set; }
    public bool DoubleSided { get; set; } = true;
}
