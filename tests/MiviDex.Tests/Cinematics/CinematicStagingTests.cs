using Farsight.BBObject;
using Microsoft.Extensions.DependencyInjection;
using MiviDex.Common.Config;
using MiviDex.Common.Hotkey;
using MiviDex.Web.Rpc;
using MiviDex.Web.Services;
using NordeTecIPC.LeagueBroadcast.Cinematics;
using NordeTecIPC.LeagueBroadcast.Entity;
using IpcQuaternion = NordeTecIPC.LeagueBroadcast.Common.Quaternion;
using IpcVector3 = NordeTecIPC.LeagueBroadcast.Common.Vector3;

namespace MiviDex.Tests.Cinematics;

public class CinematicStagingTests
{
    [Fact]
    public async Task The_staging_hotkey_poses_the_selected_cinematics_props_in_their_scene_and_a_gizmo_drag_keys_the_prop()
    {
        using var services = CinematicsTestHost.Build();
        var rpc = services.GetRequiredService<CinematicsRpcImpl>();
        var cinematic = await rpc.CreateCinematic("Staged");
        var prop = await rpc.AddBoundText(CinematicsTestHost.Request(new AddBoundTextRequest { CinematicId = cinematic.Id!, Text = "team.blue.name" }));
        // Keys are given out of time order (10, then 0). At staging time 5, halfway between X 0
        // and X 10, the prop sits at X 5.
        await rpc.SetTrack(CinematicsTestHost.Request(new SetTrackRequest
        {
            CinematicId = cinematic.Id!,
            PropId = prop.Id!,
            Track = new CinematicTrack { Kind = TrackKind.Translation, Keys = [new() { Time = 10f, X = 10f }, new() { Time = 0f }] },
        }));
        // The scene and entity names are what tie them to this cinematic and its prop; the staging
        // below depends on that match.
        var scene = await services.GetRequiredService<SceneManager>().CreateSceneAsync("Stage " + cinematic.Id);
        var entity = scene.AddEntity($"cinematic_{prop.Id}", []);

        services.GetRequiredService<CinematicHotkeyConfig>().SetSelectedCinematic(cinematic.Id);
        var gizmoConfig = services.GetRequiredService<GizmoHotkeyConfig>();
        // HotkeyCode "KeyT" is the code the key presses below send.
        gizmoConfig.Hotkeys = [new GizmoHotkeyBinding { Hotkey = "T", HotkeyCode = "KeyT", Action = GizmoHotkeyAction.ToggleStaging }];
        var presence = services.GetRequiredService<CinematicEditorPresence>();
        var source = new GizmoHotkeySource(gizmoConfig, presence);
        var handler = services.GetRequiredService<GizmoHotkeyHandler>();
        await handler.StartAsync(CancellationToken.None);
        try
        {
            // The gizmo keys are not taken while no editor is open.
            Assert.False(source.IsEnabled);
            // Entering the editor is what enables the gizmo source.
            presence.Enter();
            Assert.True(source.HandleKeyDown(new KeyWithModifiers("KeyT")));
            Assert.True(rpc.IsPropStagingActive);
            Assert.True(scene.IsEditMode);

            await rpc.SetStagingTime(5f);
            // Compared to 3 decimal places.
            Assert.Equal(5f, Transform(scene, entity.Id).Position.X, 3);

            // A drag on the gizmo keys the prop at the staged time and stores it.
            await scene.SetComponentAsync(entity.Id, new Component(new ComponentTransform
            {
                Position = new IpcVector3 { X = 5f, Y = 3f },
                Rotation = new IpcQuaternion { W = 1f },
                Scale = new IpcVector3 { X = 1f, Y = 1f, Z = 1f },
            }));
            // The drag is turned into a keyframe asynchronously. The loop polls every 20 ms for up
            // to 5 s until a key at time 5 appears.
            var deadline = DateTime.UtcNow.AddSeconds(5);
            CinematicKeyframe? key = null;
            while (key is null && DateTime.UtcNow < deadline)
            {
                await Task.Delay(20);
                key = (await rpc.GetCinematic(cinematic.Id!)).Props!.Single().Tracks!
                    .Single(t => t.Kind == TrackKind.Translation).Keys!.FirstOrDefault(k => k.Time == 5f);
            }
            Assert.NotNull(key);
            // Y comes from the dragged position (3), keyed at the staged time 5.
            Assert.Equal(3f, key.Y);

            Assert.True(source.HandleKeyDown(new KeyWithModifiers("KeyT")));
            Assert.False(rpc.IsPropStagingActive);
            // The prop's animation takes over again.
            Assert.Contains(scene.GetEntity(entity.Id)!.Components!, c => c.Kind == Component.ItemKind.Script);
        }
        finally
        {
            // Left in finally so the editor presence does not stay entered for later tests.
            presence.Leave();
            await handler.StopAsync(CancellationToken.None);
            services.GetRequiredService<CinematicHotkeyConfig>().SetSelectedCinematic(null);
            await rpc.DeleteCinematic(cinematic.Id!);
        }
    }

    private static ComponentTransform Transform(Farsight.BBObject.Scene scene, ulong entityId) =>
        scene.GetEntity(entityId)!.Components!.Single(c => c.Kind == Component.ItemKind.Transform).Transform!;
}
