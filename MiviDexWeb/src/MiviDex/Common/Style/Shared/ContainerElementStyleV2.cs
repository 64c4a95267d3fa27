using System.Text.Json.Serialization;

namespace MiviDex.Common.Style.Shared;

/// <summary>
/// A node of a V2 style tree that draws a container; the elements of the overlays derive from it.
/// </summary>
public class ContainerElementStyleV2
{
    [JsonPropertyName("_node")]
    public StyleNodeMeta Node { get; set; } = new();
    public ContainerStyleV2 Container { get; set; } = new();

    public ContainerElementStyleV2()
    {
    }

    public ContainerElementStyleV2(StyleNodeMeta node, ContainerStyleV2 container)
    {
        Node = node;
        Container = container;
    }
}
