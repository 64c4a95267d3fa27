// Stand-in for the maker's Farsight.BBObject scene library (not served): the scene library. Scenes, scripts and
// prefabs are kept as JSON files under the library's folders and loaded again on start; the
// game module that would show them is not here.
using System.IO.Compression;
using System.Text.Json;
using Microsoft.Extensions.Logging;
using NordeTecIPC.LeagueBroadcast.Entity;
using NordeTecIPC.LeagueBroadcast.Scene;

namespace Farsight.BBObject;

public sealed class SceneManager
{
    private static readonly JsonSerializerOptions s_json = new() { WriteIndented = true };

    private readonly ILogger _logger;
    private readonly object _lock = new();
    private readonly List<Scene> _scenes = new();
    private uint _nextSceneId = 1;

    public SceneManager(SceneLibraryPaths paths, ILoggerFactory loggerFactory)
    {
        Paths = paths;
        _logger = loggerFactory.CreateLogger<SceneManager>();
        AssetManager = new SceneAssetManager(paths);
        Directory.CreateDirectory(paths.ScenesDirectory);
        Directory.CreateDirectory(paths.ScriptDirectory);
        Directory.CreateDirectory(paths.PrefabDirectory);
    }

    public SceneLibraryPaths Paths { get; }
    public SceneAssetManager AssetManager { get; }

    /// <summary>Raised for every change of a scene's entities or selection.</summary>
    public event EventHandler<SceneEventWrapper>? SceneEventRaised;

    public IReadOnlyList<Scene> Scenes
    {
        get { lock (_lock) return _scenes.ToList(); }
    }

    public async Task LoadAllScenesAsync()
    {
        foreach (var path in Directory.EnumerateFiles(Paths.ScenesDirectory, "*.json"))
        {
            try
            {
                var file = JsonSerializer.Deserialize<SceneFile>(await File.ReadAllTextAsync(path));
                if (file is null || string.IsNullOrWhiteSpace(file.Name) || SceneExists(file.Name))
                    continue;
                AddLoaded(file);
            }
            catch (JsonException ex)
            {
                _logger.LogWarning(ex, "Scene file {Path} could not be read", path);
            }
        }
    }

    public bool SceneExists(string name) => GetScene(name) is not null;

