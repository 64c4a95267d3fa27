using System.Buffers.Binary;

namespace MiviDex.GameLib.PostGame.Gold;

/// <summary>
/// One sample of a series over game time. A team's stored history record is a run of such
/// samples, each two little-endian floats: game time in seconds, then the value.
/// </summary>
public record PostGameGraphPoint(float Time, float Value)
{
    public static List<PostGameGraphPoint> ReadSeries(byte[]? blob)
    {
        var points = new List<PostGameGraphPoint>();
        blob ??= [];
        for (int i = 0; i + 8 <= blob.Length; i += 8)
        {
            points.Add(new PostGameGraphPoint(
                BinaryPrimitives.ReadSingleLittleEndian(blob.AsSpan(i, 4)),
                BinaryPrimitives.ReadSingleLittleEndian(blob.AsSpan(i + 4, 4))));
        }
        return points;
    }
}
