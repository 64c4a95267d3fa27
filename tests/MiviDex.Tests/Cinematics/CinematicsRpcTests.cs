using Microsoft.Extensions.DependencyInjection;
using MiviDex.Rpc;
using MiviDex.Web.Rpc;

namespace MiviDex.Tests.Cinematics;

public class CinematicsRpcTests
{
    [Fact]
    public async Task A_cinematic_is_created_listed_and_deleted_through_the_rpc_and_survives_a_restart_in_sqlite()
    {
        string id;
        using (var services = CinematicsTestHost.Build())
        {
            var rpc = services.GetRequiredService<ICinematicsRpc>();
            // Surrounding whitespace is trimmed from the name.
            var created = await rpc.CreateCinematic("  Baron intro ");
            id = created.Id!;
            Assert.Equal("Baron intro", created.Name);
            // A duplicate gets a new id, and it is listed under its own name.
            var copy = await rpc.DuplicateCinematic(id, "Baron outro");
            Assert.NotEqual(id, copy.Id);
            Assert.Contains((await rpc.ListCinematics()).Cinematics!, c => c.Id == copy.Id && c.Name == "Baron outro");
            await rpc.DeleteCinematic(copy.Id!);
            // Deleting an id that is already gone throws rather than succeeding silently.
            await Assert.ThrowsAsync<RpcException>(() => rpc.DeleteCinematic(copy.Id!));
        }

        // A new program run reads the same database file.
        using (var services = CinematicsTestHost.Build())
        {
            var rpc = services.GetRequiredService<ICinematicsRpc>();
            var listed = (await rpc.ListCinematics()).Cinematics!;
            // The first cinematic survives the rebuild; the copy deleted earlier does not come
            // back.
            Assert.Contains(listed, c => c.Id == id && c.Name == "Baron intro");
            Assert.DoesNotContain(listed, c => c.Name == "Baron outro");
            await rpc.DeleteCinematic(id);
            Assert.DoesNotContain((await rpc.ListCinematics()).Cinematics!, c => c.Id == id);
        }
    }

    [Fact]
    public async Task Camera_sequences_are_saved_listed_renamed_and_deleted_by_name_without_regard_to_case()
    {
        using var services = CinematicsTestHost.Build();
        var rpc = services.GetRequiredService<ICinematicsRpc>();
        // Earliest key 12, latest 20, so StartTime is 12 and Duration is 8. The fieldOfView key at
        // 14 lies inside that span. Tracks keep their JSON order.
        const string json = """{"cameraPosition":[{"time":12,"value":{"x":1,"y":2,"z":3}},{"time":20,"value":{"x":4,"y":5,"z":6}}],"fieldOfView":[{"time":14,"value":40}]}""";

        // 90 becomes the skybox rotation, which the rename below keeps.
        var imported = await rpc.ImportSequence("Drake fly-in", json, 90f, 2f);
        Assert.Equal(12f, imported.StartTime);
        Assert.Equal(8f, imported.Duration);
        Assert.Equal(["cameraPosition", "fieldOfView"], imported.Tracks.Select(t => t.Name));
        // Importing onto an existing name fails even in another case.
        await Assert.ThrowsAsync<RpcException>(() => rpc.ImportSequence("drake FLY-IN", json, 0f, 0f));
        // A name containing "../" is refused.
        await Assert.ThrowsAsync<RpcException>(() => rpc.CreateSequence("../escape"));

        var renamed = await rpc.RenameSequence("Drake fly-in", "Drake opener");
        Assert.Equal(90f, renamed.SkyboxRotation);
        var names = (await rpc.ListSequences()).Sequences.Select(s => s.Name).ToList();
        Assert.Contains("Drake opener", names);
        Assert.DoesNotContain("Drake fly-in", names);
        // Lookup by name ignores case, so "drake opener" finds "Drake opener".
        Assert.Contains("\"fieldOfView\"", (await rpc.GetSequence("drake opener")).SequenceJson);

        await rpc.DeleteSequence("Drake opener");
        await Assert.ThrowsAsync<RpcException>(() => rpc.GetSequence("Drake opener"));
    }
}
