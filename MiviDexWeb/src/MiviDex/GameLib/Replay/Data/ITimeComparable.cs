namespace MiviDex.GameLib.Replay.Data;

/// <summary>
/// A key on a sequence track: where it sits on the replay clock (seconds).
/// </summary>
public interface ITimeComparable
{
    float Time { get; set; }
}
