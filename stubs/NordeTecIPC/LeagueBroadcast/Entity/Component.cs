// Stand-in for the maker's NordeTecIPC library (not served): one component of an entity, a union of the
// component tables: Kind names the one that is set.
namespace NordeTecIPC.LeagueBroadcast.Entity;

public struct Component
{
    public enum ItemKind : byte
    {
        NONE = 0,
        Transform = 1,
        Visibility = 2,
        EditState = 3,
        Script = 4,
        MeshRenderer = 5,
        DecalProjector = 6,
        TextRenderer = 7,
        StreamSource = 8,
        SpriteRenderer = 9,
    }

    public Component(ComponentTransform value) { Kind = ItemKind.Transform; Transform = value; }
    public Component(ComponentVisibility value) { Kind = ItemKind.Visibility; Visibility = value; }
    public Component(ComponentEditState value) { Kind = ItemKind.EditState; EditState = value; }
    public Component(ComponentScript value) { Kind = ItemKind.Script; Script = value; }
    public Component(ComponentMeshRenderer value) { Kind = ItemKind.MeshRenderer; MeshRenderer = value; }
    public Component(ComponentDecalProjector value) { Kind = ItemKind.DecalProjector; DecalProjector = value; }
    public Component(ComponentTextRenderer value) { Kind = ItemKind.TextRenderer; TextRenderer = value; }
    public Component(ComponentStreamSource value) { Kind = ItemKind.StreamSource; StreamSource = value; }
    public Component(ComponentSpriteRenderer value) { Kind = ItemKind.SpriteRenderer; SpriteRenderer = value; }

    public ItemKind Kind { get; init; }
    public ComponentTransform? Transform { get; init; }
    public ComponentVisibility? Visibility { get; init; }
    public ComponentEditState? EditState { get; init; }
    public ComponentScript? Script { get; init; }
    public ComponentMeshRenderer? MeshRenderer { get; init; }
    public ComponentDecalProjector? DecalProjector { get; init; }
    public ComponentTextRenderer? TextRenderer { get; init; }
    public ComponentStreamSource? StreamSource { get; init; }
    public ComponentSpriteRenderer? SpriteRenderer { get; init; }
}
