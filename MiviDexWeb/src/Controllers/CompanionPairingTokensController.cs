/*
 * Positional records with value equality, holding pairing token data and creation requests.
 */
namespace MiviDex.Web.Controllers;

public record CompanionPairingTokenDto(string Id, string Name, DateTime CreatedAtUtc);

public record CompanionPairingCreateRequestDto(string Name);
