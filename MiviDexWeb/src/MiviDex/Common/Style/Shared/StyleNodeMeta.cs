namespace MiviDex.Common.Style.Shared;

/// <summary>
/// What the style editor shows of one node of a V2 style tree: its id path, label, kind, its order
/// among its siblings, whether it repeats as a list and whether the overlay draws it. Elements write
/// it under the key "_node".
/// </summary>
public record StyleNodeMeta
{
    /// <summary>
    /// The kinds of node.
    /// </summary>
    public static class KindValues
    {
        public const string Container = "container";
        public const string Image = "image";
        public const string Text = "text";
    }

    public string Id { get; set; } = "";
    public string Label { get; set; } = "";
    public string Type { get; set; } = KindValues.Container;
    public int NodeOrder { get; set; }
    public bool IsList { get; set; }
    public bool Visible { get; set; } = true;

    public StyleNodeMeta()
    {
    }

    public StyleNodeMeta(string id, string label, string type = KindValues.Container, int nodeOrder = 0)
    {
        Id = id;
        Label = label;
        Type = type;
        NodeOrder = nodeOrder;
    }
}
