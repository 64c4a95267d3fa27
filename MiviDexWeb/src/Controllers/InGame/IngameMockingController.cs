/*
 * Exposes HTTP endpoints under api/style/mock that read and change the mocking configuration of
 * the in-game state. Each request asks the injected IngameController for the current
 * IngameStateMocking and answers 400 when none is available, so nothing is cached between
 * requests. GET returns the configuration and PUT hands a whole new one to the mocking object.
 * Each single-field POST toggle passes a one-field lambda to UpdateMockingConfiguration, which
 * applies it through the mocking object and returns the resulting configuration. The three Twitch
 * toggles also switch the matching mock mode on the Twitch API service.
 */
using MiviDex.GameLib.Ingame;
using MiviDex.GameLib.Ingame.State;
using MiviDex.Web.Services;
using MiviDex.Web.Utils;

using Microsoft.AspNetCore.Mvc;

namespace MiviDex.Web.Controllers.InGame
{
    [ApiController]
    [Route("api/style/mock")]
    [ControllerName("IngameMocking")]
    [Produces("application/json")]
    public class IngameMockingController : Controller
    {
        /// <summary>
        /// Source of the mocking state, queried on every request through TryGetMocking because
        /// mocking may or may not be active at that moment.
        /// </summary>
        private readonly IngameController _ingameController;
        /// <summary>
        /// Used only by the Twitch toggles, which keep the service's own mock flags in step with
        /// the matching configuration fields.
        /// </summary>
        private readonly ITwitchApiService _twitchApiService;
        private readonly ILogger<IngameMockingController> _logger;

        public IngameMockingController(
            IngameController ingameController,
            ITwitchApiService twitchApiService,
            ILogger<IngameMockingController> logger)
        {
            _ingameController = ingameController;
            _twitchApiService = twitchApiService;
            _logger = logger;
        }

        [HttpGet("config")]
        public IActionResult GetMockingConfiguration()
        {
            // Treats both a false result and a null out value as inactive, so mocking.Config below
            // is never read through a null reference.
            if (!_ingameController.TryGetMocking(out IngameStateMocking? mocking) || mocking is null)
            {
                return BadRequest("Mocking is not active.");
            }

            // Ok serializes the current configuration as JSON, matching the Produces attribute on
            // the class.
            return Ok(mocking.Config);
        }

        [HttpPut("config")]
        public IActionResult SetMockingConfiguration([FromBody] MockingConfiguration configuration)
        {
            if (!_ingameController.TryGetMocking(out IngameStateMocking? mocking) || mocking is null)
            {
                return BadRequest("Mocking is not active.");
            }

            // Replaces the configuration as a whole through the mocking object, and the response
            // echoes whatever Config holds afterwards so the client sees the applied values.
            mocking.SetMockingConfiguration(configuration);

            return Ok(mocking.Config);
        }

        /// <summary>
        /// inhibitor/dual and inhibitor/single are fixed-value shortcuts for
        /// dualInhibitors/{enabled}, and all three end in the same DualInhibitors assignment.
        /// </summary>
        [HttpPost("inhibitor/dual")]
        public IActionResult ActivateInhibitorDual()
        {
            return UpdateMockingConfiguration(config => config.DualInhibitors = true, "Failed to activate dual inhibitors.");
        }

        [HttpPost("inhibitor/single")]
        public IActionResult DeactivateInhibitorDual()
        {
            return UpdateMockingConfiguration(config => config.DualInhibitors = false, "Failed to deactivate dual inhibitors.");
        }

        /// <summary>
        /// The enabled segment is bound to a bool, so only values such as true or false bind.
        /// Anything else leaves the model state invalid, and the ApiController attribute turns that
        /// into a 400 before this method runs.
        /// </summary>
        [HttpPost("dualInhibitors/{enabled}")]
        public IActionResult SetDualInhibitors(bool enabled)
        {
            return UpdateMockingConfiguration(config => config.DualInhibitors = enabled, "Failed to update dual inhibitor setting.");
        }

        [HttpPost("runes/{enabled}")]
        public IActionResult SetRunes(bool enabled)
        {
            return UpdateMockingConfiguration(config => config.Runes = enabled, "Failed to update rune mocking setting.");
        }

        [HttpPost("teamfight/{enabled}")]
        public IActionResult SetTeamfight(bool enabled)
        {
            return UpdateMockingConfiguration(config => config.Teamfight = enabled, "Failed to update teamfight mocking setting.");
        }

        [HttpPost("goldGraph/{enabled}")]
        public IActionResult SetGoldGraph(bool enabled)
        {
            return UpdateMockingConfiguration(config => config.GoldGraph = enabled, "Failed to update gold graph mocking setting.");
        }

        [HttpPost("damageGraph/{enabled}")]
        public IActionResult SetDamageGraph(bool enabled)
        {
            return UpdateMockingConfiguration(config => config.DamageGraph = enabled, "Failed to update damage graph mocking setting.");
        }

        [HttpPost("sideInfoPage/{enabled}")]
        public IActionResult SetSideInfoPage(bool enabled)
        {
            return UpdateMockingConfiguration(config => config.SideInfoPage = enabled, "Failed to update side info page mocking setting.");
        }

        [HttpPost("damageComposition/{enabled}")]
        public IActionResult SetDamageComposition(bool enabled)
        {
            return UpdateMockingConfiguration(config => config.DamageComposition = enabled, "Failed to update damage composition mocking setting.");
        }

