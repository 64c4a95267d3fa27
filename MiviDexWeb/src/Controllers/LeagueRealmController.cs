/*
 * Serves GET api/realms/{realm}/patch by asking the injected CommunityDragon manager for that
 * realm's version, returning it wrapped in a PatchResponse or a 404 when the manager gives back
 * null.
 */
using MiviDex.Common.CommunityDragon.V2;
using Microsoft.AspNetCore.Mvc;

namespace MiviDex.Web.Controllers;

[ApiController] [Route("api/realms/")]
public class LeagueRealmController : Controller
{
    public record PatchResponse(string Version);

    private readonly CommunityDragonManagerV2 _cDragonManager;
    public LeagueRealmController(CommunityDragonManagerV2 cDragonManager) => _cDragonManager = cDragonManager;

    [HttpGet("{realm}/patch")]
    [ProducesResponseType(typeof(PatchResponse), StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    public async Task<IActionResult> GetPatchVersion([FromRoute] string realm)
    {
        // The request's abort token is passed on, so the lookup can observe a client disconnect.
        var version = await _cDragonManager.GetRealmVersionAsync(realm, HttpContext.RequestAborted);
        if (version is null)
        {
            return NotFound();
        }

        return Ok(new PatchResponse(version));
    }
}
