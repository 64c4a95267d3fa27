/*
 * Gathers machine details as display strings from WPF system parameters, the WebView2 runtime and
 * WMI queries, and writes them to a logger. Each getter catches any exception and returns a fixed
 * fallback text instead of throwing. LogMachineInformation combines the getters with runtime and
 * environment values into one log entry, then logs the GPU list as a second entry. Its own catch
 * sends any remaining error to the logger as an error entry.
 */
using System.Globalization;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text;
using MiviDex.Host.Abstractions;
using Microsoft.Extensions.Logging;
using Microsoft.Web.WebView2.Core;

namespace MiviDex.Interface.Services.WpfAbstractions;

/// <summary>
/// WPF implementation of <see cref="IMachineInfoProvider"/> that collects system metrics
/// using WPF APIs and platform services.
/// </summary>
internal class WpfMachineInfoProvider : IMachineInfoProvider
{
    public string GetScreenResolution()
    {
        try
        {
            // WPF gives these sizes in device-independent units, so the result looks like
            // "1920x1080".
            return $"{System.Windows.SystemParameters.PrimaryScreenWidth}x{System.Windows.SystemParameters.PrimaryScreenHeight}";
        }
        catch
        {
            return "Unknown";
        }
    }

    public string GetWebView2Version()
    {
        try
        {
            var version = CoreWebView2Environment.GetAvailableBrowserVersionString();
            // A null version string and any exception both give the same "Not available" text.
            return version ?? "Not available";
        }
        catch
        {
            return "Not available";
        }
    }

    public string GetGpuInfo()
    {
        try
        {
            using var searcher = new System.Management.ManagementObjectSearcher("SELECT Name, DriverVersion FROM Win32_VideoController");
            var sb = new StringBuilder();
            // idx numbers each controller from zero and also serves as the count, so an empty
            // query result gives "No GPU detected".
            var idx = 0;
            foreach (System.Management.ManagementObject obj in searcher.Get())
            {
                var name = obj["Name"]?.ToString() ?? "Unknown";
                var driver = obj["DriverVersion"]?.ToString() ?? "Unknown";
                // Produces one indented line per adapter, for example "  [0] name (Driver:
                // version)".
                sb.AppendLine($"  [{idx}] {name} (Driver: {driver})");
                idx++;
            }

            return idx > 0 ? sb.ToString() : "No GPU detected";
        }
        catch
        {
            return "Unable to retrieve";
        }
    }

    public string GetRamInfo()
    {
        try
        {
            using var searcher =
                new System.Management.ManagementObjectSearcher(
                    "SELECT TotalVisibleMemorySize, FreePhysicalMemory FROM Win32_OperatingSystem");
            // Only the first returned instance is read; the method returns inside the loop.
            foreach (System.Management.ManagementObject obj in searcher.Get())
            {
                var totalKb = Convert.ToUInt64(obj["TotalVisibleMemorySize"]);
                var freeKb = Convert.ToUInt64(obj["FreePhysicalMemory"]);
                // WMI reports these values in kilobytes, so dividing by 1024 twice gives
                // gigabytes. For example, 16777216 KB becomes 16.0 GB.
                var totalGb = totalKb / 1024.0 / 1024.0;
                var freeGb = freeKb / 1024.0 / 1024.0;
                return $"{totalGb:F1} GB total, {freeGb:F1} GB free";
            }

            // Reached only when the query returns no rows.
            return "Unable to retrieve";
        }
        catch
        {
            return "Unable to retrieve";
        }
    }

    public void LogMachineInformation(ILogger logger)
    {
        try
        {
            var sb = new StringBuilder();
            sb.AppendLine("System Information:");
            sb.AppendLine($"  OS: {RuntimeInformation.OSDescription} ({Environment.OSVersion})");
            sb.AppendLine($"  .NET: {RuntimeInformation.FrameworkDescription} ({RuntimeInformation.RuntimeIdentifier})");
            sb.AppendLine($"  Culture: {CultureInfo.CurrentCulture.Name}");
            sb.AppendLine($"  CPU Cores: {Environment.ProcessorCount}");
            sb.AppendLine($"  RAM: {GetRamInfo()}");
            sb.AppendLine($"  Screen: {GetScreenResolution()}");
            sb.AppendLine($"  WebView2: {GetWebView2Version()}");
            // The whole block goes into the single structured property sysInfo as one multi-line
            // message.
            logger.LogInformation("{sysInfo}", sb.ToString());
            var gpuInfo = GetGpuInfo();
            // The GPU list is logged as its own entry, starting on a new line after the header.
            logger.LogInformation("GPU Information:\n{gpuInfo}", gpuInfo);
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "Error logging machine information");
        }
    }
}