        [HttpPost("damageFlow/{enabled}")]
        public IActionResult SetDamageFlow(bool enabled)
        {
            return UpdateMockingConfiguration(config => config.DamageFlow = enabled, "Failed to update damage flow mocking setting.");
        }

        [HttpPost("damageRecap/{enabled}")]
        public IActionResult SetDamageRecap(bool enabled)
        {
            return UpdateMockingConfiguration(config => config.DamageRecap = enabled, "Failed to update damage recap mocking setting.");
        }

        [HttpPost("damageSplit/{enabled}")]
        public IActionResult SetDamageSplit(bool enabled)
        {
            return UpdateMockingConfiguration(config => config.DamageSplit = enabled, "Failed to update damage split mocking setting.");
        }

        [HttpPost("goldEfficiency/{enabled}")]
        public IActionResult SetGoldEfficiency(bool enabled)
        {
            return UpdateMockingConfiguration(config => config.GoldEfficiency = enabled, "Failed to update gold efficiency mocking setting.");
        }

        [HttpPost("objectiveDamagePerTeam/{enabled}")]
        public IActionResult SetObjectiveDamagePerTeam(bool enabled)
        {
            return UpdateMockingConfiguration(config => config.ObjectiveDamagePerTeam = enabled, "Failed to update objective damage per team mocking setting.");
        }

        [HttpPost("objectiveRecap/{enabled}")]
        public IActionResult SetObjectiveRecap(bool enabled)
        {
            return UpdateMockingConfiguration(config => config.ObjectiveRecap = enabled, "Failed to update objective recap mocking setting.");
        }

        [HttpPost("skinDisplay/{enabled}")]
        public IActionResult SetSkinDisplay(bool enabled)
        {
            return UpdateMockingConfiguration(config => config.SkinDisplay = enabled, "Failed to update skin display mocking setting.");
        }

        [HttpPost("championDetail/{enabled}")]
        public IActionResult SetChampionDetail(bool enabled)
        {
            return UpdateMockingConfiguration(config => config.ChampionDetail = enabled, "Failed to update champion detail mocking setting.");
        }

        [HttpPost("smiteReaction/{enabled}")]
        public IActionResult SetSmiteReaction(bool enabled)
        {
            return UpdateMockingConfiguration(config => config.SmiteReaction = enabled, "Failed to update smite reaction mocking setting.");
        }

        /// <summary>
        /// The Twitch service flag is set before the mocking check in the helper, so it changes
        /// even when this request ends in a 400 because mocking is inactive.
        /// </summary>
        [HttpPost("twitchChatVote/{enabled}")]
        public IActionResult SetTwitchChatVote(bool enabled)
        {
            _twitchApiService.SetMockChatVoteEnabled(enabled);

            return UpdateMockingConfiguration(config => config.TwitchChatVote = enabled, "Failed to update twitch chat vote mocking setting.");
        }

        /// <summary>
        /// Same order as the chat vote toggle: the service flag is set first, then the
        /// configuration field is updated.
        /// </summary>
        [HttpPost("twitchPoll/{enabled}")]
        public IActionResult SetTwitchPoll(bool enabled)
        {
            _twitchApiService.SetMockPollEnabled(enabled);

            return UpdateMockingConfiguration(config => config.TwitchPoll = enabled, "Failed to update twitch poll mocking setting.");
        }

        /// <summary>
        /// Same order again, so the prediction mock on the Twitch service follows the requested
        /// value whether or not mocking is active.
        /// </summary>
        [HttpPost("twitchPrediction/{enabled}")]
        public IActionResult SetTwitchPrediction(bool enabled)
        {
            _twitchApiService.SetMockPredictionEnabled(enabled);

            return UpdateMockingConfiguration(config => config.TwitchPrediction = enabled, "Failed to update twitch prediction mocking setting.");
        }

        [HttpPost("teamfighttimeline/{enabled}")]
        public IActionResult SetTeamfightTimeline(bool enabled)
        {
            return UpdateMockingConfiguration(config => config.TeamfightTimeline = enabled, "Failed to update teamfight timeline mocking setting.");
        }

        [HttpPost("killparticipation/{enabled}")]
        public IActionResult SetKillParticipation(bool enabled)
        {
            return UpdateMockingConfiguration(config => config.KillParticipation = enabled, "Failed to update kill participation mocking setting.");
        }

        [HttpPost("playerCamera/{enabled}")]
        public IActionResult SetPlayerCamera(bool enabled)
        {
            return UpdateMockingConfiguration(config => config.PlayerCamera = enabled, "Failed to update player camera mocking setting.");
        }

        /// <summary>
        /// Shared body of every single-field toggle: it looks up the mocking state, applies the
        /// caller's lambda to its configuration and returns the result. failureMessage is used only
        /// for the warning log and the 400 body. For example, SetRunes(false) passes config =&gt;
        /// config.Runes = false and, with mocking active, answers 200 with a configuration whose
        /// Runes is false.
        /// </summary>
        private IActionResult UpdateMockingConfiguration(Action<MockingConfiguration> update, string failureMessage)
        {
            _logger.LogTrace("Updating mocking configuration");

            if (!_ingameController.TryGetMocking(out IngameStateMocking? mocking) || mocking is null)
            {
                // Logs the endpoint-specific message so failed toggles can be told apart in the
                // logs, then returns the same text to the client.
                _logger.LogWarning("Failed to update mocking configuration: {FailureMessage}", failureMessage);

                return BadRequest(failureMessage);
            }

            // The change is applied by the mocking object itself, so this controller never writes
            // to Config directly.
            mocking.UpdateMockingConfiguration(update);

            return Ok(mocking.Config);
        }
    }
}
