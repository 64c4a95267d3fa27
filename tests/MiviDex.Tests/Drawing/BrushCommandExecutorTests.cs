using Farsight;
using Microsoft.Extensions.Logging.Abstractions;
using MiviDex.Common.Config;
using MiviDex.GameLib.Ingame;
using MiviDex.Rpc.Contracts;
using MiviDex.Tests.Ingame;
using MiviDex.Web.Services;

namespace MiviDex.Tests.Drawing;

/// <summary>
/// Tests in the same collection never run in parallel, so only one test at a time drives the static
/// LeagueConnector.
/// </summary>
[Collection(LeagueConnectorCollection.Name)]
public class BrushCommandExecutorTests
{
    [Fact]
    public async Task Remote_brush_commands_reach_the_game_and_unknown_ones_are_refused()
    {
        var executor = new BrushCommandExecutor(new TelestratorDefaultsGate(), ConfigUtils.LoadConfig<TelestratorConfig>(),
            ConfigUtils.LoadConfig<BrushPresetsConfig>(), [], [], NullLoggerFactory.Instance);
        // The connector is static; the finally block disconnects so later tests start from a
        // disconnected game.
        LeagueConnector.Connect();
        try
        {
            Assert.True((await executor.ExecuteAsync(new BrushCommandDto { CommandType = "set_thickness", IntValue = 9 })).Ok);
            Assert.True((await executor.ExecuteAsync(new BrushCommandDto { CommandType = "set_line_style", IntValue = 1 })).Ok);
            Assert.Equal(9f, (await executor.GetPropertiesAsync()).Width);
            // Line style 1 reads back as "Dashed".
            Assert.Equal("Dashed", executor.LineStyle);

            // A colour name, an unknown preset id and an unknown command type each return Ok false
            // rather than throwing.
            Assert.False((await executor.ExecuteAsync(new BrushCommandDto { CommandType = "set_color", StringValue = "red" })).Ok);
            Assert.False((await executor.ExecuteAsync(new BrushCommandDto { CommandType = "apply_preset", StringValue = "missing" })).Ok);
            Assert.False((await executor.ExecuteAsync(new BrushCommandDto { CommandType = "explode" })).Ok);
        }
        finally
        {
            LeagueConnector.Disconnect();
        }
    }
}
