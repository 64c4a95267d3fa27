namespace MiviDex.Common.Config;

/// <summary>
/// ConfigFolder is the per-user Config folder, AppData the per-user app data root,
/// CommonAppDataFolder the folder shared by all users of the machine.
/// </summary>
public enum FileLocation
{
    ConfigFolder,
    AppData,
    CommonAppDataFolder,
}
