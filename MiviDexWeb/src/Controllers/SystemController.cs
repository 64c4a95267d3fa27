/*
 * Lets the web client make the machine running the server open a folder or highlight a file in
 * Windows Explorer. Both actions take a raw path string from the JSON body, make it absolute,
 * check it on disk, and start explorer.exe with shell execution. A blank or missing path gives
 * 400, an exception gives 500 with its message, and the code logs successes and failures.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using System;
using System.Diagnostics;
using System.IO;

namespace MiviDex.Web.Controllers;

[ApiController]
[Route("api/system")]
public class SystemController : Controller
{
    private readonly ILogger<SystemController> _logger;

    public SystemController(ILogger<SystemController> logger)
    {
        _logger = logger;
    }

    [HttpPost("open-folder")]
    [ProducesResponseType(200)]
    [ProducesResponseType(typeof(string), 400)]
    [ProducesResponseType(typeof(string), 500)]
    public IActionResult OpenFolder([FromBody] string folderPath)
    {
        if (string.IsNullOrWhiteSpace(folderPath))
        {
            return BadRequest("Folder path cannot be empty.");
        }

        try
        {
            // Relative input resolves against the server process's current directory, and input
            // that cannot form a path throws into the 500 branch.
            var fullPath = Path.GetFullPath(folderPath);
            if (System.IO.File.Exists(fullPath))
            {
                // A file path opens its containing folder: C:\a\b.txt becomes C:\a, and the
                // fallback keeps the path when there is no parent.
                fullPath = Path.GetDirectoryName(fullPath) ?? fullPath;
            }

            if (!Directory.Exists(fullPath))
            {
                return BadRequest($"Folder does not exist: {fullPath}");
            }

            Process.Start(new ProcessStartInfo
            {
                FileName = "explorer.exe",
                Arguments = $"\"{fullPath}\"",
                UseShellExecute = true
            });

            _logger.LogInformation("Opened folder: {FolderPath}", fullPath);
            return Ok();
        }
        catch (Exception ex)
        {
            // Logs the raw input, because the failure may come before the path was resolved.
            _logger.LogError(ex, "Failed to open folder: {FolderPath}", folderPath);
            return StatusCode(500, $"Failed to open folder: {ex.Message}");
        }
    }

    [HttpPost("show-file")]
    [ProducesResponseType(200)]
    [ProducesResponseType(typeof(string), 400)]
    [ProducesResponseType(typeof(string), 500)]
    public IActionResult ShowFile([FromBody] string filePath)
    {
        if (string.IsNullOrWhiteSpace(filePath))
        {
            return BadRequest("File path cannot be empty.");
        }

        try
        {
            var fullPath = Path.GetFullPath(filePath);
            if (!System.IO.File.Exists(fullPath))
            {
                // A missing file falls back to opening its parent folder, which still returns 200
                // but writes no log entry.
                var dir = Path.GetDirectoryName(fullPath);
                if (dir != null && Directory.Exists(dir))
                {
                    Process.Start(new ProcessStartInfo
                    {
                        FileName = "explorer.exe",
                        Arguments = $"\"{dir}\"",
                        UseShellExecute = true
                    });
                    return Ok();
                }

                return BadRequest($"File does not exist: {fullPath}");
            }

            Process.Start(new ProcessStartInfo
            {
                FileName = "explorer.exe",
                Arguments = $"/select,\"{fullPath}\"",
                UseShellExecute = true
            });

            _logger.LogInformation("Showing file in explorer: {FilePath}", fullPath);
            return Ok();
        }
        catch (Exception ex)
        {
            // Logs the raw input, because the failure may come before the path was resolved.
            _logger.LogError(ex, "Failed to show file: {FilePath}", filePath);
            return StatusCode(500, $"Failed to show file: {ex.Message}");
        }
    }
}
