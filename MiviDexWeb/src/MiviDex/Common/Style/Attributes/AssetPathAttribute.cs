namespace MiviDex.Common.Style.Attributes;

/// <summary>
/// Marks a style property that holds the path of an uploaded asset of the given type.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public class AssetPathAttribute : Attribute
{
    public StyleAssetType AssetType { get; }

    public AssetPathAttribute(StyleAssetType assetType)
    {
        AssetType = assetType;
    }
}
