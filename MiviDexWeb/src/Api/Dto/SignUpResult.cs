namespace MiviDex.Web.Api.Dto;

/// <summary>
/// Answer of the gateway's account record creation ("account/sign-up").
/// </summary>
public class SignUpResult
{
    public bool Success { get; set; }
    public string? Error { get; set; }
}
