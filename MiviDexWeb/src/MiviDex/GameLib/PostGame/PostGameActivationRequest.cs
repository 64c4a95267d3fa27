namespace MiviDex.GameLib.PostGame;

/// <summary>
/// Optional body of the post-game activation endpoints: settings handed to the component.
/// </summary>
public class PostGameActivationRequest
{
    public Dictionary<string, string>? ComponentSettings { get; set; }
}
