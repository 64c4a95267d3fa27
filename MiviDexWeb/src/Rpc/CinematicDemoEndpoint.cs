namespace MiviDex.Web.Rpc;

/// <summary>Implements the RPC-generated <see cref="ICinematicDemoEndpoint"/> by forwarding to the existing <see cref="Farsight.LeagueConnector"/> static method.</summary>
internal sealed class CinematicDemoEndpoint : ICinematicDemoEndpoint
{
    /// <summary>
    /// The returned task is passed straight through, so its result and any fault reach the caller
    /// unchanged.
    /// </summary>
    public Task<bool> SetEnabledAsync(bool enabled) => Farsight.LeagueConnector.SetCinematicDemoEnabled(enabled);
}
