/*
 * One dev-server log line with sequence number, timestamp text, level and message.
 */
namespace MiviDex.Web.Services;

public class DevServerLogEntry
{
    public long Seq { get; set; }
    public string Timestamp { get; set; } = string.Empty;
    public DevServerLogLevel Level { get; set; }
    public string Message { get; set; } = string.Empty;
}
