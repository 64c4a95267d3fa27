using System;

namespace MiviDex.Rpc;

/// <summary>
/// The server's view of an established session binding a pairing token to a client.
/// </summary>
public sealed record RpcPairingRegistration
{
	/// <summary>
	/// The SHA-256 hash (lowercase hex) of the pairing token; the raw token is never stored or handed over.
	/// </summary>
	public required string TokenHash { get; init; }

	/// <summary>
	/// The cross-process identity of the client that established the session.
	/// </summary>
	public required string ClientId { get; init; }

	/// <summary>
	/// When the pairing handshake completed.
	/// </summary>
	public DateTime CreatedAtUtc { get; init; }
}
