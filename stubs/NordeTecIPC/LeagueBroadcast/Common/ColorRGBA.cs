// Stand-in for the maker's NordeTecIPC library (not served): an 8-bit RGBA colour as the game's
// drawing messages carry it; as a string it reads "#RRGGBBAA".
namespace NordeTecIPC.LeagueBroadcast.Common;

public sealed class ColorRGBA
{
    public byte R { get; set; }
    public byte G { get; set; }
    public byte B { get; set; }
    public byte A { get; set; }

    public static explicit operator string(ColorRGBA color) => $"#{color.R:X2}{color.G:X2}{color.B:X2}{color.A:X2}";

    public override string ToString() => (string)this;
}
