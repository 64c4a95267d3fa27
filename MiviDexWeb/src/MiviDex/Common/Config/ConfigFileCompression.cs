namespace MiviDex.Common.Config;

/// <summary>
/// None writes plain JSON; Deflate writes the JSON deflate-compressed.
/// </summary>
public enum ConfigFileCompression
{
    None,
    Deflate,
}
