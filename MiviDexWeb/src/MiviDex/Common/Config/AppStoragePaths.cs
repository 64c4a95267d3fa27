namespace MiviDex.Common.Config;

/// <summary>
/// IAppStoragePaths read live from ConfigUtils, so a changed base path shows here too.
/// </summary>
public class AppStoragePaths : IAppStoragePaths
{
    public string BaseAppDataPath => ConfigUtils.BaseAppDataPath;
    public string DataPath => ConfigUtils.DataPath;
    public string ConfigPath => ConfigUtils.ConfigPath;
    public string LogPath => ConfigUtils.LogPath;
    public string HostedDataPath => ConfigUtils.HostedDataPath;
}
