/*
 * Reduces a caster panel state to what a remote caster may see. Pages marked not visible to remote
 * are removed along with their buttons. Whole sections are then emptied and flagged hidden
 * according to the visibility settings. The passed state object is changed in place and also
 * returned.
 */
using MiviDex.Common.Hotkey;
using MiviDex.Rpc.Contracts;

namespace MiviDex.Web.Services;

internal static class CasterPanelFilter
{
    internal static CasterPanelStateDto FilterForRemote(
        CasterPanelStateDto state,
        CastermodeConfig config,
        CastermodeConfig.RemoteCasterVisibility visibility)
    {
        // Null page lists in the config count as empty, and page IDs compare case-sensitively.
        var hiddenPageIds = (config.IngamePages ?? [])
            .Where(page => !page.VisibleToRemote)
            .Select(page => page.PageId)
            .ToHashSet(StringComparer.Ordinal);

        if (hiddenPageIds.Count > 0)
        {
            state.Pages = state.Pages.Where(page => !hiddenPageIds.Contains(page.PageId)).ToArray();
            // Buttons on hidden pages are dropped, and so are page-switch buttons whose target is
            // a hidden page, so no remaining button leads to a removed page.
            state.IngameButtons = state.IngameButtons
                .Where(button =>
                    !hiddenPageIds.Contains(button.PageId) &&
                    (button.ActionType != "page-switch" || !hiddenPageIds.Contains(button.TargetPageId)))
                .ToArray();

            if (hiddenPageIds.Contains(state.ActivePageId))
            {
                // If the active page was hidden, the lowest-Order remaining page takes its place.
                // For example, if B (Order 1) is hidden, visible A (Order 2) becomes active. An
                // empty string is used if no pages remain.
                state.ActivePageId = state.Pages.OrderBy(page => page.Order).FirstOrDefault()?.PageId ?? "";
            }
        }

        var hiddenPostgamePageIds = (config.PostgamePages ?? [])
            .Where(page => !page.VisibleToRemote)
            .Select(page => page.PageId)
            .ToHashSet(StringComparer.Ordinal);

        if (hiddenPostgamePageIds.Count > 0)
        {
            state.PostgamePages = state.PostgamePages.Where(page => !hiddenPostgamePageIds.Contains(page.PageId)).ToArray();
            state.PostgameButtons = state.PostgameButtons
                .Where(button => !hiddenPostgamePageIds.Contains(button.PageId))
                .ToArray();
        }

        if (!visibility.ShowRoster)
        {
            state.Roster = [];
        }

        if (!visibility.ShowPostgame)
        {
            state.PostgameButtons = [];
            state.PostgamePages = [];
            state.ActivePostgameComponent = "";
        }

        state.RosterHidden = !visibility.ShowRoster;
        state.EventFeedHidden = !visibility.ShowEventFeed;
        state.TeamfightHidden = !visibility.ShowTeamfightTools;
        state.PostgameHidden = !visibility.ShowPostgame;

        return state;
    }
}
