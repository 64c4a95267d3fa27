namespace MiviDex.Common.Database;

/// <summary>
/// One player seen in the live lobby: the PUUID (empty when unknown) and the Riot ID's name and tag.
/// </summary>
public readonly record struct ObservedLobbyPlayer(Guid Puuid, string? Name, string? Tag);
