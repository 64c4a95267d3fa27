namespace MiviDex.Web.Api.Dto;

/// <summary>
/// Answer of the gateway's checkout session request. Messsage keeps the gateway's field name.
/// </summary>
public class CheckoutResponse
{
    public string? CheckoutUrl { get; set; }
    public string? Error { get; set; }
    public string? Messsage { get; set; }
}
