/*
 * Builds a crash report for an exception, writes it to the CrashReports folder under app data, and
 * tries to upload it to S3. HandleException drives the flow. WriteLocalReport produces an indented
 * JSON file holding the exception details, its Data entries and the tail of the current log. If
 * that throws, TryWriteFallbackReport writes only the exception text to a .txt file with the same
 * base name. UploadToS3 runs only when one of those returns a path, and its failures are logged
 * instead of thrown.
 */
using System.Collections;
using System.Diagnostics;
using System.Text;
using System.Text.Json;
using Amazon.S3;
using Amazon.S3.Transfer;
using MiviDex.Common;
using MiviDex.Common.Auth.Services;
using MiviDex.Common.Config;
using Microsoft.Extensions.Logging;

namespace MiviDex.Host.Services;

public class CrashReportGenerator
{
    private readonly ILogger<CrashReportGenerator> _logger;
    /// <summary>
    /// Optional. When null, UploadToS3 logs a warning and returns, so the report stays local.
    /// </summary>
    private readonly IAmazonS3? _s3;
    /// <summary>
    /// Also optional. When present, its credential refresh is waited on, up to a time limit, before
    /// the upload.
    /// </summary>
    private readonly ICredentialsValidationService? _validationService;
    
    private const string BUCKET_NAME = "leaguebroadcast-crashreports";

    // Cap on how much of the current log file we attach to the crash report.
    // Keeps the payload bounded even for long-running sessions with verbose logging.
    private const int MAX_ATTACHED_LOG_CHARS = 256 * 1024;
    private static readonly string REPORT_PATH = Path.Combine(ConfigUtils.BaseAppDataPath, "CrashReports");
    
    public CrashReportGenerator(ILogger<CrashReportGenerator> logger, IAmazonS3? s3 = null, ICredentialsValidationService? validationService = null)
    {
        _logger = logger;
        _s3 = s3;
        _validationService = validationService;
    }

    public void HandleException(Exception e, string? currentLogPath)
    {
        _logger.LogError(e, "Unhandled exception occurred. Creating crash report");

        // Uses local time to the second plus the process ID. Two crashes in one process within the
        // same second get the same name, and FileMode.Create lets the later report replace the
        // earlier one.
        var reportName = $"CrashReport_{DateTime.Now:yyyy-MM-dd-HH-mm-ss}_{Environment.ProcessId}.json";
        string? localPath = null;

        try
        {
            localPath = WriteLocalReport(e, currentLogPath, reportName);
            _logger.LogInformation("Crash report written to {Path}", localPath);
        }
        catch (Exception writeException)
        {
            _logger.LogError(writeException, "Failed to write crash report");
            // Reached only when the JSON write throws. If the fallback also returns null, no
            // upload is tried.
            localPath = TryWriteFallbackReport(e, reportName);
        }

        if (localPath != null)
        {
            try
            {
                UploadToS3(localPath, reportName);
                _logger.LogInformation("Crash report uploaded to S3");
            }
            catch (Exception s3Exception)
            {
                _logger.LogError(s3Exception, "Failed to upload crash report to S3. Local report remains at {Path}", localPath);
            }
        }
    }

    private static string WriteLocalReport(Exception e, string? currentLogPath, string reportName)
    {
        Directory.CreateDirectory(REPORT_PATH);
        var reportPath = Path.Combine(REPORT_PATH, reportName);

        using var fileStream = new FileStream(reportPath, FileMode.Create, FileAccess.Write, FileShare.Read);
        using var writer = new Utf8JsonWriter(fileStream, new JsonWriterOptions { Indented = true });

        writer.WriteStartObject();
        writer.WriteString("Timestamp", DateTimeOffset.Now);
        writer.WriteString("AppVersion", System.Reflection.Assembly.GetEntryAssembly()?.GetName().Version?.ToString() ?? "unknown");
        writer.WriteString("ExceptionType", e.GetType().FullName);
        writer.WriteString("Message", e.Message);
        writer.WriteString("Source", e.Source);
        writer.WriteString("StackTrace", e.StackTrace);
        writer.WriteString("FullException", SafeToString(e));

        writer.WriteStartObject("Data");
        try
        {
            // Keys and values are written with ToString, and a null key becomes the property name
            // "null". Any exception during enumeration is swallowed, and the Data object is still
            // closed afterwards.
            foreach (DictionaryEntry entry in e.Data)
            {
                writer.WriteString(entry.Key?.ToString() ?? "null", entry.Value?.ToString());
            }
        }
        catch
        {
            // ignored
        }
        writer.WriteEndObject();

        // Null when there is no path or the log cannot be read. Utf8JsonWriter writes that as a
        // JSON null.
        writer.WriteString("Log", TryReadLogTail(currentLogPath));
        writer.WriteEndObject();
        writer.Flush();

        return reportPath;
    }

    private static string? TryReadLogTail(string? currentLogPath)
    {
        try
        {
            if (currentLogPath == null || !File.Exists(currentLogPath))
            {
                return null;
            }

            // Open with ReadWrite sharing since the Serilog file sink typically holds the stream.
            using var stream = new FileStream(currentLogPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);

            // The cap is applied as a byte offset. For a 1,000,000-byte log the seek lands at
            // 737,856, and the last 262,144 bytes are read; a shorter log is read whole.
            if (stream.Length > MAX_ATTACHED_LOG_CHARS)
            {
                stream.Seek(-MAX_ATTACHED_LOG_CHARS, SeekOrigin.End);
            }

            using var reader = new StreamReader(stream, Encoding.UTF8);
            return reader.ReadToEnd();
        }
        catch 
        { // ignored
            return null;
        }
    }

    private string? TryWriteFallbackReport(Exception e, string reportName)
    {
        try
        {
            Directory.CreateDirectory(REPORT_PATH);
            var fallbackPath = Path.Combine(REPORT_PATH, Path.ChangeExtension(reportName, ".txt"));
            // Holds only the exception text, with none of the Data entries or the log tail.
            File.WriteAllText(fallbackPath, SafeToString(e));
            return fallbackPath;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to write fallback crash report");
            return null;
        }
    }

    /// <summary>
    /// Guards against exceptions whose ToString/InnerException chains throw themselves.
    /// </summary>
    private static string SafeToString(Exception e)
    {
        try
        {
            return e.ToString();
        }
        catch
        {
            return e.GetType().FullName + ": <ToString failed>";
        }
    }

    private void UploadToS3(string filePath, string reportName)
    {
        if (_s3 == null)
        {
            _logger.LogWarning("S3 client not available; skipping crash report upload");
            return;
        }

        // Validate and refresh credentials before S3 upload operations
        _validationService?.ValidateAndRefreshAsync().Wait(TimeSpan.FromSeconds(15));

        var bucketName = BUCKET_NAME;
        var fileTransferUtility = new TransferUtility(_s3);
        // The .json report name is the object key, even when the uploaded file is the .txt
        // fallback.
        fileTransferUtility.Upload(filePath, bucketName, reportName);
    }
}
