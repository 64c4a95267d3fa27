/*
 * Serves cached game asset data: the list of verified game versions, champion data for the latest
 * or a given version, and image paths for map objectives. Version knowledge comes from the
 * CommunityDragon manager, while champion lists come from the static ChampionDataCache. A
 * requested version is therefore checked with the manager before its cache entry is served.
 * Objective requests return a relative path string, not the image itself.
 */
using MiviDex.Common;
using MiviDex.Common.CommunityDragon.V2;
using MiviDex.Common.Config;
using MiviDex.Common.Data;
using Microsoft.AspNetCore.Mvc;

namespace MiviDex.Web.Controllers;

[ApiController]
[Route("api/cache/")]
public class AssetCacheController : Controller
{
    private readonly CommunityDragonManagerV2 _cDragonManager;
    public AssetCacheController(CommunityDragonManagerV2 cDragonManager)
    {
        _cDragonManager = cDragonManager;
    }

    [HttpGet("version")]
    public IActionResult GetCachedGameVersions()
    {
        // Each version is projected with ToString(2), so the response is a list of strings rather
        // than version objects.
        return Ok(_cDragonManager.GetVerifiedVersions().Select(v => v.ToString(2)));
    }

    [HttpGet("champion/all/latest")]
    public IActionResult GetAllLatestChampionsAsync()
    {
        return Ok(ChampionDataCache.AllLatest);
    }

    [HttpGet("champion/all/{gameVersion}")]
    public IActionResult GetAllChampionsAsync([FromRoute] string? gameVersion)
    {
        // A null route value and an unparsable version both fall back to the latest champions
        // instead of an error, so only a parsable but unverified version produces a 404.
        if (gameVersion == null)
        {
            return Ok(ChampionDataCache.AllLatest);
        }

        var parseSuccessful = StringVersion.TryParse(gameVersion, out var version);

        if (!parseSuccessful)
        {
            return Ok(ChampionDataCache.AllLatest);
        }

        // Verification comes before the cache lookup; a verified version with no entry in
        // AllByVersion yields the empty collection from new() rather than a 404.
        if (!_cDragonManager.IsVersionVerified(version!))
        {
            return NotFound("Game version not cached");
        }

        return Ok(ChampionDataCache.AllByVersion.GetValueOrDefault(version!, new()));
    }

    [HttpGet("objective/{objectiveType}")]
    public IActionResult GetObjectiveResource([FromRoute] GameLib.Ingame.State.Data.IngameObjectiveType objectiveType)
    {
        // Every returned path is built from ConfigUtils.RelativeHostedStylePath; pit objectives
        // sit under baronpit and dragons under dragonpit.
        var basePath = $"{ConfigUtils.RelativeHostedStylePath}/ingame/objectives";

        // Each listed objective maps to its own image. The generic Dragon type gets
        // dragon_square.png, while any other value, including enum members not listed here, falls
        // through to dragon.png, so this endpoint never answers with an error.
        return objectiveType switch
        {
            GameLib.Ingame.State.Data.IngameObjectiveType.Grubs => Ok(basePath + "/baronpit/grubs.png"),
            GameLib.Ingame.State.Data.IngameObjectiveType.RiftHerald => Ok(basePath + "/baronpit/herald.png"),
            GameLib.Ingame.State.Data.IngameObjectiveType.BaronNashor => Ok(basePath + "/baronpit/baron.png"),
            GameLib.Ingame.State.Data.IngameObjectiveType.OceanDragon => Ok(basePath + "/dragonpit/water.png"),
            GameLib.Ingame.State.Data.IngameObjectiveType.CloudDragon => Ok(basePath + "/dragonpit/air.png"),
            GameLib.Ingame.State.Data.IngameObjectiveType.MountainDragon => Ok(basePath + "/dragonpit/earth.png"),
            GameLib.Ingame.State.Data.IngameObjectiveType.InfernalDragon => Ok(basePath + "/dragonpit/fire.png"),
            GameLib.Ingame.State.Data.IngameObjectiveType.HextechDragon => Ok(basePath + "/dragonpit/hextech.png"),
            GameLib.Ingame.State.Data.IngameObjectiveType.ChemtechDragon => Ok(basePath + "/dragonpit/chemtech.png"),
            GameLib.Ingame.State.Data.IngameObjectiveType.ElderDragon => Ok(basePath + "/dragonpit/elder.png"),
            GameLib.Ingame.State.Data.IngameObjectiveType.Dragon => Ok(basePath + "/dragonpit/dragon_square.png"),

            _ => Ok(basePath + "/dragonpit/dragon.png"),
        };
    }
}
