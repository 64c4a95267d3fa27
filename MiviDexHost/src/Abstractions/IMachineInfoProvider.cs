using Microsoft.Extensions.Logging;

namespace MiviDex.Host.Abstractions;

/// <summary>
/// Describes the machine the app runs on, for the log and for support.
/// </summary>
public interface IMachineInfoProvider
{
    string GetScreenResolution();
    string GetWebView2Version();
    string GetGpuInfo();
    string GetRamInfo();
    void LogMachineInformation(ILogger logger);
}
