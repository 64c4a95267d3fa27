using System.Reflection;
using MiviDex.Common.Style.Attributes;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace MiviDex.GameLib.PostGame.State;

/// <summary>
/// While post-game mocking is on, puts the post-game components on air one after another against
/// the mock game, so each overlay can be previewed. A pinned component stops the rotation until it
/// is unpinned.
/// </summary>
public class PostGameMockRotationService : BackgroundService
{
    public static readonly TimeSpan RotationInterval = TimeSpan.FromSeconds(15);

    private readonly ILogger<PostGameMockRotationService> _logger;
    private readonly PostGameMockController _mockController;
    private readonly PostGameController _postGameController;
    private readonly IReadOnlyList<string> _components;
    private readonly object _lock = new();
    private string _pinnedComponent = "";
    private int _next;

    public PostGameMockRotationService(ILogger<PostGameMockRotationService> logger, PostGameMockController mockController,
        PostGameController postGameController)
    {
        _logger = logger;
        _mockController = mockController;
        _postGameController = postGameController;
        // The post-game overlays are the style variants written to the "postgame" folder.
        _components = typeof(PostGameMockRotationService).Assembly.GetTypes()
            .Select(t => t.GetCustomAttribute<StyleVariantAttribute>())
            .Where(a => a != null && a.OutDir == "postgame" && !string.IsNullOrEmpty(a.TypeIdentifier))
            .Select(a => a!.TypeIdentifier)
            .Distinct()
            .OrderBy(n => n, StringComparer.Ordinal)
            .ToList();
    }

    /// <summary>The pinned component's name; empty when none is pinned.</summary>
    public string PinnedComponent
    {
        get { lock (_lock) return _pinnedComponent; }
    }

    /// <summary>Pins the component and puts it on air against the mock game.</summary>
    public void Pin(string componentType)
    {
        PinExternal(componentType);
        var (matchId, gameId) = _mockController.GetDefaultMockIds();
        _postGameController.SetActiveComponent(componentType, matchId, gameId);
    }

    /// <summary>Pins a component that its caller has already put on air.</summary>
    public void PinExternal(string componentType)
    {
        lock (_lock)
        {
            _pinnedComponent = componentType;
        }
    }

    public void Unpin()
    {
        lock (_lock)
        {
            _pinnedComponent = "";
        }
    }

    /// <summary>Puts the next component on air; false when not mocking, pinned, or nothing to rotate.</summary>
    public bool RotateNext()
    {
        string component;
        lock (_lock)
        {
            if (!_mockController.Enabled.Value || _pinnedComponent.Length > 0 || _components.Count == 0)
            {
                return false;
            }
            component = _components[_next];
            _next = (_next + 1) % _components.Count;
        }

        var (matchId, gameId) = _mockController.GetDefaultMockIds();
        _postGameController.SetActiveComponent(component, matchId, gameId);
        return true;
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        using var timer = new PeriodicTimer(RotationInterval);
        while (await timer.WaitForNextTickAsync(stoppingToken))
        {
            try
            {
                RotateNext();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Post-game mock rotation failed");
            }
        }
    }
}
