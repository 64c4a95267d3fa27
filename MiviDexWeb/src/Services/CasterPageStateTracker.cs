using MiviDex.Common.Hotkey;
using Microsoft.Extensions.Hosting;

namespace MiviDex.Web.Services;

/// <summary>
/// Tracks the active casterpage on the PC.
/// Updates when a caster page switch event is fired on the hotkey event bus.
/// </summary>
public sealed class CasterPageStateTracker : IHostedService
{
    private readonly CastermodeConfig _config;
    /// <summary>
    /// Null until the first switch event; ActivePageId falls back to the ordered first page until
    /// then.
    /// </summary>
    private string? _activePageId;

    public CasterPageStateTracker(CastermodeConfig config)
    {
        _config = config;
    }

    /// <summary>
    /// The currently active page ID. Falls back to the first ingame page by order,
    /// or "page-default" when no pages are configured.
    /// </summary>
    public string ActivePageId =>
        _activePageId is not null && _config.IngamePages.Any(p => p.PageId == _activePageId)
            ? _activePageId
            : _config.IngamePages.OrderBy(p => p.Order).FirstOrDefault()?.PageId
              ?? "page-default";

    public Task StartAsync(CancellationToken cancellationToken)
    {
        // Static event: without the matching unsubscribe in StopAsync the bus keeps this instance
        // alive and calls it after shutdown.
        HotkeyEventBus.CasterPageSwitchEvent += OnPageSwitched;
        return Task.CompletedTask;
    }

    public Task StopAsync(CancellationToken cancellationToken)
    {
        HotkeyEventBus.CasterPageSwitchEvent -= OnPageSwitched;
        return Task.CompletedTask;
    }

    private void OnPageSwitched(string pageId)
    {
        // Stored unchecked; an id no longer in IngamePages is ignored by ActivePageId rather than
        // rejected here.
        _activePageId = pageId;
    }
}
