namespace MiviDex.Web.Api.Dto;

/// <summary>
/// Answer to a code challenge: the gateway's signature over the challenge and the feature words of
/// the identity that the signature covers.
/// </summary>
public class CodeChallengeFeaturesResponseDto
{
    public bool IsSuccess { get; set; }
    public string? SignatureBase64 { get; set; }
    public uint[]? FeatureBits { get; set; }
}
