/*
 * Lets remote minions register and deregister themselves with the minion manager, identified only
 * by the remote IP of their HTTP connection. Both actions require the REPLAY feature.
 */
using MiviDex.Web.Services;
using Microsoft.AspNetCore.Mvc;
using MiviDex.Common.Auth.Filters;
using NordeTecIPC.LeagueBroadcast.Commands;

namespace MiviDex.Web.Controllers;


[ApiController]
[Route("api/minion/")]
[RequiresFeature(Feature.REPLAY)]
public class NordeTecMinionController : Controller {
    private readonly NordeTecMinionManager _manager;
    private readonly ILogger<NordeTecMinionController> _logger;

    public NordeTecMinionController(NordeTecMinionManager manager, ILogger<NordeTecMinionController> Logger) {
        _manager = manager;
        _logger = Logger;
    }

    [HttpPost("register")]
    public IActionResult RegisterMinion() {
        // The address comes from the connection, not the request body, so a minion can only
        // register the address it calls from; a missing remote address gives 400.
        var ipAddress = Request.HttpContext.Connection.RemoteIpAddress?.ToString();

        if(ipAddress == null) {
            return BadRequest();
        }

        // The string form is parsed back into an IPAddress before it is handed to the manager.
        _manager.Register(System.Net.IPAddress.Parse(ipAddress));
        _logger.LogDebug("Registered minion with IP: ${ip}", ipAddress);

        return Ok();
    }

    [HttpPost("deregister")]
    public IActionResult DeregisterMinion() {
        var ipAddress = Request.HttpContext.Connection.RemoteIpAddress?.ToString();

        if(ipAddress == null) {
            return BadRequest();
        }

        // Deregistration keys on the connection address as well, so it only removes an entry when
        // it comes from the same IP that registered.
        _manager.Deregister(System.Net.IPAddress.Parse(ipAddress));
        _logger.LogDebug("Deregistered minion with IP: ${ip}", ipAddress);

        return Ok();
    }
}
