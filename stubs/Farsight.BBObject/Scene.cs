// Stand-in for the maker's Farsight.BBObject scene library (not served): one scene: its entities, their components and
// the selection. The real library mirrors each change into the game module; that module is not
// here, so a scene is never applied in the game (NativeSceneId stays 0) and changes are kept and
// announced to this program's own listeners only.
using System.Text.Json;
using NordeTecIPC.LeagueBroadcast.Entity;
using NordeTecIPC.LeagueBroadcast.Scene;

namespace Farsight.BBObject;

public sealed class Scene
{
    private readonly SceneManager _manager;
    private readonly object _lock = new();
    private readonly Dictionary<ulong, EntityRecord> _entities = new();
    private List<ulong> _selection = new();
    private ulong _nextEntityId = 1;

    internal Scene(SceneManager manager, uint sceneId, SceneFile file)
    {
        _manager = manager;
        SceneId = sceneId;
        Name = file.Name;
        IsActive = file.IsActive;
        ZOrder = file.ZOrder;
        foreach (var entity in file.Entities)
            _entities[entity.Id] = entity;
        _nextEntityId = Math.Max(file.NextEntityId, _entities.Keys.DefaultIfEmpty(0UL).Max() + 1);
    }

    public uint SceneId { get; }
    public string Name { get; }
    public uint NativeSceneId { get; internal set; }
    public bool IsActive { get; set; }
    public bool IsEditMode { get; internal set; }
    public bool Editable => true;
    public int ZOrder { get; set; }

    public IReadOnlyList<ulong> Selection
    {
        get { lock (_lock) return _selection.ToList(); }
    }

    public IReadOnlyList<EntityRecord> GetAllEntities()
    {
        lock (_lock) return _entities.Values.OrderBy(e => e.Id).ToList();
    }

    public EntityRecord? GetEntity(ulong entityId)
    {
        lock (_lock) return _entities.GetValueOrDefault(entityId);
    }

    /// <summary>Adds an entity with a new id; Transform and Visibility are added when missing.</summary>
    public EntityRecord AddEntity(string name, IEnumerable<Component> components)
    {
        var list = components.Where(c => c.Kind != Component.ItemKind.NONE).GroupBy(c => c.Kind).Select(g => g.Last()).ToList();
        if (list.All(c => c.Kind != Component.ItemKind.Transform))
            list.Insert(0, new Component(new ComponentTransform()));
        if (list.All(c => c.Kind != Component.ItemKind.Visibility))
            list.Insert(1, new Component(new ComponentVisibility()));
        EntityRecord entity;
        lock (_lock)
        {
            entity = new EntityRecord { Id = _nextEntityId++, Name = name, Components = list };
            _entities[entity.Id] = entity;
        }
        RaiseChanged(entity.Id, list);
        return entity;
    }

    public EntityRecord? DuplicateEntity(ulong entityId)
    {
        var source = GetEntity(entityId);
        if (source is null)
            return null;
        var copy = JsonSerializer.Deserialize<EntityRecord>(JsonSerializer.Serialize(source))!;
        return AddEntity(copy.Name, copy.Components ?? []);
    }

    public bool RemoveEntity(ulong entityId)
    {
        lock (_lock)
        {
            _selection.Remove(entityId);
            return _entities.Remove(entityId);
        }
    }

    public void RenameEntity(ulong entityId, string name)
    {
        lock (_lock)
            RequireEntity(entityId).Name = name;
    }

    public Task SetComponentAsync(ulong entityId, Component component)
    {
        lock (_lock)
        {
            var entity = RequireEntity(entityId);
            var components = (entity.Components ?? []).Where(c => c.Kind != component.Kind).ToList();
            components.Add(component);
            entity.Components = components;
        }
        RaiseChanged(entityId, [component]);
        return Task.CompletedTask;
    }

    public async Task SetComponentBatchAsync(IEnumerable<SetComponent> batch)
    {
        foreach (var item in batch)
            await SetComponentAsync(item.EntityId, item.Component);
    }

    public Task RemoveComponentAsync(ulong entityId, ComponentKind kind)
    {
        lock (_lock)
        {
            var entity = RequireEntity(entityId);
            entity.Components = (entity.Components ?? []).Where(c => (byte)c.Kind != (byte)kind).ToList();
        }
        RaiseChanged(entityId, []);
        return Task.CompletedTask;
    }

    public Task SetSelectionAsync(IList<ulong> entityIds)
    {
        lock (_lock)
            _selection = entityIds.Where(_entities.ContainsKey).Distinct().ToList();
        _manager.Raise(new SceneEvent(new SceneSelectionChanged { SceneId = NativeSceneId, SelectedEntityIds = Selection.ToList() }));
        return Task.CompletedTask;
    }

    public Task SaveAsync() => _manager.SaveSceneAsync(this);

    internal SceneFile ToFile()
    {
        lock (_lock)
            return new SceneFile { Name = Name, IsActive = IsActive, ZOrder = ZOrder, NextEntityId = _nextEntityId, Entities = _entities.Values.OrderBy(e => e.Id).ToList() };
    }

    private EntityRecord RequireEntity(ulong entityId) =>
        _entities.GetValueOrDefault(entityId) ?? throw new KeyNotFoundException($"Entity {entityId} does not exist in scene '{Name}'.");

    private void RaiseChanged(ulong entityId, IList<Component> components) =>
        _manager.Raise(new SceneEvent(new SceneEntityChanged { SceneId = NativeSceneId, EntityId = entityId, ChangedComponents = components }));
}
