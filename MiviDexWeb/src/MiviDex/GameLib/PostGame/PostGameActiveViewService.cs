using MiviDex.GameLib.PostGame.State;

namespace MiviDex.GameLib.PostGame;

/// <summary>
/// The post-game view on air as the caster commands see it: its name, and clearing it, which also
/// releases a component pinned in the mock rotation.
/// </summary>
public class PostGameActiveViewService
{
    private readonly PostGameController _postGameController;
    private readonly PostGameMockRotationService _rotation;

    public PostGameActiveViewService(PostGameController postGameController, PostGameMockRotationService rotation)
    {
        _postGameController = postGameController;
        _rotation = rotation;
    }

    /// <summary>The component on air; null when none is.</summary>
    public string? ActiveComponentName
    {
        get
        {
            var name = _postGameController.GetActiveComponent()?.ComponentName;
            return string.IsNullOrEmpty(name) ? null : name;
        }
    }

    public void Clear()
    {
        _rotation.Unpin();
        _postGameController.ClearActiveComponent();
    }
}
