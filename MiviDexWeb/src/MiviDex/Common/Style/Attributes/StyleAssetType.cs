namespace MiviDex.Common.Style.Attributes;

/// <summary>
/// The kind of file an [AssetPath] property points at.
/// </summary>
public enum StyleAssetType
{
    VIDEO,
    Stinger,
}
