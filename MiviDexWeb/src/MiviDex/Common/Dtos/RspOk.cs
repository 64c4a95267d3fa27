namespace MiviDex.Common.Dtos;

/// <summary>
/// A successful reply body: Ok is true and Data holds the result.
/// </summary>
public record RspOk<T>(T Data)
{
    public bool Ok => true;
}
