/*
 * Declares the settings channel contract for update settings, release channel choice, update
 * checks, release history and turning analytics on or off.
 */
using MiviDex.Rpc;

namespace MiviDex.Web.Rpc;

[FlatBuffersRpc("settings")]
public interface ISettingsRpc
{
    Task<UpdateSettingsDto> GetUpdateSettings();
    Task SetReleaseChannel(string channel);
    Task CheckForUpdates();
    Task<ReleaseHistoryDto> GetReleaseHistory();
    Task SetAnalyticsEnabled(bool enabled);
}
