namespace MiviDex.Web.Api.Dto;

/// <summary>
/// Whether the gateway holds an account record for the signed-in identity, and the sign-in
/// provider that record was made with.
/// </summary>
public class SubscriptionLookup
{
    public bool Found { get; set; }
    public string? AuthProvider { get; set; }
}
