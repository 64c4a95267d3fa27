/*
 * Exposes the live scene editor to an AI agent as Model Context Protocol tools over JSON-RPC 2.0
 * on a single POST endpoint. Each request must come from a loopback address and carry a bearer
 * token that resolves to a session through the script AI service. The session fixes the scene name
 * and the permission flags that decide which tools are listed and callable. A tools/call request
 * goes through CallTool, which checks the flag, validates arguments with the Require helpers and
 * forwards the call to the scene RPC. CallTool wraps each outcome in a tool result, while
 * malformed parameters become JSON-RPC error responses.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using MiviDex.Common.Api.Scene.Events;
using MiviDex.Web.Rpc;
using MiviDex.Web.Services;
using NordeTecIPC.LeagueBroadcast.Entity;
using FlatSharp;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace MiviDex.Web.Controllers;

/// <summary>
/// The three injected services are used as follows: sessions come from scriptAi, every scene read
/// or write goes through sceneRpc, and console log lines come from consoleStore.
/// </summary>
[ApiController]
[Route("api/script-ai/mcp")]
public sealed class ScriptAiMcpController(ScriptAiService scriptAi, ISceneRpc sceneRpc, ScriptConsoleStore consoleStore) : ControllerBase
{
    /// <summary>
    /// Web defaults give camelCase names and case-insensitive reading, and null members are left
    /// out. So Integer() without bounds emits no minimum or maximum, a schema without a required
    /// list emits none, and an error result carries no structuredContent.
    /// </summary>
    private static readonly JsonSerializerOptions s_jsonOptions = new(JsonSerializerDefaults.Web)
    {
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull
    };

    /// <summary>
    /// Static tool catalog returned by tools/list after GetTools filters it per session. Each name
    /// here must also appear in the CallTool switch and in IsEnabled. A name missing from IsEnabled
    /// is never listed and is always refused.
    /// </summary>
    private static readonly IReadOnlyList<McpToolDefinition> AllTools =
    [
        Tool("get_scene", "Get the current scene, entity hierarchy, and script-library snapshot.", EmptySchema(), readOnly: true),
        Tool("get_scene_schema", "Get the accepted JSON shapes and component kind names for scene mutation tools.", EmptySchema(), readOnly: true),
        Tool("get_components", "Get components for one entity. Kinds are optional snake_case names.", ObjectSchema(new
        {
            entity_id = Integer(),
            kinds = StringArray()
        }, ["entity_id"]), readOnly: true),
        Tool("list_scripts", "List all AngelScript assets in the shared scene library.", EmptySchema(), readOnly: true),
        Tool("get_script", "Get one AngelScript asset by id.", ObjectSchema(new { script_id = String() }, ["script_id"]), readOnly: true),
        Tool("list_assets", "List available decal, font, and model assets.", EmptySchema(), readOnly: true),
        Tool("get_model_animations", "List animation clips available on a model asset.", ObjectSchema(new { name = String() }, ["name"]), readOnly: true),
        Tool("read_console", "Read recent script console logs and current script errors.", ObjectSchema(new { limit = Integer(minimum: 1, maximum: 500) }), readOnly: true),
        Tool("create_entity", "Create an entity from scene-editor JSON. Transform and visibility get defaults; optional keys include decalProjector, textRenderer, meshRenderer, streamSource, spriteRenderer, and script.", ObjectSchema(new { entity = Object() }, ["entity"])),
        Tool("duplicate_entities", "Duplicate entities by id.", ObjectSchema(new { entity_ids = IntegerArray() }, ["entity_ids"])),
        Tool("delete_entities", "Delete entities by id.", ObjectSchema(new { entity_ids = IntegerArray() }, ["entity_ids"]), destructive: true),
        Tool("rename_entity", "Rename an entity.", ObjectSchema(new { entity_id = Integer(), name = String() }, ["entity_id", "name"])),
        Tool("set_component", "Create or replace a component. Kinds: transform, visibility, script, mesh_renderer, decal_projector, text_renderer, stream_source, sprite_renderer. The value uses the matching scene-editor component JSON shape.", ObjectSchema(new { entity_id = Integer(), kind = String(), value = Object() }, ["entity_id", "kind", "value"])),
        Tool("remove_component", "Remove an optional component from an entity.", ObjectSchema(new { entity_id = Integer(), kind = String() }, ["entity_id", "kind"]), destructive: true),
        Tool("create_script", "Create a shared AngelScript asset for scene instances.", ObjectSchema(new { name = String(), content = String() }, ["name", "content"])),
        Tool("update_script", "Update an existing AngelScript review draft. When live script writes are enabled, the same update is applied to the shared script resource and every loaded scene instance.", ObjectSchema(new { script_id = String(), name = String(), content = String() }, ["script_id", "name", "content"])),
        Tool("delete_script", "Delete an unreferenced AngelScript asset from the shared scene library.", ObjectSchema(new { script_id = String() }, ["script_id"]), destructive: true),
        Tool("save_scene", "Persist the current live scene to its scene library.", EmptySchema())
    ];

    [HttpPost]
    public async Task<IActionResult> Post([FromBody] JsonElement request)
    {
        // Non-loopback callers get 404, the same status as an unmapped route, before the token or
        // body is looked at.
        if (HttpContext.Connection.RemoteIpAddress is not { } remoteAddress || !System.Net.IPAddress.IsLoopback(remoteAddress))
        {
            return NotFound();
        }

        // Authentication happens before the body is read, so an unauthenticated caller gets 401
        // even for malformed JSON-RPC.
        if (Authenticate() is not { } session)
        {
            return Unauthorized();
        }

        // A body that is not an object, or whose method is missing or not a string, gets the
        // JSON-RPC code -32600. Its id is echoed when one can be read.
        if (request.ValueKind != JsonValueKind.Object || !request.TryGetProperty("method", out var methodElement) ||
            methodElement.ValueKind != JsonValueKind.String)
        {
            return RpcError(GetId(request), -32600, "Invalid Request");
        }

        object? id = GetId(request);
        string method = methodElement.GetString() ?? "";
        // JSON-RPC notifications carry no id and expect no reply, so they get 204 with no body.
        // notifications/initialized is skipped even if it does carry an id.
        if (method == "notifications/initialized" || !request.TryGetProperty("id", out _))
        {
            return NoContent();
        }

        try
        {
            // initialize advertises only the tools capability. An unknown method gets -32601.
            return method switch
            {
                "initialize" => RpcResult(id, new
                {
                    protocolVersion = "2025-06-18",
                    capabilities = new { tools = new { } },
                    serverInfo = new { name = "LeagueBroadcast Scene", version = "1.0" }
                }),
                "ping" => RpcResult(id, new { }),
                "tools/list" => RpcResult(id, new { tools = GetTools(session) }),
                "tools/call" => RpcResult(id, await CallTool(session, GetParams(request))),
                _ => RpcError(id, -32601, "Method not found")
            };
        }
        catch (Exception ex) when (ex is ArgumentException or JsonException)
        {
            // ArgumentException or JsonException raised while reading tools/call parameters, such
            // as a missing tool name, becomes -32602. Failures inside a tool are caught in
            // CallTool instead, and any other exception escapes this handler.
            return RpcError(id, -32602, ex.Message);
        }
    }

    /// <summary>
    /// The prefix match ignores case and the token is trimmed, so "bearer  abc " yields "abc". A
    /// null return means no prefix or no session for the token.
    /// </summary>
    private ScriptAiMcpSession? Authenticate()
    {
        string authorization = Request.Headers.Authorization.ToString();
        if (!authorization.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
        {
            return null;
        }

        return scriptAi.GetMcpSession(authorization["Bearer ".Length..].Trim());
    }

    /// <summary>
    /// Runs one named tool for the session and always returns a tool result, unless the name itself
    /// is missing or not a string.
    /// </summary>
    private async Task<McpToolResult> CallTool(ScriptAiMcpSession session, JsonElement parameters)
    {
        // Thrown outside the try below, so a missing name reaches Post and becomes a -32602
        // JSON-RPC error rather than a tool error.
        string name = RequireString(parameters, "name");
        // Absent or non-object arguments become an empty object, so each tool reports its own
        // missing field as a tool error.
        var arguments = parameters.TryGetProperty("arguments", out var argumentsElement) && argumentsElement.ValueKind == JsonValueKind.Object
            ? argumentsElement
            : EmptyObject();
        // The flag is checked again here because a client may call a tool that tools/list left
        // out.
        if (!IsEnabled(session, name))
        {
            return McpToolResult.Error($"Tool '{name}' is disabled for this agent run.");
        }

        try
        {
            // The handler's return value is serialized once as text and also kept as structured
            // content. Unknown names throw into the catch below.
            return McpToolResult.Success(name switch
            {
                "get_scene" => await sceneRpc.GetScene(session.SceneName),
                "get_scene_schema" => GetSceneSchema(),
                "get_components" => await GetComponents(session, arguments),
                "list_scripts" => await sceneRpc.ListScriptLibrary(session.SceneName),
                "get_script" => await sceneRpc.GetScriptAsset(session.SceneName, RequireString(arguments, "script_id")),
                "list_assets" => await ListAssets(),
                "get_model_animations" => await sceneRpc.GetModelAnimations(RequireString(arguments, "name")),
                "read_console" => await ReadConsole(session, arguments),
                "create_entity" => await CreateEntity(session, arguments),
                "duplicate_entities" => await DuplicateEntities(session, arguments),
                "delete_entities" => await DeleteEntities(session, arguments),
                "rename_entity" => await RenameEntity(session, arguments),
                "set_component" => await SetComponent(session, arguments),
                "remove_component" => await RemoveComponent(session, arguments),
                "create_script" => await CreateScript(session, arguments),
                "update_script" => await UpdateScript(session, arguments),
                "delete_script" => await DeleteScript(session, arguments),
                "save_scene" => await SaveScene(session),
                _ => throw new ArgumentException($"Unknown tool '{name}'.")
            }, s_jsonOptions);
        }
        catch (Exception ex)
        {
            // Every exception from argument checks or the scene RPC becomes an isError result
            // carrying only its message. The JSON-RPC response is still a success.
            return McpToolResult.Error(ex.Message);
        }
    }

    /// <summary>
    /// An absent kinds property leaves the filter list empty, and that empty list is passed on
    /// unchanged.
    /// </summary>
    private async Task<object> GetComponents(ScriptAiMcpSession session, JsonElement arguments)
    {
        uint entityId = RequireUInt(arguments, "entity_id");
        var kinds = new List<byte>();
        if (arguments.TryGetProperty("kinds", out var kindsElement))
        {
            if (kindsElement.ValueKind != JsonValueKind.Array)
            {
                throw new ArgumentException("'kinds' must be an array of component names.");
            }

            foreach (var kind in kindsElement.EnumerateArray())
            {
                // Each name goes through ToWireKind, so an unknown name aborts the whole call with
                // a tool error.
                kinds.Add(ToWireKind(kind.GetString() ?? ""));
            }
        }

        return await sceneRpc.GetComponents(session.SceneName, entityId, kinds);
    }

    /// <summary>
    /// The three asset lists are fetched one after another, and only their Assets collections are
    /// returned.
    /// </summary>
    private async Task<object> ListAssets()
    {
        var decals = await sceneRpc.ListDecals();
        var fonts = await sceneRpc.ListFonts();
        var models = await sceneRpc.ListModels();
        return new { decals = decals.Assets, fonts = fonts.Assets, models = models.Assets };
    }

    /// <summary>
    /// Static example shapes for the mutation tools. componentKinds matches what ParseComponent
    /// accepts, and edit_state is left out even though ToWireKind knows it. Visibility's visible
    /// and intensity sit at entity level, which is why componentJson lists them separately.
    /// </summary>
    private static object GetSceneSchema() => new
    {
        componentKinds = new[] { "transform", "visibility", "script", "mesh_renderer", "decal_projector", "text_renderer", "stream_source", "sprite_renderer" },
        entity = new
        {
            name = "Entity name",
            visible = true,
            intensity = 1.0,
            transform = new { position = new { x = 0, y = 0, z = 0 }, rotation = new { x = 0, y = 0, z = 0, w = 1 }, scale = new { x = 1, y = 1, z = 1 }, parentId = 0 },
            textRenderer = new { text = "Text", fontAssetId = "Font asset", color = new { r = 255, g = 255, b = 255, a = 255 } },
            decalProjector = new { decalAssetId = "Decal asset", aspectMultiplier = 1.047 },
            meshRenderer = new { modelPath = "Model asset", materialOverrideAssetPath = "Optional decal asset", activeAnimation = "", animationTime = 0, animationSpeed = 1, loop = true, castShadow = true },
            streamSource = new { bindingKey = "", value = "0", resetOnJoin = false },
            spriteRenderer = new { assetId = "Decal asset", tint = new { r = 255, g = 255, b = 255, a = 255 }, width = 1, height = 1, doubleSided = true },
            script = new
            {
                scripts = new[]
                {
                    new { assetId = "Script asset id", name = "Script name", source = "", enabled = true, properties = new Dictionary<string, string>() }
                }
            }
        },
        componentJson = new
        {
            visibility = new { visible = true, intensity = 1.0 },
            otherKinds = "For other kinds, pass the matching object nested under entity above as value."
        }
    };

    private async Task<object> ReadConsole(ScriptAiMcpSession session, JsonElement arguments)
    {
        // A missing or non-int32 limit means 100, and other values are clamped, so 1000 becomes
        // 500 and 0 becomes 1.
        int limit = arguments.TryGetProperty("limit", out var limitElement) && limitElement.TryGetInt32(out int parsed) ? Math.Clamp(parsed, 1, 500) : 100;
        var sceneDetail = await sceneRpc.GetScene(session.SceneName);
        var errors = await sceneRpc.GetScriptErrors();
        // Script errors are fetched without a scene filter. Only those whose ScriptName matches a
        // script in this scene's library are kept, and the hash set makes each check a lookup.
        var scriptNames = sceneDetail.ScriptLibrary.Select(script => script.Name).ToHashSet();
        return new
        {
            logs = consoleStore.Get(sceneDetail.SceneId, limit),
            errors = errors.Errors.Where(error => scriptNames.Contains(error.ScriptName)).ToList()
        };
    }

    private async Task<object> CreateEntity(ScriptAiMcpSession session, JsonElement arguments)
    {
        // The entity object is forwarded as its raw JSON text, so the scene side does all shape
        // validation and default filling.
        var entity = RequireObject(arguments, "entity");
        return await sceneRpc.AddEntities(session.SceneName, entity.GetRawText());
    }

    private async Task<object> DuplicateEntities(ScriptAiMcpSession session, JsonElement arguments)
    {
        return await sceneRpc.DuplicateEntities(session.SceneName, RequireUIntList(arguments, "entity_ids"));
    }

    private async Task<object> DeleteEntities(ScriptAiMcpSession session, JsonElement arguments)
    {
        await sceneRpc.RemoveEntities(session.SceneName, RequireUIntList(arguments, "entity_ids"));
        return new { ok = true };
    }

    private async Task<object> RenameEntity(ScriptAiMcpSession session, JsonElement arguments)
    {
        await sceneRpc.RenameEntity(session.SceneName, RequireUInt(arguments, "entity_id"), RequireString(arguments, "name"));
        return new { ok = true };
    }

    /// <summary>
    /// Builds a FlatSharp SetComponent message and sends it Base64-encoded, because the RPC takes
    /// the component as a string.
    /// </summary>
    private async Task<object> SetComponent(ScriptAiMcpSession session, JsonElement arguments)
    {
        uint entityId = RequireUInt(arguments, "entity_id");
        string kind = RequireString(arguments, "kind");
        var value = RequireObject(arguments, "value");
        var component = ParseComponent(kind, value);
        var request = new NordeTecIPC.LeagueBroadcast.Scene.SetComponent
        {
            EntityId = entityId,
            Component = component
        };
        // GetMaxSize is an upper bound, so the buffer may be larger than the message. Only the
        // first written bytes are encoded on the next lines.
        int maxSize = NordeTecIPC.LeagueBroadcast.Scene.SetComponent.Serializer.GetMaxSize(request);
        byte[] buffer = new byte[maxSize];
        int written = NordeTecIPC.LeagueBroadcast.Scene.SetComponent.Serializer.Write(new SpanWriter(), buffer, request);
        await sceneRpc.SetComponent(session.SceneName, entityId, Convert.ToBase64String(buffer, 0, written));
        return new { ok = true };
    }

    private async Task<object> RemoveComponent(ScriptAiMcpSession session, JsonElement arguments)
    {
        string kind = RequireString(arguments, "kind");
        byte wireKind = ToWireKind(kind);
        // Wire kinds 1 and 2 are transform and visibility, and they are refused before any RPC.
        // Other known kinds, including edit_state (3), go through.
        if (wireKind is 1 or 2)
        {
            throw new ArgumentException("Transform and visibility are required components and cannot be removed.");
        }

        await sceneRpc.RemoveComponent(session.SceneName, RequireUInt(arguments, "entity_id"), wireKind);
        return new { ok = true };
    }

    private async Task<object> CreateScript(ScriptAiMcpSession session, JsonElement arguments)
    {
        return await sceneRpc.CreateScriptAsset(session.SceneName, RequireString(arguments, "name"), RequireString(arguments, "content"));
    }

    /// <summary>
    /// Writes the draft file when the session maps this id to a workspace path. It then updates the
    /// live asset only if WriteScripts is set, and in that case returns the RPC result. With
    /// neither a path nor WriteScripts the call fails.
    /// </summary>
    private async Task<object> UpdateScript(ScriptAiMcpSession session, JsonElement arguments)
    {
        string scriptId = RequireString(arguments, "script_id");
        string name = RequireString(arguments, "name");
        string content = RequireString(arguments, "content");
        bool updated = false;
        if (session.ScriptWorkspacePaths.TryGetValue(scriptId, out string? workspacePath))
        {
            // Only content goes to the file, and the name argument is not recorded there.
            await System.IO.File.WriteAllTextAsync(workspacePath, content);
            updated = true;
        }

        if (session.WriteScripts)
        {
            return await sceneRpc.UpdateScriptAsset(session.SceneName, scriptId, name, content);
        }

        // Reached only without WriteScripts, so a missing workspace path means nothing was
        // changed.
        if (!updated)
        {
            throw new ArgumentException($"Script '{scriptId}' is not available in this review workspace.");
        }

        return new { applied = true, liveSceneUpdated = false };
    }

    private async Task<object> DeleteScript(ScriptAiMcpSession session, JsonElement arguments)
    {
        await sceneRpc.DeleteScriptAsset(session.SceneName, RequireString(arguments, "script_id"));
        return new { ok = true };
    }

    private async Task<object> SaveScene(ScriptAiMcpSession session)
    {
        await sceneRpc.SaveScene(session.SceneName);
        return new { ok = true };
    }

    /// <summary>
    /// Reuses the full entity parser for one component. The value is nested under its camelCase
    /// entity key, the JSON is parsed as an entity record, and the component whose Kind byte
    /// matches is picked.
    /// </summary>
    private static NordeTecIPC.LeagueBroadcast.Entity.Component ParseComponent(string kind, JsonElement value)
    {
        // edit_state is rejected here even though ToWireKind accepts it. Visibility maps to an
        // empty key because its fields are top-level entity fields.
        string propertyName = kind.Trim().ToLowerInvariant() switch
        {
            "transform" => "transform",
            "decal_projector" => "decalProjector",
            "text_renderer" => "textRenderer",
            "mesh_renderer" => "meshRenderer",
            "stream_source" => "streamSource",
            "sprite_renderer" => "spriteRenderer",
            "script" => "script",
            "visibility" => "",
            _ => throw new ArgumentException($"Unknown component kind '{kind}'.")
        };
        // For example, kind "text_renderer" with {"text":"Hi"} becomes
        // {"textRenderer":{"text":"Hi"}}. The default options set no dictionary key policy, so the
        // key is written exactly as given.
        var json = propertyName.Length == 0
            ? value.GetRawText()
            : JsonSerializer.Serialize(new Dictionary<string, JsonElement> { [propertyName] = value }, s_jsonOptions);
        var record = SceneEntityData.ParseToEntityRecord(json);
        byte wireKind = ToWireKind(kind);
        // For text_renderer the match is wire kind 7. If the parsed record has no component of the
        // requested kind, the call fails.
        return record.Components?.FirstOrDefault(component => (byte)component.Kind == wireKind)
            ?? throw new ArgumentException($"The value does not define a '{kind}' component.");
    }

    /// <summary>
    /// Filters the catalog with the same IsEnabled check that CallTool applies.
    /// </summary>
    private static IReadOnlyList<McpToolDefinition> GetTools(ScriptAiMcpSession session) => AllTools.Where(tool => IsEnabled(session, tool.Name)).ToList();

    /// <summary>
    /// update_script depends on the session having workspace paths, not on WriteScripts.
    /// UpdateScript can still write the live scene when both are present.
    /// </summary>
    private static bool IsEnabled(ScriptAiMcpSession session, string name) => name switch
    {
        "get_scene" or "get_scene_schema" or "get_components" or "list_scripts" or "get_script" => session.ReadScene,
        "list_assets" or "get_model_animations" => session.ReadAssets,
        "read_console" => session.ReadConsole,
        "create_entity" or "rename_entity" or "duplicate_entities" or "delete_entities" => session.WriteEntities,
        "set_component" or "remove_component" => session.WriteComponents,
        "update_script" => session.ScriptWorkspacePaths.Count > 0,
        "create_script" or "delete_script" => session.WriteScripts,
        "save_scene" => session.SaveScene,
        _ => false
    };

    /// <summary>
    /// Trims and lowercases the name, so " Mesh_Renderer " gives 5. These bytes must match the
    /// component Kind values compared in ParseComponent.
    /// </summary>
    private static byte ToWireKind(string value) => value.Trim().ToLowerInvariant() switch
    {
        "transform" => 1,
        "visibility" => 2,
        "edit_state" => 3,
        "script" => 4,
        "mesh_renderer" => 5,
        "decal_projector" => 6,
        "text_renderer" => 7,
        "stream_source" => 8,
        "sprite_renderer" => 9,
        _ => throw new ArgumentException($"Unknown component kind '{value}'.")
    };

    /// <summary>
    /// Params that are missing or not an object are treated as {}.
    /// </summary>
    private static JsonElement GetParams(JsonElement request) =>
        request.TryGetProperty("params", out var value) && value.ValueKind == JsonValueKind.Object ? value : EmptyObject();

    private static JsonElement EmptyObject()
    {
        // The cloned root outlives the disposed document, and each call returns a fresh element.
        using var document = JsonDocument.Parse("{}");
        return document.RootElement.Clone();
    }

    /// <summary>
    /// Whitespace-only strings are rejected, but an accepted value is returned untrimmed.
    /// </summary>
    private static string RequireString(JsonElement value, string property)
    {
        if (!value.TryGetProperty(property, out var element) || element.ValueKind != JsonValueKind.String || string.IsNullOrWhiteSpace(element.GetString()))
        {
            throw new ArgumentException($"'{property}' must be a non-empty string.");
        }

        return element.GetString()!;
    }

    /// <summary>
    /// Negative, fractional or out-of-range numbers fail TryGetUInt32 and raise the argument error.
    /// </summary>
    private static uint RequireUInt(JsonElement value, string property)
    {
        if (!value.TryGetProperty(property, out var element) || !element.TryGetUInt32(out uint parsed))
        {
            throw new ArgumentException($"'{property}' must be an unsigned integer.");
        }

        return parsed;
    }

    /// <summary>
    /// An empty array is accepted and gives an empty list. Duplicates are kept and order is
    /// preserved.
    /// </summary>
    private static List<uint> RequireUIntList(JsonElement value, string property)
    {
        if (!value.TryGetProperty(property, out var array) || array.ValueKind != JsonValueKind.Array)
        {
            throw new ArgumentException($"'{property}' must be an array of unsigned integers.");
        }

        var result = new List<uint>();
        foreach (var item in array.EnumerateArray())
        {
            if (!item.TryGetUInt32(out uint parsed))
            {
                throw new ArgumentException($"'{property}' must contain only unsigned integers.");
            }

            result.Add(parsed);
        }

        return result;
    }

    /// <summary>
    /// The element returned still belongs to the caller's document and is only valid while that
    /// document lives.
    /// </summary>
    private static JsonElement RequireObject(JsonElement value, string property)
    {
        if (!value.TryGetProperty(property, out var element) || element.ValueKind != JsonValueKind.Object)
        {
            throw new ArgumentException($"'{property}' must be an object.");
        }

        return element;
    }

    /// <summary>
    /// The request id is echoed exactly as received, whether number, string or null.
    /// </summary>
    private IActionResult RpcResult(object? id, object result) => new JsonResult(new { jsonrpc = "2.0", id, result }, s_jsonOptions);

    private IActionResult RpcError(object? id, int code, string message) => new JsonResult(new
    {
        jsonrpc = "2.0",
        id,
        error = new { code, message }
    }, s_jsonOptions);

    /// <summary>
    /// The id is cloned so it stays readable after the request document is gone. A missing id
    /// yields null.
    /// </summary>
    private static object? GetId(JsonElement request) => request.ValueKind == JsonValueKind.Object && request.TryGetProperty("id", out var value)
        ? value.Clone()
        : null;

    /// <summary>
    /// The idempotent hint is the opposite of destructive, so read-only and plain write tools are
    /// marked idempotent.
    /// </summary>
    private static McpToolDefinition Tool(string name, string description, object inputSchema, bool readOnly = false, bool destructive = false) =>
        new(name, description, inputSchema, new McpToolAnnotations(readOnly, destructive, !destructive));

    /// <summary>
    /// Tools with no arguments declare an object schema that allows no properties.
    /// </summary>
    private static object EmptySchema() => new { type = "object", additionalProperties = false };

    private static object ObjectSchema(object properties, string[]? required = null) =>
        new { type = "object", properties, required, additionalProperties = false };

    private static object String() => new { type = "string" };
    private static object Object() => new { type = "object" };
    private static object Integer(int? minimum = null, int? maximum = null) => new { type = "integer", minimum, maximum };
    private static object StringArray() => new { type = "array", items = String() };
    private static object IntegerArray() => new { type = "array", items = Integer() };

    /// <summary>
    /// With camelCase naming these serialize as name, description, inputSchema and annotations, and
    /// the hints as readOnlyHint, destructiveHint and idempotentHint.
    /// </summary>
    private sealed record McpToolDefinition(string Name, string Description, object InputSchema, McpToolAnnotations Annotations);
    private sealed record McpToolAnnotations(bool ReadOnlyHint, bool DestructiveHint, bool IdempotentHint);
    /// <summary>
    /// The tool result shape: text content blocks, optional structured content, and an error flag.
    /// </summary>
    private sealed class McpToolResult
    {
        public required IList<McpTextContent> Content { get; init; }
        public object? StructuredContent { get; init; }
        public bool IsError { get; init; }

        /// <summary>
        /// The value appears twice, as JSON text for text-only clients and as structuredContent.
        /// isError is written as false.
        /// </summary>
        public static McpToolResult Success(object value, JsonSerializerOptions options) => new()
        {
            Content = [new(JsonSerializer.Serialize(value, options))],
            StructuredContent = value
        };

        /// <summary>
        /// Error results carry just the message. structuredContent is null and so is omitted.
        /// </summary>
        public static McpToolResult Error(string message) => new()
        {
            Content = [new(message)],
            IsError = true
        };
    }

    /// <summary>
    /// A text content block. Type is fixed to "text" and is serialized beside the text.
    /// </summary>
    private sealed record McpTextContent(string Text)
    {
        public string Type { get; } = "text";
    }
}
