namespace MiviDex.Host.Abstractions;

/// <summary>
/// Settles on another port when the one the web server wants is taken; returns the port to use.
/// </summary>
public interface IPortConflictHandler
{
    Task<uint> ResolvePortConflictAsync(uint desiredPort);
}
