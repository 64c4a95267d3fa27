/*
 * Exposes endpoints under api/status that control the frontend's windows through the window
 * service, report the app version and notifications, open the log folder, and upload the newest
 * log file to an S3 bucket as a bug report. Window actions read a body whose WindowType is passed
 * straight to the window service. The bug-report path runs in a fixed order: it validates and
 * refreshes credentials, picks the log by last write time, then streams that file through a
 * transfer utility. All collaborators arrive by constructor injection and are held read-only.
 */
using Amazon.S3;
using Amazon.S3.Transfer;
using MiviDex.Common;
using MiviDex.Common.Auth.Services;
using MiviDex.Common.Config;
using MiviDex.Web.Services;
using Microsoft.AspNetCore.Mvc;
using Swashbuckle.AspNetCore.Annotations;
using System.Text.Json.Serialization;

namespace MiviDex.Web.Controllers;

[ApiController]
[Route("api/status/")]
public class AppStatusController : Controller
{
    private readonly IWindowService _windowService;
    private readonly ILogger<AppStatusController> _logger;
    private readonly IAmazonS3 _s3;
    private readonly Common.Auth.Config.CredentialsConfig _credentials;
    private readonly INotificationRelay _notificationRelay;
    private readonly ICredentialsValidationService _credentialsValidationService; 

    private const string GAMEDUMP_BUCKET_NAME = "leaguebroadcast-gamedumps";
    /// <summary>
    /// Target bucket for bug-report uploads; each upload's key is the log file's own name, so a log
    /// with the same name is stored under the same key.
    /// </summary>
    private const string LOG_BUCKET_NAME = "leaguebroadcast-logs";


    public AppStatusController(
        IWindowService windowService, 
        ILogger<AppStatusController> logger, 
        IAmazonS3 s3,
        Common.Auth.Config.CredentialsConfig credentials,
        INotificationRelay notificationRelay,
        ICredentialsValidationService credentialsValidationService)
    {
        _windowService = windowService;
        _logger = logger;
        _s3 = s3;
        _credentials = credentials;
        _notificationRelay = notificationRelay;
        _credentialsValidationService = credentialsValidationService;
    }

    /// <summary>
    /// Close the frontend app.
    /// </summary>
    [HttpPost("close")]
    public IActionResult CloseApp([FromBody] WindowActionsDto windowAction)
    {
        // The close call's outcome is not inspected, so this always answers 200 once the service
        // returns.
        _windowService.CloseWindow(windowAction.WindowType);
        return Ok();
    }

    /// <summary>
    /// Restart the frontend app.
    /// </summary>
    [HttpPost("restart")]
    public IActionResult RestartApp()
    {
        _windowService.Restart();
        return Ok();
    }

    /// <summary>
    /// Minimize the frontend app.
    /// </summary>
    [HttpPost("minimize")]
    public IActionResult MinimizeApp([FromBody] WindowActionsDto windowAction)
    {
        _windowService.MinimizeWindow(windowAction.WindowType);
        return Ok();
    }

    /// <summary>
    /// Get the current version of the app.
    /// </summary>
    [HttpGet("version")]
    public IActionResult GetVersion()
    {
        return Ok(WebAppGlobals.AppVersion);
    }

    /// <summary>
    /// Maximize the frontend app.
    /// </summary>
    [HttpPost("maximize")]
    [ProducesResponseType(typeof(bool), 200)]
    [ProducesResponseType(500)]
    public IActionResult MaximizeApp([FromBody] WindowActionsDto windowAction)
    {
        var result = _windowService.MaximizeWindow(windowAction.WindowType);

        // Null is the only failure signal from the service and maps to a 500 with a plain message;
        // any non-null value, true or false, is sent back as the body.
        if (result == null)
        {
            return StatusCode(500, "Failed to maximize window");
        }

        // Idempotently just return the new maximized state
        return Ok(result.Value);
    }

    [HttpPost("logs/open")]
    public IActionResult OpenLogsFolder()
    {
        var path = ConfigUtils.LogPath;
        // Opens the log directory in Explorer on the machine hosting this server, not on the
        // caller's machine; Process.Start returns without waiting, so the response does not depend
        // on the window appearing.
        System.Diagnostics.Process.Start("explorer.exe", path);
        return Ok();
    }

    /// <summary>
    /// Generate a bug report by uploading generated logs.
    /// </summary>
    [HttpPost("bugreport/generate")]
    [SwaggerResponse(200, type: typeof(string))]
    [SwaggerResponse(400, "HttpError")]
    public async Task<IActionResult> GenerateBugReportAsync() 
    {
        // Credentials are validated and refreshed before any S3 call so that the upload uses
        // current credentials; if this throws, no log file is touched.
        await _credentialsValidationService.ValidateAndRefreshAsync();

        var logDirectory = new DirectoryInfo(ConfigUtils.LogPath);

        // Get the most recent log file
        var logFile = logDirectory.GetFiles()
            .OrderByDescending(f => f.LastWriteTime).FirstOrDefault();

        if (logFile == null)
        {
            return BadRequest("No log files found.");
        }
            
        var transferUtility = new TransferUtility(_s3);
        // FileShare.ReadWrite lets the file be read while a logger may still hold it open for
        // writing; the using block closes the stream only after the upload completes.
        using(var stream = new FileStream(logFile.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
        {

            // PartSize is 6 × 2^20 = 6,291,456 bytes, the chunk size the transfer utility uses
            // when it splits the file into a multipart upload.
            var uploadRequest = new TransferUtilityUploadRequest
            {
                BucketName = LOG_BUCKET_NAME,
                Key = logFile.Name ?? "",
                PartSize = 6 * (long)Math.Pow(2, 20), // 6 MB,
                InputStream = stream
            };

            await transferUtility.UploadAsync(uploadRequest);
        }
        
        return Ok();
    }

    /// <summary>
    /// Get all application notifications
    /// </summary>
    /// <returns>List of all notifications</returns>
    [HttpGet("notifications")]
    [ProducesResponseType(typeof(List<Common.IApplicationNotification>), 200)]
    public IActionResult GetNotifications() 
    {
        // The relay's notifications are returned as-is, with no filtering or paging.
        var notifications = _notificationRelay.GetAllNotifications();
        return Ok(notifications);
    }

    public record WindowActionsDto
    {

        /// <summary>
        /// The converter reads and writes WindowType as its numeric value in JSON, so clients send
        /// the enum as a number.
        /// </summary>
        [JsonConverter(typeof(Common.JsonConverters.JsonEnumToNumberConverter<WindowType>))]
        public WindowType WindowType { get; set; }
    }
}
