using System.Text.Json;
using NordeTecIPC.LeagueBroadcast.Common;
using NordeTecIPC.LeagueBroadcast.Entity;

namespace MiviDex.Common.Api.Scene.Events;

/// <summary>
/// Reads the scene editor's entity JSON (name, visible, intensity and one object per component:
/// transform, textRenderer, decalProjector, meshRenderer, streamSource, spriteRenderer, script) into
/// an entity record. Keys that are absent keep the component's defaults; a component whose key is
/// absent is not created.
/// </summary>
public static class SceneEntityData
{
    /// <summary>
    /// Malformed JSON throws JsonException and a non-object throws ArgumentException. The scene
    /// controller answers 400 for both.
    /// </summary>
    public static EntityRecord ParseToEntityRecord(string json)
    {
        using var document = JsonDocument.Parse(json);
        var root = document.RootElement;
        if (root.ValueKind != JsonValueKind.Object)
            throw new ArgumentException("Entity data must be a JSON object.");

        // Components are added in a fixed order: transform, visibility, script, mesh, decal, text,
        // stream, sprite.
        var components = new List<Component>();
        if (Get(root, "transform") is { } transform)
        {
            // A parentId that is 0, negative or not a 32-bit unsigned number means no parent
            // (null).
            components.Add(new Component(new ComponentTransform
            {
                Position = ReadVector(Get(transform, "position"), 0f),
                Rotation = ReadQuaternion(Get(transform, "rotation")),
                Scale = ReadVector(Get(transform, "scale"), 1f),
                ParentId = Get(transform, "parentId") is { } parent && parent.TryGetUInt32(out uint parentId) && parentId != 0 ? parentId : null
            }));
        }

        // Visibility is created when either key is present. The missing one defaults to visible
        // true or opacity 1.
        if (Get(root, "visible") is not null || Get(root, "intensity") is not null)
        {
            components.Add(new Component(new ComponentVisibility
            {
                Visible = Bool(root, "visible", true),
                Opacity = Float(root, "intensity", 1f)
            }));
        }

        if (Get(root, "script") is { } script)
        {
            var entries = new List<ScriptEntry>();
            // A missing or non-array "scripts" still yields a script component with no entries.
            if (Get(script, "scripts") is { ValueKind: JsonValueKind.Array } scripts)
            {
                foreach (var item in scripts.EnumerateArray())
                {
                    // String property values are stored as text and others as raw JSON, e.g. 5
                    // gives "5". A repeated property name throws ArgumentException.
                    entries.Add(new ScriptEntry
                    {
                        ScriptId = NullIfEmpty(String(item, "assetId", "")),
                        Name = String(item, "name", ""),
                        Content = NullIfEmpty(String(item, "source", "")),
                        Enabled = Bool(item, "enabled", true),
                        Properties = Get(item, "properties") is { ValueKind: JsonValueKind.Object } properties
                            ? properties.EnumerateObject().ToDictionary(p => p.Name, p => p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString()! : p.Value.GetRawText())
                            : new()
                    });
                }
            }

            components.Add(new Component(new ComponentScript { Scripts = entries }));
        }

        if (Get(root, "meshRenderer") is { } mesh)
        {
            // Empty asset, texture and animation strings are stored as null, not "".
            components.Add(new Component(new ComponentMeshRenderer
            {
                ModelAsset = NullIfEmpty(String(mesh, "modelPath", "")),
                TextureAsset = NullIfEmpty(String(mesh, "materialOverrideAssetPath", "")),
                AnimationName = NullIfEmpty(String(mesh, "activeAnimation", "")),
                AnimationTime = Float(mesh, "animationTime", 0f),
                AnimationSpeed = Float(mesh, "animationSpeed", 1f),
                AnimationLoop = Bool(mesh, "loop", true),
                CastShadow = Bool(mesh, "castShadow", true)
            }));
        }

        if (Get(root, "decalProjector") is { } decal)
        {
            components.Add(new Component(new ComponentDecalProjector
            {
                TextureAsset = NullIfEmpty(String(decal, "decalAssetId", "")),
                AspectMultiplier = Float(decal, "aspectMultiplier", 1f)
            }));
        }

        if (Get(root, "textRenderer") is { } text)
        {
            // Every missing or non-integer channel is 255, so a missing color is opaque white.
            var color = ReadColor(Get(text, "color"));
            components.Add(new Component(new ComponentTextRenderer
            {
                Text = String(text, "text", ""),
                FontName = String(text, "fontAssetId", ""),
                ColorR = color.R,
                ColorG = color.G,
                ColorB = color.B,
                ColorA = color.A
            }));
        }

        if (Get(root, "streamSource") is { } stream)
        {
            components.Add(new Component(new ComponentStreamSource
            {
                BindingKey = String(stream, "bindingKey", ""),
                Value = String(stream, "value", ""),
                ResetOnJoin = Bool(stream, "resetOnJoin", false)
            }));
        }

        if (Get(root, "spriteRenderer") is { } sprite)
        {
            var tint = ReadColor(Get(sprite, "tint"));
            components.Add(new Component(new ComponentSpriteRenderer
            {
                TextureAsset = NullIfEmpty(String(sprite, "assetId", "")),
                TintR = tint.R,
                TintG = tint.G,
                TintB = tint.B,
                TintA = tint.A,
                Width = Float(sprite, "width", 1f),
                Height = Float(sprite, "height", 1f),
                DoubleSided = Bool(sprite, "doubleSided", true)
            }));
        }

        // An entity with no name, or a null one, is named "Entity".
        return new EntityRecord { Name = String(root, "name", "Entity"), Components = components };
    }

