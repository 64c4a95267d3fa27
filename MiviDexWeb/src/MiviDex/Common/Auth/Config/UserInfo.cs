namespace MiviDex.Common.Auth.Config;

/// <summary>
/// The signed-in user as the identity provider describes them.
/// </summary>
public class UserInfo
{
    public string? Email { get; set; }
    public string? FirstName { get; set; }
    public string? LastName { get; set; }
    public string? Name { get; set; }
    public string? Picture { get; set; }
}
