/*
 * Relays polls, predictions and chat votes between HTTP callers and ITwitchApiService under
 * api/twitch. Each resource uses GET for the active item, POST to start one and PATCH to end it.
 * Only the two create actions catch exceptions; they turn them into 400 responses carrying the
 * exception message. Failures in every other action propagate to the framework.
 */
using MiviDex.Web.Api.Dto.TwitchApiModels;
using MiviDex.Web.Services;
using Microsoft.AspNetCore.Mvc;

namespace MiviDex.Web.Controllers;

[Route("api/twitch")]
[ApiController]
public class TwitchController : ControllerBase
{
    private readonly ITwitchApiService _twitchApiService;
    private readonly ILogger<TwitchController> _logger;
    
    public TwitchController(ITwitchApiService twitchApiService, ILogger<TwitchController> logger)
    {
        _twitchApiService = twitchApiService;
        _logger = logger;
    }
    
    [HttpGet("poll")]
    public async Task<IActionResult> GetActivePoll()
    {
        var poll = await _twitchApiService.GetActivePollAsync();
        
        // A null poll is still passed to Ok. With ASP.NET Core's default output formatters, a null
        // value is answered as 204 No Content.
        return Ok(poll);
    }
    
    [HttpPost("poll")]
    public async Task<IActionResult> CreatePoll([FromBody] CreatePollDto dto)
    {
        try
        {
            await _twitchApiService.CreatePollAsync(dto);
        }
        catch (Exception ex)
        {
            // The raw exception message goes back to the caller as the 400 body.
            return BadRequest(ex.Message);
        }
        
        return Ok();
    }
    
    [HttpPatch("poll")]
    public async Task<IActionResult> EndPoll([FromBody] EndPollDto dto)
    {
        var result = await _twitchApiService.EndPollAsync(dto);
        
        return Ok(result);
    }
    
    // Prediction endpoints
    
    [HttpGet("prediction")]
    public async Task<IActionResult> GetActivePrediction()
    {
        _logger.LogTrace("Ingame overlay polling for active prediction");
        var prediction = await _twitchApiService.GetActivePredictionAsync();
        
        // The null check only adds a trace line. The response is built the same way in both cases,
        // so a missing prediction is answered like the null poll above.
        if (prediction == null)
        {
            _logger.LogTrace("No active prediction to return to overlay");
        }
        
        return Ok(prediction);
    }
    
    [HttpPost("prediction")]
    public async Task<IActionResult> CreatePrediction([FromBody] CreatePredictionDto dto)
    {
        try
        {
            await _twitchApiService.CreatePredictionAsync(dto);
        }
        catch (Exception ex)
        {
            return BadRequest(ex.Message);
        }
        
        return Ok();
    }
    
    [HttpPatch("prediction")]
    public async Task<IActionResult> EndPrediction([FromBody] EndPredictionDto dto)
    {
        var prediction = await _twitchApiService.EndPredictionAsync(dto);
        
        return Ok(prediction);
    }
    
    [HttpGet("chatvote")]
    public async Task<IActionResult> GetActiveChatVote()
    {
        // The chat vote is fetched synchronously, unlike polls and predictions.
        var vote = _twitchApiService.GetActiveChatVote();
        return Ok(vote);
    }
    
    [HttpPost("chatvote")]
    public async Task<IActionResult> StartChatVote([FromBody] StartChatVoteDto dto)
    {
        // A body without Choices becomes an empty dictionary, so the service never receives null
        // here.
        await _twitchApiService.StartChatVoteAsync(dto.Choices ?? new Dictionary<string, string>());
        return Ok();
    }
    
    [HttpPatch("chatvote")]
    public async Task<IActionResult> EndChatVote()
    {
        // Ending a chat vote takes no body, so only one vote is addressed: the active one.
        await _twitchApiService.EndChatVoteAsync();
        return Ok();
    }
}
