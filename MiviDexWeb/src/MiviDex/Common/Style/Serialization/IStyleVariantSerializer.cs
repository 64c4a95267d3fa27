namespace MiviDex.Common.Style.Serialization;

/// <summary>
/// Reads and writes style variant files.
/// </summary>
public interface IStyleVariantSerializer
{
    /// <summary>
    /// Reads the variant of the given type from a file; null when the file holds none.
    /// </summary>
    IStyleVariant? Read(Type variantType, string path);

    void Write(IStyleVariant variant, string path);
}
