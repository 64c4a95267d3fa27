namespace MiviDex.Web.Services.HostedData;

/// <summary>
/// The elevation the Broadcast Server granted for this connection: the signed-in user, whether
/// the account holds the hosted data feature, and when the elevation runs out.
/// </summary>
public sealed record HostedWorkspaceIdentity(string UserId, bool HasHostedDataFeature, DateTimeOffset ExpiresAt);
