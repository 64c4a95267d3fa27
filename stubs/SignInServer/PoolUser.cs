// Stand-in for the sign-in service: one user of the user pool, its identity in the identity pool,
// the AWS credentials issued to it and its account record at the gateway.
namespace SignInServer;

public sealed class PoolUser
{
    public string Sub { get; } = Guid.NewGuid().ToString();
    public required string Email { get; set; }
    public required string Password { get; set; }
    public bool Confirmed { get; set; }
    public string? ConfirmationCode { get; set; }
    public string? ResetCode { get; set; }
    public string? PendingEmail { get; set; }
    public string? PendingEmailCode { get; set; }
    public string? GivenName { get; set; }
    public string? FamilyName { get; set; }

    /// <summary>The identity pool's id of this user, and the login provider it signed in with.</summary>
    public string? IdentityId { get; set; }
    public string? LoginProvider { get; set; }
    public IssuedCredentials? Credentials { get; set; }

    /// <summary>Set once the program provisioned the account (account/sign-up); every account is Free.</summary>
    public string? AccountProvider { get; set; }
    public string? ReferralCode { get; set; }
    public string? ReferredBy { get; set; }
}

public sealed record IssuedCredentials(string AccessKeyId, string SecretKey, string SessionToken, DateTime Expiration);
