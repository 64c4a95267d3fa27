namespace MiviDex.Web.Api.Dto;

/// <summary>
/// Answer to a code challenge: the challenge echoed back with the features of the identity.
/// </summary>
public class CodeChallengeFeaturesResponseDto
{
    public string? Challenge { get; set; }
    public string[]? Features { get; set; }
}
