using Farsight;
using Microsoft.Extensions.DependencyInjection;
using MiviDex.Rpc;
using MiviDex.Web.Rpc;
using NordeTecIPC.LeagueBroadcast.Cinematics;

namespace MiviDex.Tests.Cinematics;

public class CinematicPlaybackTests
{
    [Fact]
    public async Task Playback_needs_the_game_completes_at_the_last_key_and_auto_stop_decides_whether_it_stops()
    {
        using var services = CinematicsTestHost.Build();
        var rpc = services.GetRequiredService<CinematicsRpcImpl>();
        var cinematic = await rpc.CreateCinematic("Timed");
        var prop = await rpc.AddLogoBillboard(CinematicsTestHost.Request(new AddLogoBillboardRequest { CinematicId = cinematic.Id!, Source = "logo.png" }));
        // Keys at 0 s and 8 s give the 8 s duration asserted after Go. Reaching 8 s is the last
        // key, so it counts as completion.
        await rpc.SetTrack(CinematicsTestHost.Request(new SetTrackRequest
        {
            CinematicId = cinematic.Id!,
            PropId = prop.Id!,
            Track = new CinematicTrack { Kind = TrackKind.Opacity, Keys = [new() { Time = 0f }, new() { Time = 8f, FloatValue = 1f }] },
        }));
        try
        {
            // Without the game the cinematic stays armed.
            await Assert.ThrowsAsync<RpcException>(() => rpc.Play(cinematic.Id!));
            // The failed Play leaves the cinematic armed rather than dropping it.
            Assert.True((await rpc.GetPlaybackStatus()).Armed);

            LeagueConnector.Connect();
            await rpc.Go();
            Assert.Equal(8f, (await rpc.GetPlaybackStatus()).Duration);

            await rpc.SetAutoStopOnComplete(false);
            // With auto-stop off, reaching the last key marks the playback Completed but keeps it.
            await rpc.Seek(2f);
            await rpc.Seek(8f);
            Assert.True((await rpc.GetPlaybackStatus()).Completed);
            // Back inside the span (past the guard band) it plays again.
            await rpc.Seek(7f);
            Assert.True((await rpc.GetPlaybackStatus()).Playing);

            await rpc.SetAutoStopOnComplete(true);
            // With auto-stop on, seeking past the end (9 s) stops and disarms it. A later Seek
            // then has nothing to act on and throws.
            await rpc.Seek(9f);
            var stopped = await rpc.GetPlaybackStatus();
            Assert.False(stopped.Playing || stopped.Completed || stopped.Armed);
            await Assert.ThrowsAsync<RpcException>(() => rpc.Seek(1f));
        }
        finally
        {
            LeagueConnector.Disconnect();
            await rpc.Stop();
            await rpc.DeleteCinematic(cinematic.Id!);
        }
    }
}