    public Scene? GetScene(string name)
    {
        lock (_lock)
            return _scenes.FirstOrDefault(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));
    }

    public async Task<Scene> CreateSceneAsync(string name)
    {
        ValidateSceneName(name);
        if (SceneExists(name))
            throw new InvalidOperationException($"A scene named '{name}' already exists.");
        var scene = AddLoaded(new SceneFile { Name = name });
        await SaveSceneAsync(scene);
        return scene;
    }

    /// <summary>Unloads a scene; its file is deleted only when deleteFiles is set.</summary>
    public bool DeleteScene(string name, bool deleteFiles)
    {
        var scene = GetScene(name);
        if (scene is null)
            return false;
        lock (_lock)
            _scenes.Remove(scene);
        if (deleteFiles)
            File.Delete(GetScenePath(scene.Name));
        return true;
    }

    public async Task SaveSceneAsync(Scene scene)
    {
        var path = GetScenePath(scene.Name);
        var temp = path + ".tmp";
        await File.WriteAllTextAsync(temp, JsonSerializer.Serialize(scene.ToFile(), s_json));
        File.Move(temp, path, true);
    }

    /// <summary>Puts the given scene, and no other, in edit mode; null leaves every scene out of it.</summary>
    public void SetExclusiveEditMode(Scene? scene)
    {
        foreach (var other in Scenes)
            other.IsEditMode = ReferenceEquals(other, scene);
    }

    /// <summary>A zip holding scene.json and the library scripts the scene uses.</summary>
    public async Task<byte[]> ExportSceneAsync(string name)
    {
        var scene = GetScene(name) ?? throw new KeyNotFoundException($"Scene '{name}' does not exist.");
        using var memory = new MemoryStream();
        using (var zip = new ZipArchive(memory, ZipArchiveMode.Create, true))
        {
            await WriteEntryAsync(zip, "scene.json", JsonSerializer.Serialize(scene.ToFile(), s_json));
            var used = GetScriptReferences(scene);
            foreach (var script in GetScripts().Where(s => used.Contains(s.Id)))
                await WriteEntryAsync(zip, $"scripts/{script.Id}.json", JsonSerializer.Serialize(script, s_json));
        }
        return memory.ToArray();
    }

    /// <summary>Imports an exported zip as a new scene of the given name; its scripts join the library.</summary>
    public async Task<Scene?> ImportSceneAsync(string zipPath, string name)
    {
        ValidateSceneName(name);
        if (SceneExists(name))
            throw new InvalidOperationException($"A scene named '{name}' already exists.");
        using var zip = ZipFile.OpenRead(zipPath);
        var sceneEntry = zip.GetEntry("scene.json");
        if (sceneEntry is null)
            return null;
        foreach (var entry in zip.Entries.Where(e => e.FullName.StartsWith("scripts/") && e.Name.EndsWith(".json")))
        {
            var script = JsonSerializer.Deserialize<ScriptAsset>(await ReadEntryAsync(entry));
            if (script is not null && GetScript(script.Id) is null)
                await WriteScriptAsync(script);
        }
        var file = JsonSerializer.Deserialize<SceneFile>(await ReadEntryAsync(sceneEntry)) ?? new SceneFile();
        file.Name = name;
        var scene = AddLoaded(file);
        await SaveSceneAsync(scene);
        return scene;
    }

    public IReadOnlyList<ScriptAsset> GetScripts() =>
        Directory.EnumerateFiles(Paths.ScriptDirectory, "*.json")
            .Select(path => JsonSerializer.Deserialize<ScriptAsset>(File.ReadAllText(path)))
            .OfType<ScriptAsset>()
            .OrderBy(s => s.Name, StringComparer.OrdinalIgnoreCase)
            .ToList();

    public ScriptAsset? GetScript(string scriptId)
    {
        var path = GetScriptPath(scriptId);
        return File.Exists(path) ? JsonSerializer.Deserialize<ScriptAsset>(File.ReadAllText(path)) : null;
    }

    public async Task<ScriptAsset> CreateScriptAsync(string name, string content)
    {
        if (string.IsNullOrWhiteSpace(name))
            throw new ArgumentException("A script needs a name.", nameof(name));
        var script = new ScriptAsset { Id = Guid.NewGuid().ToString("N"), Name = name, Content = content };
        await WriteScriptAsync(script);
        return script;
    }

    public async Task<ScriptAsset> UpdateScriptAsync(string scriptId, string name, string content)
    {
        var script = GetScript(scriptId) ?? throw new KeyNotFoundException($"Script '{scriptId}' does not exist.");
        script.Name = string.IsNullOrWhiteSpace(name) ? script.Name : name;
        script.Content = content;
        await WriteScriptAsync(script);
        return script;
    }

    /// <summary>Deletes a library script that no entity of a loaded scene uses.</summary>
    public void DeleteScript(string scriptId)
    {
        var script = GetScript(scriptId) ?? throw new KeyNotFoundException($"Script '{scriptId}' does not exist.");
        var user = Scenes.FirstOrDefault(s => GetScriptReferences(s).Contains(script.Id));
        if (user is not null)
            throw new InvalidOperationException($"Script '{script.Name}' is used by scene '{user.Name}'.");
        File.Delete(GetScriptPath(scriptId));
    }

    /// <summary>The compile errors of the library scripts and of the inline scripts of loaded scenes.</summary>
    public IReadOnlyList<ScriptError> GetScriptErrors()
    {
        var sources = GetScripts().Select(s => (s.Name, s.Content))
            .Concat(Scenes.SelectMany(s => s.GetAllEntities())
                .SelectMany(e => e.Components ?? [])
                .Where(c => c.Script is not null)
                .SelectMany(c => c.Script!.Scripts)
                .Where(s => s.ScriptId is null && s.Content is not null)
                .Select(s => (s.Name, s.Content!)));
        return sources
            .Select(s => (s.Name, Result: ScriptValidator.Validate(s.Item2)))
            .Where(s => !s.Result.Valid)
            .Select(s => new ScriptError(s.Name, s.Result.Message, s.Result.LineNumber))
            .ToList();
    }

    public IReadOnlyList<Prefab> GetPrefabs() =>
        Directory.EnumerateFiles(Paths.PrefabDirectory, "*.json")
            .Select(path => JsonSerializer.Deserialize<Prefab>(File.ReadAllText(path)))
            .OfType<Prefab>()
            .OrderBy(p => p.CreatedAt)
            .ToList();

    public async Task<Prefab> SavePrefabAsync(string? prefabId, string name, string entityDataJson)
    {
        var prefab = prefabId is null
            ? new Prefab { Id = Guid.NewGuid().ToString("N"), CreatedAt = DateTime.UtcNow }
            : GetPrefabs().FirstOrDefault(p => p.Id == prefabId) ?? throw new KeyNotFoundException($"Prefab '{prefabId}' does not exist.");
        prefab.Name = name;
        prefab.EntityDataJson = entityDataJson;
        await File.WriteAllTextAsync(Path.Combine(Paths.PrefabDirectory, SafeFileName(prefab.Id) + ".json"), JsonSerializer.Serialize(prefab, s_json));
        return prefab;
    }

    public void DeletePrefab(string prefabId) => File.Delete(Path.Combine(Paths.PrefabDirectory, SafeFileName(prefabId) + ".json"));

    internal void Raise(SceneEvent sceneEvent) => SceneEventRaised?.Invoke(this, new SceneEventWrapper { Event = sceneEvent });

    private Scene AddLoaded(SceneFile file)
    {
        lock (_lock)
        {
            var scene = new Scene(this, _nextSceneId++, file);
            _scenes.Add(scene);
            return scene;
        }
    }

    private static HashSet<string> GetScriptReferences(Scene scene) =>
        scene.GetAllEntities()
            .SelectMany(e => e.Components ?? [])
            .Where(c => c.Script is not null)
            .SelectMany(c => c.Script!.Scripts)
            .Select(s => s.ScriptId)
            .OfType<string>()
            .ToHashSet();

    private async Task WriteScriptAsync(ScriptAsset script) =>
        await File.WriteAllTextAsync(GetScriptPath(script.Id), JsonSerializer.Serialize(script, s_json));

    private string GetScenePath(string name) => Path.Combine(Paths.ScenesDirectory, name + ".json");
    private string GetScriptPath(string scriptId) => Path.Combine(Paths.ScriptDirectory, SafeFileName(scriptId) + ".json");

    private static string SafeFileName(string id) =>
        id.Length > 0 && id.IndexOfAny(Path.GetInvalidFileNameChars()) < 0 && id != "." && id != ".."
            ? id
            : throw new ArgumentException($"'{id}' is not a valid id.");

    private static void ValidateSceneName(string name)
    {
        if (string.IsNullOrWhiteSpace(name) || name.Trim() != name)
            throw new ArgumentException("A scene needs a name without leading or trailing spaces.", nameof(name));
        SafeFileName(name);
    }

    private static async Task WriteEntryAsync(ZipArchive zip, string entryName, string text)
    {
        await using var writer = new StreamWriter(zip.CreateEntry(entryName).Open());
        await writer.WriteAsync(text);
    }

    private static async Task<string> ReadEntryAsync(ZipArchiveEntry entry)
    {
        using var reader = new StreamReader(entry.Open());
        return await reader.ReadToEndAsync();
    }
}
