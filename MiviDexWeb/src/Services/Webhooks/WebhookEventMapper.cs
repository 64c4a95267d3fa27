using MiviDex.Common.AppState;
using MiviDex.Common.Database.Model.Game;
using MiviDex.Common.Database.Model.Team;
using MiviDex.GameLib.Ingame.State.Event;
using MiviDex.GameLib.Ingame.State.Internal;
using MiviDex.GameLib.Pregame.Events;
using System.Linq;

namespace MiviDex.Web.Services.Webhooks;

/// <summary>
/// Maps REST API events (using GameLib types) to webhook event names and payloads.
/// Keeps mapping logic separate from webhook transport logic.
/// </summary>
public static class WebhookEventMapper
{
    /// <summary>
    /// Maps champion select action to webhook event.
    /// Payload: the action event args as they are.
    /// </summary>
    public static (string Event, object Payload) MapChampSelectAction(PickBanActionEventArgs e)
    {
        // The args object is serialized as is, so any public property added to
        // PickBanActionEventArgs changes the webhook payload that receivers see.
        return ("champselect.action", e);
    }

    /// <summary>
    /// Maps champion select ended to webhook event.
    /// Payload: { completed: bool }
    /// </summary>
    public static (string Event, object Payload) MapChampSelectEnded(ChampSelectEndedEventArgs e)
    {
        return ("champselect.ended", new { completed = e.ChampSelectCompleted });
    }

    /// <summary>
    /// Maps game paused to webhook event.
    /// Payload: { gameTime: float }
    /// </summary>
    public static (string Event, object Payload) MapGamePaused(float gameTime)
    {
        return ("game.paused", new { gameTime });
    }

    /// <summary>
    /// Maps game resumed to webhook event.
    /// Payload: { gameTime: float }
    /// </summary>
    public static (string Event, object Payload) MapGameResumed(float gameTime)
    {
        return ("game.resumed", new { gameTime });
    }

    /// <summary>
    /// Maps game ended to webhook event.
    /// Payload: { cause: number }
    /// </summary>
    public static (string Event, object Payload) MapGameEnded(GameEndedEventArgs e)
    {
        // Cause is serialized as a number, so reordering or renumbering its values changes what
        // existing receivers decode.
        return ("game.ended", new { cause = e.Cause });
    }

    /// <summary>
    /// Maps game finished (saved to DB) to live webhook event.
    /// Payload: { gameId: number, winnerTeamId: number | null,
    ///            team1: { id, name, tag } | null, team2: { id, name, tag } | null }
    /// </summary>
    public static (string Event, object Payload) MapGameFinished(GameWithTeams game)
    {
        // Teams beyond the second are dropped; with fewer than two teams, the missing slot is sent
        // as null rather than omitted.
        return ("game.finished", new
        {
            gameId = game.GameId,
            winnerTeamId = game.GameWinnerId,
            team1 = ProjectTeam(game.Teams.ElementAtOrDefault(0)),
            team2 = ProjectTeam(game.Teams.ElementAtOrDefault(1))
        });
    }

    /// <summary>
    /// Maps kill feed event — includes game time for client timestamp computation.
    /// Payload: { gameTime: float, data: kill feed event }
    /// </summary>
    public static (string Event, object Payload) MapKill(KillFeedEvent e, float gameTime)
    {
        // gameTime is sent next to the event, not inside it, so receivers can compute timestamps
        // without knowing the event's shape.
        return ("game.kill", new { gameTime, data = e });
    }

    /// <summary>
    /// Maps objective event — includes game time for client timestamp computation.
    /// Payload: { gameTime: float, data: objective event }
    /// </summary>
    public static (string Event, object Payload) MapObjective(IngameObjectiveEvent e, float gameTime)
    {
        return ("game.objective", new { gameTime, data = e });
    }

    /// <summary>
    /// Maps first turret detection event.
    /// Payload: { team: number }
    /// </summary>
    public static (string Event, object Payload) MapFirstTower(byte team)
    {
        // The team number is forwarded as is, with no translation into a side or team id.
        return ("game.first_tower", new { team });
    }

    /// <summary>
    /// A null team stays null so the payload keeps both keys; only id, name and tag go out, so
    /// member data never reaches receivers.
    /// </summary>
    private static object? ProjectTeam(TeamWithMembers? team) => team == null ? null : new
    {
        id = team.TeamId,
        name = team.Name,
        tag = team.Tag
    };
}
