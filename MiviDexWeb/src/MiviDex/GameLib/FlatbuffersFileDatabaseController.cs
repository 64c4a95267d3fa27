using Microsoft.Extensions.Logging;

namespace MiviDex.GameLib;

/// <summary>
/// The folder that holds the flatbuffer-encoded records of type <typeparamref name="T"/>; the host
/// keeps the finished games' histories in the "games" folder under the data path. The first commit
/// registers it and calls no reader or writer of it, so it holds only the folder.
/// </summary>
public class FlatbuffersFileDatabaseController<T> where T : class
{
    public FlatbuffersFileDatabaseController(ILogger<FlatbuffersFileDatabaseController<T>> logger, string folder)
    {
        Folder = folder;
        Directory.CreateDirectory(folder);
        logger.LogDebug("{Type} records are kept in {Folder}", typeof(T).Name, folder);
    }

    public string Folder { get; }
}
