namespace MiviDex.Common.Dtos;

/// <summary>
/// A failed reply body: Ok is false and Error tells why.
/// </summary>
public record RspErr<T>(T Error)
{
    public bool Ok => false;
}
