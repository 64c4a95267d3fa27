using MiviDex.Common.Config;

namespace MiviDex.Common.Style.Serialization;

/// <summary>
/// Keeps style variants as JSON files, written the way config files are.
/// </summary>
public class StyleJsonSerializer : IStyleVariantSerializer
{
    public IStyleVariant? Read(Type variantType, string path)
    {
        return (IStyleVariant?)ConfigUtils.ReadConfigFile(variantType, path);
    }

    public void Write(IStyleVariant variant, string path)
    {
        ConfigUtils.WriteConfigFile(variant, path);
    }
}
