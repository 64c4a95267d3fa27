using Farsight;
using Microsoft.AspNetCore.Mvc;
using MiviDex.Common.Config;
using MiviDex.Tests.Ingame;
using MiviDex.Web.Controllers;
using NordeTecIPC.LeagueBroadcast.Common;

namespace MiviDex.Tests.Drawing;

[Collection(LeagueConnectorCollection.Name)]
public class BrushPresetsTests
{
    [Fact]
    public async Task Preset_is_saved_updated_applied_to_the_game_and_deleted()
    {
        var controller = new BrushPresetsController(ConfigUtils.LoadConfig<BrushPresetsConfig>());

        // A name of only whitespace is refused.
        Assert.IsType<BadRequestObjectResult>(controller.SavePreset(new BrushPreset { Name = "  " }));
        // The controller assigns its own id and drops the "mine" sent in the body.
        var created = (BrushPreset)Assert.IsType<CreatedResult>(controller.SavePreset(new BrushPreset { Id = "mine", Name = "Red", Color = "#FF0000" })).Value!;
        Assert.NotEqual("mine", created.Id);

        // The preset stays under the route id; the body's "other" id does not move it.
        Assert.IsType<OkResult>(controller.UpdatePreset(created.Id, new BrushPreset { Id = "other", Name = "Red arrow", Color = "#FF000080", Width = 6f, EndTip = "Arrow" }));
        Assert.IsType<NotFoundResult>(controller.UpdatePreset("missing", new BrushPreset { Name = "x" }));
        // Reloading the config shows the update was written to disk and is not only held in
        // memory.
        var stored = Assert.Single(ConfigUtils.LoadConfig<BrushPresetsConfig>().Presets, p => p.Id == created.Id);
        Assert.Equal(("Red arrow", 6f), (stored.Name, stored.Width));

        LeagueConnector.Connect();
        try
        {
            Assert.IsType<OkResult>(await controller.ApplyPreset(created.Id));
            var properties = (await LeagueDrawingConnector.GetCurrentStrokePropertiesAsync())!;
            // "#FF000080" is read with alpha last: R is 0xFF and A is 0x80.
            Assert.Equal((byte)255, properties.Color!.R);
            Assert.Equal((byte)0x80, properties.Color.A);
            Assert.Equal(6f, properties.Width);
            Assert.Equal(StrokeTipStyle.Arrow, properties.EndStyle);
            // Values the preset leaves null stay as the tool has them.
            Assert.Equal(StrokeTipStyle.None, properties.StartStyle);
        }
        finally
        {
            LeagueConnector.Disconnect();
        }

        Assert.IsType<NotFoundResult>(await controller.ApplyPreset("missing"));
        Assert.IsType<OkResult>(controller.DeletePreset(created.Id));
        // Deleting twice: the second call finds nothing and answers NotFound.
        Assert.IsType<NotFoundResult>(controller.DeletePreset(created.Id));
        Assert.DoesNotContain(ConfigUtils.LoadConfig<BrushPresetsConfig>().Presets, p => p.Id == created.Id);
    }
}
