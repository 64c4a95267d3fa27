using System.Text.Json;
using Farsight.BBObject;
using MiviDex.Common.Api.Scene.Events;
using MiviDex.Common.Auth.Filters;
using Microsoft.AspNetCore.Mvc;
using NordeTecIPC.LeagueBroadcast.Commands;
using NordeTecIPC.LeagueBroadcast.Entity;

namespace MiviDex.Common.Api.Scene;

/// <summary>
/// Scenes of the scene library, their entities and components, and the shared script library.
/// Entity and component bodies use the scene editor's entity JSON. Changes to a scene stay in
/// memory until it is saved.
/// </summary>
[ApiController]
[Route("api/scene-editor")]
[RequiresAnyFeature(Feature.SceneEditorViewer, Feature.SceneEditorOperator, Feature.SceneEditorDirector)]
public sealed class SceneApiController(SceneManager sceneManager) : ControllerBase
{
    [HttpGet("scenes")]
    public IActionResult ListScenes() => Ok(sceneManager.Scenes.Select(Summary));

    [HttpPost("scenes")]
    public Task<IActionResult> CreateScene([FromBody] SceneCreateRequest request) => TryAsync(async () =>
    {
        // A missing name is passed as an empty string.
        var scene = await sceneManager.CreateSceneAsync(request.Name ?? "");
        // The name is escaped so that spaces or slashes stay within one Location path segment.
        return Created($"api/scene-editor/scenes/{Uri.EscapeDataString(scene.Name)}", Summary(scene));
    });

    [HttpGet("scenes/{name}")]
    public IActionResult GetScene(string name) => WithScene(name, scene => Ok(new
    {
        scene.SceneId,
        scene.Name,
        scene.IsActive,
        scene.Editable,
        scene.ZOrder,
        Entities = scene.GetAllEntities(),
        scene.Selection
    }));

    [HttpDelete("scenes/{name}")]
    public IActionResult DeleteScene(string name, [FromQuery] bool deleteFiles = true) =>
        sceneManager.DeleteScene(name, deleteFiles) ? NoContent() : NotFound();

    [HttpPost("scenes/{name}/save")]
    public Task<IActionResult> SaveScene(string name) => WithSceneAsync(name, async scene =>
    {
        await scene.SaveAsync();
        return NoContent();
    });

    [HttpPut("scenes/{name}/active/{active:bool}")]
    public IActionResult SetActive(string name, bool active) => WithScene(name, scene =>
    {
        scene.IsActive = active;
        return NoContent();
    });

    [HttpPost("scenes/{name}/entities")]
    public IActionResult AddEntity(string name, [FromBody] JsonElement entity) => WithScene(name, scene =>
    {
        var record = SceneEntityData.ParseToEntityRecord(entity.GetRawText());
        // The response is the result of AddEntity. An empty JSON object adds an entity named
        // "Entity" with no components.
        return Ok(scene.AddEntity(record.Name, record.Components ?? []));
    });

    [HttpGet("scenes/{name}/entities/{entityId}")]
    public IActionResult GetEntity(string name, ulong entityId) =>
        WithScene(name, scene => scene.GetEntity(entityId) is { } entity ? Ok(entity) : NotFound());

    [HttpDelete("scenes/{name}/entities/{entityId}")]
    public IActionResult RemoveEntity(string name, ulong entityId) =>
        WithScene(name, scene => scene.RemoveEntity(entityId) ? NoContent() : NotFound());

    [HttpPut("scenes/{name}/entities/{entityId}/name")]
    public IActionResult RenameEntity(string name, ulong entityId, [FromBody] EntityRenameRequest request) => WithScene(name, scene =>
    {
        scene.RenameEntity(entityId, request.Name);
        return NoContent();
    });

    [HttpPut("scenes/{name}/entities/{entityId}/components/{kind}")]
    public Task<IActionResult> SetComponent(string name, ulong entityId, ComponentKind kind, [FromBody] JsonElement value) =>
        WithSceneAsync(name, async scene =>
        {
            // Parsing runs inside the wrapped action, so a bad kind or body answers 400 instead of
            // throwing out.
            await scene.SetComponentAsync(entityId, SceneEntityData.ParseComponent(kind, value.GetRawText()));
            // The whole entity is returned after the change, not only the component.
            return Ok(scene.GetEntity(entityId));
        });

