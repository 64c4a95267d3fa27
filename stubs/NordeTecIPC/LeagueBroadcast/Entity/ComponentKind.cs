// Stand-in for the maker's NordeTecIPC library (not served): the kinds of scene entity components, by
// their wire byte.
namespace NordeTecIPC.LeagueBroadcast.Entity;

public enum ComponentKind : byte
{
    None = 0,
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
