namespace MiviDex.Common.Config;

/// <summary>
/// The folders the app keeps its data in, as a service.
/// </summary>
public interface IAppStoragePaths
{
    string BaseAppDataPath { get; }
    string DataPath { get; }
    string ConfigPath { get; }
    string LogPath { get; }
    string HostedDataPath { get; }
}
