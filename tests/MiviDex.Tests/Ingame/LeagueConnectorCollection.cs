namespace MiviDex.Tests.Ingame;

/// <summary>
/// Tests that connect the game connector stand-in, which is one for the process, run one at a time.
/// </summary>
[CollectionDefinition(Name)]
public sealed class LeagueConnectorCollection
{
    public const string Name = "LeagueConnector";
}
