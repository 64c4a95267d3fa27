namespace MiviDex.Common.Style;

/// <summary>
/// A variant was saved: its type identifier, name and the variant itself.
/// </summary>
public class StyleVariantUpdatedEventArgs : EventArgs
{
    public string VariantName { get; set; } = "";
    public string VariantType { get; set; } = "";
    public object VariantStyle { get; set; } = new();
}
