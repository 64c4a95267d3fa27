namespace MiviDex.Web.Controllers;

/// <summary>
/// Answer to creating a companion pairing token: the token itself is handed out only here, once.
/// </summary>
public record CompanionPairingCreatedDto(string Id, string Name, string Token);
