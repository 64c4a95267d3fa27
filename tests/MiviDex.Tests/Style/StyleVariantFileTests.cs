using System.Reflection;
using System.Text.Json;
using MiviDex.Common.Config;
using MiviDex.Common.Style;
using MiviDex.Common.Style.Attributes;
using MiviDex.Common.Style.Shared;
using MiviDex.Tests.Config;
using MiviDex.Web.Config.Style.Ingame.IngameTypes;

namespace MiviDex.Tests.Style;

public class StyleVariantFileTests
{
    private static string FilePath(string name) => Path.Combine(TestDataFolder.Path, "StyleVariants", name + ".json");

    [Fact]
    public void Changed_variant_keeps_its_values_through_the_file()
    {
        var variant = new KillFeedV2();
        variant.Entry.Node.Visible = false;
        variant.Container.Sizing.Width = "21vw";
        variant.Container.Background.Color = new ColorStyleV2("#123456");
        var path = FilePath("KillFeedV2");

        ConfigUtils.WriteConfigFile(variant, path);
        var loaded = (KillFeedV2)ConfigUtils.ReadConfigFile(typeof(KillFeedV2), path)!;

        Assert.False(loaded.Entry.Node.Visible);
        Assert.Equal("21vw", loaded.Container.Sizing.Width);
        Assert.Equal("#123456", loaded.Container.Background.Color.Color);
        Assert.Contains("\"_node\"", File.ReadAllText(path));
    }

    /// <summary>
    /// Every variant class the editor lists is written with its defaults and read back; the file
    /// read back writes the same JSON, so no value is lost or fails to bind on the way.
    /// </summary>
    [Fact]
    public void Every_style_variant_reads_back_what_it_wrote()
    {
        var variants = typeof(KillFeedV2).Assembly.GetTypes()
            .Where(t => typeof(IStyleVariant).IsAssignableFrom(t) && !t.IsAbstract
                        && t.GetCustomAttribute<StyleVariantAttribute>() != null && t.GetConstructor(Type.EmptyTypes) != null)
            .ToList();
        Assert.True(variants.Count > 50);

        var failures = new List<string>();
        foreach (var type in variants)
        {
            try
            {
                var variant = (IStyleVariant)Activator.CreateInstance(type)!;
                var path = FilePath(type.FullName!);
                ConfigUtils.WriteConfigFile(variant, path);
                var loaded = ConfigUtils.ReadConfigFile(type, path)!;
                var written = JsonSerializer.Serialize(variant, type, ConfigUtils.SerializerOptions);
                var reread = JsonSerializer.Serialize(loaded, type, ConfigUtils.SerializerOptions);
                if (written != reread)
                    failures.Add(type.Name + ": values differ");
                // The editor reads each node's metadata under "_node".
                if (written.Contains("\"node\":"))
                    failures.Add(type.Name + ": node metadata is not under \"_node\"");
                // A box placed at left 50% is centred by moving it back half its width.
                using (var document = JsonDocument.Parse(written))
                    if (PushedRightFromTheMiddle(document.RootElement))
                        failures.Add(type.Name + ": a box at left 50% is pushed right instead of centred");
            }
            catch (Exception e)
            {
                failures.Add(type.Name + ": " + e.GetBaseException().Message);
            }
        }

        Assert.True(failures.Count == 0, string.Join("\n", failures));
    }

    private static bool PushedRightFromTheMiddle(JsonElement element) => element.ValueKind switch
    {
        JsonValueKind.Object => element.TryGetProperty("left", out var left) && left.ToString() == "50%"
                                && element.TryGetProperty("translateX", out var shift) && shift.ToString() == "50%"
                                || element.EnumerateObject().Any(property => PushedRightFromTheMiddle(property.Value)),
        JsonValueKind.Array => element.EnumerateArray().Any(PushedRightFromTheMiddle),
        _ => false,
    };
}
