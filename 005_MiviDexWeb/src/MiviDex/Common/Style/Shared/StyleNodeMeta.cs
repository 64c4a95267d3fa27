namespace MiviDex.Common.Style.Shared;

/// <summary>
/// What the style editor shows of one node of a V2 style tree: its id path, label, kind and its order
/// among its siblings, and whether the overlay draws it. Elements write it under the key "_node".
/// </summary>
public class StyleNodeMeta
{
    public string Id { get; set; } = "";
    public string Label { get; set; } = "";
    public string Type { get; set; } = "";
    public int NodeOrder { get; set; }
    public bool Visible { get; set; } = true;

    public StyleNodeMeta()
    {
    }

    public StyleNodeMeta(string id, string label, string type = "container", int nodeOrder = 0)
    {
        Id = id;
        Label = label;
        Type = type;
        NodeOrder = nodeOrder;
    }
}
