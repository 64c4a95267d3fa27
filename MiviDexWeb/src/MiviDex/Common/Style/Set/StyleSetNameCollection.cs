namespace MiviDex.Common.Style.Set;

/// <summary>
/// The names of a phase's style sets: the shipped presets and the user's own.
/// </summary>
public class StyleSetNameCollection
{
    public IReadOnlyList<string>? Preset { get; set; }
    public IReadOnlyList<string>? Custom { get; set; }
}