    /// <summary>
    /// Reads one component from its editor JSON: for visibility the object holding visible and
    /// intensity, for the other kinds the object that the entity JSON nests under the kind's key.
    /// </summary>
    public static Component ParseComponent(ComponentKind kind, string json)
    {
        // Visibility has no key because its fields sit on the entity root, so its JSON is parsed
        // as the root itself.
        string key = kind switch
        {
            ComponentKind.Transform => "transform",
            ComponentKind.Visibility => "",
            ComponentKind.Script => "script",
            ComponentKind.MeshRenderer => "meshRenderer",
            ComponentKind.DecalProjector => "decalProjector",
            ComponentKind.TextRenderer => "textRenderer",
            ComponentKind.StreamSource => "streamSource",
            ComponentKind.SpriteRenderer => "spriteRenderer",
            _ => throw new ArgumentException($"Component kind '{kind}' cannot be set from JSON.")
        };
        // For example, {"text":"Hi"} for TextRenderer is parsed as {"textRenderer":{"text":"Hi"}}.
        var record = ParseToEntityRecord(key.Length == 0 ? json : $"{{\"{key}\":{json}}}");
        // This matching relies on ComponentKind and Component.ItemKind sharing numeric values. A
        // JSON null body yields no component and throws.
        return (record.Components ?? []).FirstOrDefault(c => (byte)c.Kind == (byte)kind) is { Kind: not Component.ItemKind.NONE } component
            ? component
            : throw new ArgumentException($"The value does not define a '{kind}' component.");
    }

    /// <summary>
    /// A JSON null counts as absent, and a non-object element has no properties.
    /// </summary>
    private static JsonElement? Get(JsonElement element, string name) =>
        element.ValueKind == JsonValueKind.Object && element.TryGetProperty(name, out var value) && value.ValueKind != JsonValueKind.Null ? value : null;

    /// <summary>
    /// Non-string values come back as raw JSON text, e.g. 42 gives "42" and true gives "true".
    /// </summary>
    private static string String(JsonElement element, string name, string fallback) =>
        Get(element, name) is { ValueKind: JsonValueKind.String } value ? value.GetString()! : Get(element, name)?.GetRawText() ?? fallback;

    /// <summary>
    /// Non-number values such as "1.5" as a string fall back.
    /// </summary>
    private static float Float(JsonElement element, string name, float fallback) =>
        Get(element, name) is { ValueKind: JsonValueKind.Number } value ? value.GetSingle() : fallback;

    /// <summary>
    /// Only JSON true and false count, so the string "true" falls back.
    /// </summary>
    private static bool Bool(JsonElement element, string name, bool fallback) =>
        Get(element, name) is { ValueKind: JsonValueKind.True or JsonValueKind.False } value ? value.GetBoolean() : fallback;

    private static string? NullIfEmpty(string value) => value.Length == 0 ? null : value;

    /// <summary>
    /// Missing axes take the same fallback, e.g. a scale of {"x":2} gives (2,1,1).
    /// </summary>
    private static Vector3 ReadVector(JsonElement? element, float fallback) => element is { } v
        ? new Vector3 { X = Float(v, "x", fallback), Y = Float(v, "y", fallback), Z = Float(v, "z", fallback) }
        : new Vector3 { X = fallback, Y = fallback, Z = fallback };

    private static Quaternion ReadQuaternion(JsonElement? element) => element is { } q
        ? new Quaternion { X = Float(q, "x", 0f), Y = Float(q, "y", 0f), Z = Float(q, "z", 0f), W = Float(q, "w", 1f) }
        : new Quaternion();

    private static (byte R, byte G, byte B, byte A) ReadColor(JsonElement? element)
    {
        // Values are clamped, so 300 gives 255 and -5 gives 0. A fraction such as 0.5 fails
        // TryGetInt32 and gives 255.
        byte Channel(string name) => element is { } c && Get(c, name) is { ValueKind: JsonValueKind.Number } v && v.TryGetInt32(out int i) ? (byte)Math.Clamp(i, 0, 255) : (byte)255;
        return (Channel("r"), Channel("g"), Channel("b"), Channel("a"));
    }
}
