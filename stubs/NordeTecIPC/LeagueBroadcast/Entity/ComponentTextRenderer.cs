// Stand-in for the maker's NordeTecIPC library (not served): text drawn in the world.
namespace NordeTecIPC.LeagueBroadcast.Entity;

public sealed class ComponentTextRenderer
{
    public string Text { get; set; } = "";
    public string FontName { get; set; } = "";
    public byte ColorR { get; set; } = 255;
    public byte ColorG { get; set; } = 255;
    public byte ColorB { get; set; } = 255;
    public byte ColorA { get; set; } = 255;
}
