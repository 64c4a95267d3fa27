namespace MiviDex.Web.Services.Webhooks;

/// <summary>
/// Computes the signature header value for a delivery. Receivers recompute
/// it to verify authenticity: <c>sha256=</c> + lowercase hex HMAC-SHA256 of the exact raw
/// body bytes using the shared secret.
/// </summary>
public static class WebhookSignature
{
    public static string ComputeHeader(string secret, byte[] body)
    {
        // The secret is keyed as UTF-8, so receivers must encode it the same way. An empty secret
        // still yields a signature.
        var key = System.Text.Encoding.UTF8.GetBytes(secret);
        // Hash exactly the bytes that are sent; re-serializing the body would change the hash.
        var hash = System.Security.Cryptography.HMACSHA256.HashData(key, body);
        return "sha256=" + Convert.ToHexString(hash).ToLowerInvariant();
    }
}