    [HttpDelete("scenes/{name}/entities/{entityId}/components/{kind}")]
    public Task<IActionResult> RemoveComponent(string name, ulong entityId, ComponentKind kind) =>
        WithSceneAsync(name, async scene =>
        {
            // Every entity keeps a transform and a visibility.
            if (kind is ComponentKind.Transform or ComponentKind.Visibility)
                return BadRequest(new { error = $"The {kind} component cannot be removed." });
            await scene.RemoveComponentAsync(entityId, kind);
            return NoContent();
        });

    [HttpGet("scripts")]
    public IActionResult ListScripts() => Ok(sceneManager.GetScripts());

    [HttpGet("scripts/{scriptId}")]
    public IActionResult GetScript(string scriptId) => sceneManager.GetScript(scriptId) is { } script ? Ok(script) : NotFound();

    [HttpPost("scripts")]
    public Task<IActionResult> CreateScript([FromBody] ScriptAssetRequest request) =>
        TryAsync(async () => Ok(await sceneManager.CreateScriptAsync(request.Name, request.Content ?? "")));

    [HttpPut("scripts/{scriptId}")]
    public Task<IActionResult> UpdateScript(string scriptId, [FromBody] ScriptAssetRequest request) =>
        TryAsync(async () => Ok(await sceneManager.UpdateScriptAsync(scriptId, request.Name, request.Content ?? "")));

    [HttpDelete("scripts/{scriptId}")]
    public Task<IActionResult> DeleteScript(string scriptId) => TryAsync(() =>
    {
        sceneManager.DeleteScript(scriptId);
        return Task.FromResult<IActionResult>(NoContent());
    });

    [HttpPost("scripts/validate")]
    public IActionResult ValidateScript([FromBody] ScriptAssetRequest request) => Ok(ScriptValidator.Validate(request.Content ?? ""));

    [HttpGet("scripts/errors")]
    public IActionResult GetScriptErrors() => Ok(sceneManager.GetScriptErrors());

    /// <summary>
    /// Lists show only an entity count, while GetScene returns the entities themselves.
    /// </summary>
    private static object Summary(Farsight.BBObject.Scene scene) => new
    {
        scene.SceneId,
        scene.Name,
        scene.IsActive,
        scene.Editable,
        scene.ZOrder,
        EntityCount = scene.GetAllEntities().Count
    };

    /// <summary>
    /// A synchronous action yields an already-completed task, so waiting here does not block. It
    /// shares the 404 and error mapping of the async path.
    /// </summary>
    private IActionResult WithScene(string name, Func<Farsight.BBObject.Scene, IActionResult> action) =>
        WithSceneAsync(name, scene => Task.FromResult(action(scene))).GetAwaiter().GetResult();

    private Task<IActionResult> WithSceneAsync(string name, Func<Farsight.BBObject.Scene, Task<IActionResult>> action)
    {
        // The scene lookup sits outside TryAsync. A missing scene answers 404 naming the scene.
        var scene = sceneManager.GetScene(name);
        return scene is null
            ? Task.FromResult<IActionResult>(NotFound(new { error = $"Scene '{name}' does not exist." }))
            : TryAsync(() => action(scene));
    }

    /// <summary>A missing entity or script answers 404, a refused change 409 and a bad value 400.</summary>
    private async Task<IActionResult> TryAsync(Func<Task<IActionResult>> action)
    {
        // Exceptions of any other type are not caught here and propagate.
        try
        {
            return await action();
        }
        catch (KeyNotFoundException ex)
        {
            return NotFound(new { error = ex.Message });
        }
        catch (InvalidOperationException ex)
        {
            return Conflict(new { error = ex.Message });
        }
        catch (Exception ex) when (ex is ArgumentException or JsonException)
        {
            return BadRequest(new { error = ex.Message });
        }
    }
}
