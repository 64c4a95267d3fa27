/*
 * Records the stream Serilog's file sink opens, replacing it with each newly opened file, and
 * passes it through unchanged.
 */
using Serilog.Events;
using Serilog.Sinks.File;

namespace MiviDex.Host.Services;

public class LogFileHook : FileLifecycleHooks
{
    public Stream? LogFileStream { get; private set; }
    public override Stream OnFileOpened(Stream underlyingStream, System.Text.Encoding encoding)
    {
        LogFileStream = underlyingStream;
        return base.OnFileOpened(underlyingStream, encoding);
    }
}
