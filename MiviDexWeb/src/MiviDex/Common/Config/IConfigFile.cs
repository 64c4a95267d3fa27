namespace MiviDex.Common.Config;

/// <summary>
/// A settings file kept on disk as JSON. FileVersion is the version the file was written at;
/// when it is older than the class's [ConfigFileVersion], the loader hands it to
/// UpdateFileVersion before the file is used.
/// </summary>
public interface IConfigFile
{
    System.Version FileVersion { get; set; }

    void UpdateFileVersion(System.Version previous);
}
