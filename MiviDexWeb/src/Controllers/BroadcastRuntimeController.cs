/*
 * Reads and changes the broadcast runtime mode. GET returns a snapshot of the shared runtime
 * context. PUT is restricted by LocalRequestOnly; it parses the requested mode name and asks the
 * mode service to switch. It then answers with a fresh snapshot, or with 409 carrying the error
 * and the current state when the switch is refused.
 */
using MiviDex.Common.Runtime;
using MiviDex.Web.Services;
using Microsoft.AspNetCore.Mvc;

namespace MiviDex.Web.Controllers;

[ApiController]
[Route("api/runtime")]
public sealed class BroadcastRuntimeController : ControllerBase {
    private readonly BroadcastRuntimeContext _runtimeContext;
    private readonly BroadcastRuntimeModeService _runtimeModeService;

    public BroadcastRuntimeController(
        BroadcastRuntimeContext runtimeContext,
        BroadcastRuntimeModeService runtimeModeService
    ) {
        _runtimeContext = runtimeContext;
        _runtimeModeService = runtimeModeService;
    }

    [HttpGet]
    public ActionResult<BroadcastRuntimeStateDto> Get() => Ok(BroadcastRuntimeStateDto.From(_runtimeContext));

    [HttpPut]
    [LocalRequestOnly]
    public ActionResult<BroadcastRuntimeStateDto> Set([FromBody] SetBroadcastRuntimeModeDto request) {
        // Names match case-insensitively; TryParse also accepts numeric strings such as "99" that
        // become undefined values, which IsDefined then rejects.
        if(
            !Enum.TryParse<BroadcastRuntimeMode>(request.Mode, ignoreCase: true, out var mode) ||
            !Enum.IsDefined(mode)
        ) {
            return BadRequest($"Unknown runtime mode '{request.Mode}'");
        }

        // Refusal is reported through the result object, not an exception, so the state is re-read
        // from the context after the attempt.
        var result = _runtimeModeService.TrySetMode(mode, request.ConfirmActiveCapture);

        if(!result.Success) {
            return Conflict(new BroadcastRuntimeTransitionErrorDto(result.Error, BroadcastRuntimeStateDto.From(_runtimeContext)));
        }

        return Ok(BroadcastRuntimeStateDto.From(_runtimeContext));
    }
}
