/*
 * Defines argument holders for hosted-season, hosted-team and room RPC methods, and two
 * dispatchers that send named calls to an implementation. Each argument class has a private
 * serializer. Serialize creates a FlatBufferWriter, fills it through WriteFields and closes it
 * with Finish, while Deserialize rebuilds the object by reading the same numbered slots back. A
 * nested command object is written by passing the shared writer to the DTO's own WriteFields. Each
 * dispatcher publishes a table from method name to argument type, and in InvokeAsync checks the
 * decoded arguments against the expected class before awaiting the matching interface method.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MiviDex.Rpc;
using MiviDex.Rpc.Contracts.Generated;

namespace MiviDex.Rpc.Contracts.Generated;

#nullable enable

/// <summary>
/// Carries the single workspace identifier for hostedseason.list_team_season_scores; the dispatcher
/// passes only WorkspaceId on to ListTeamSeasonScores.
/// </summary>
public sealed class ListTeamSeasonScores_Args : IRpcSerializable<ListTeamSeasonScores_Args>
{
    /// <summary>
    /// Starts as default!, so it stays null until it is set or deserialized; WriteFields writes it
    /// to slot 0 without a null check, unlike the optional strings in Create_Args.
    /// </summary>
    public string WorkspaceId { get; set; } = default!;

    /// <summary>
    /// One serializer instance per argument class, created once by the static initializer and
    /// shared by every caller; DTO serializers such as HostedTeamSeasonScoreCommandDto.Serializer
    /// are reached the same way below.
    /// </summary>
    public static IRpcSerializer<ListTeamSeasonScores_Args> Serializer { get; } = new ListTeamSeasonScores_Args__Serializer();

    /// <summary>
    /// Private, so callers reach it only through the Serializer property as an IRpcSerializer;
    /// every argument class below repeats the same Serialize, WriteFields and Deserialize shape.
    /// </summary>
    private sealed class ListTeamSeasonScores_Args__Serializer : IRpcSerializer<ListTeamSeasonScores_Args>
    {
        /// <summary>
        /// Builds a standalone buffer: a fresh writer, the fields through WriteFields, then
        /// Finish(1), where 1 equals the number of slots this class uses (slot 0 only); in every
        /// class here the Finish argument equals the slot count.
        /// </summary>
        public RpcBuffer Serialize(ListTeamSeasonScores_Args value) { var w = new FlatBufferWriter(); WriteFields(w, value); return w.Finish(1); }
        /// <summary>
        /// Kept separate from Serialize so that an enclosing object can write these fields into its
        /// own writer, the way SetTeamSeasonScore_Args writes its command DTO.
        /// </summary>
        public void WriteFields(FlatBufferWriter writer, ListTeamSeasonScores_Args value) { writer.WriteString(0, value.WorkspaceId); }
        /// <summary>
        /// Slot indexes must match WriteFields exactly: slot 0 here pairs with WriteString(0, ...)
        /// above, and renumbering only one side would swap or lose values.
        /// </summary>
        public ListTeamSeasonScores_Args Deserialize(FlatBufferReader reader) { return new ListTeamSeasonScores_Args { WorkspaceId = reader.ReadString(0) }; }
    }
}

/// <summary>
/// Wraps one HostedTeamSeasonScoreCommandDto as a nested table in slot 0 for
/// hostedseason.set_team_season_score.
/// </summary>
public sealed class SetTeamSeasonScore_Args : IRpcSerializable<SetTeamSeasonScore_Args>
{
    public HostedTeamSeasonScoreCommandDto Command { get; set; } = default!;

    public static IRpcSerializer<SetTeamSeasonScore_Args> Serializer { get; } = new SetTeamSeasonScore_Args__Serializer();

    private sealed class SetTeamSeasonScore_Args__Serializer : IRpcSerializer<SetTeamSeasonScore_Args>
    {
        public RpcBuffer Serialize(SetTeamSeasonScore_Args value) { var w = new FlatBufferWriter(); WriteFields(w, value); return w.Finish(1); }
        /// <summary>
        /// The static lambda captures nothing and writes the DTO's fields straight into this writer
        /// through the DTO serializer's WriteFields, so the command is stored inside this buffer
        /// rather than in a separate one built by Serialize.
        /// </summary>
        public void WriteFields(FlatBufferWriter writer, SetTeamSeasonScore_Args value) { writer.WriteTable<HostedTeamSeasonScoreCommandDto>(0, value.Command, static (w, v) => HostedTeamSeasonScoreCommandDto.Serializer.WriteFields(w, v)); }
        /// <summary>
        /// Mirrors the write: slot 0 is read as a table and decoded by the DTO's own Deserialize,
        /// so the DTO's layout is defined entirely by its serializer.
        /// </summary>
        public SetTeamSeasonScore_Args Deserialize(FlatBufferReader reader) { return new SetTeamSeasonScore_Args { Command = reader.ReadTable<HostedTeamSeasonScoreCommandDto>(0, static r => HostedTeamSeasonScoreCommandDto.Serializer.Deserialize(r)) }; }
    }
}

    /// <summary>
    /// Routes hostedseason.* method names to an IHostedSeasonRpc implementation; it holds no state
    /// apart from the static type table, so the single Instance can be shared.
    /// </summary>
    public sealed class HostedSeasonRpcDispatcher : IRpcDispatcher
    {
        public static HostedSeasonRpcDispatcher Instance { get; } = new();

        public IReadOnlyDictionary<string, System.Type> ParameterTypes => _parameterTypes;

        /// <summary>
        /// Each key here has a matching arm in InvokeAsync; when adding a method, update both,
        /// because the table supplies the argument type and the switch makes the call.
        /// </summary>
        private static readonly Dictionary<string, System.Type> _parameterTypes = new()
        {
            ["hostedseason.list_seasons"] = typeof(ListSeasons_Args),
            ["hostedseason.create_season"] = typeof(CreateSeason_Args),
            ["hostedseason.update_season"] = typeof(UpdateSeason_Args),
            ["hostedseason.delete_season"] = typeof(DeleteSeason_Args),
            ["hostedseason.set_season_active"] = typeof(SetSeasonActive_Args),
            ["hostedseason.list_team_season_scores"] = typeof(ListTeamSeasonScores_Args),
            ["hostedseason.set_team_season_score"] = typeof(SetTeamSeasonScore_Args),
        };

        /// <summary>
        /// Returns the awaited result as object. Example: "hostedseason.delete_season" with a
        /// DeleteSeason_Args awaits rpc.DeleteSeason(args.Command), while the same name with null
        /// or a ListSeasons_Args fails the type pattern and throws RpcException.BadRequest.
        /// </summary>
        public async Task<object> InvokeAsync(object implementation, string method, object? args)
        {
            // A direct cast, so an implementation that is not an IHostedSeasonRpc throws
            // InvalidCastException before any method name is checked.
            var rpc = (IHostedSeasonRpc)implementation;
            // A known name with the wrong argument object raises BadRequest, while a name outside
            // the list reaches the discard arm and raises InvalidOperationException, so the two
            // failures have different exception types.
            return method switch
            {
                "hostedseason.list_seasons" => args is ListSeasons_Args o0 ? await rpc.ListSeasons(o0.WorkspaceId) : throw RpcException.BadRequest("Method 'hostedseason.list_seasons' requires arguments of type 'ListSeasons_Args'"),
                "hostedseason.create_season" => args is CreateSeason_Args o4 ? await rpc.CreateSeason(o4.Command) : throw RpcException.BadRequest("Method 'hostedseason.create_season' requires arguments of type 'CreateSeason_Args'"),
                "hostedseason.update_season" => args is UpdateSeason_Args o5 ? await rpc.UpdateSeason(o5.Command) : throw RpcException.BadRequest("Method 'hostedseason.update_season' requires arguments of type 'UpdateSeason_Args'"),
                "hostedseason.delete_season" => args is DeleteSeason_Args o6 ? await rpc.DeleteSeason(o6.Command) : throw RpcException.BadRequest("Method 'hostedseason.delete_season' requires arguments of type 'DeleteSeason_Args'"),
                "hostedseason.set_season_active" => args is SetSeasonActive_Args o7 ? await rpc.SetSeasonActive(o7.Command) : throw RpcException.BadRequest("Method 'hostedseason.set_season_active' requires arguments of type 'SetSeasonActive_Args'"),
                "hostedseason.list_team_season_scores" => args is ListTeamSeasonScores_Args o46 ? await rpc.ListTeamSeasonScores(o46.WorkspaceId) : throw RpcException.BadRequest("Method 'hostedseason.list_team_season_scores' requires arguments of type 'ListTeamSeasonScores_Args'"),
                "hostedseason.set_team_season_score" => args is SetTeamSeasonScore_Args o47 ? await rpc.SetTeamSeasonScore(o47.Command) : throw RpcException.BadRequest("Method 'hostedseason.set_team_season_score' requires arguments of type 'SetTeamSeasonScore_Args'"),
                _ => throw new System.InvalidOperationException("Unknown method: " + method),
            };
        }

        /// <summary>
        /// Returns false for any name, known or unknown, because the switch has only a discard arm.
        /// </summary>
        public bool IsSubscription(string method)
        {
            return method switch
            {
                _ => false,
            };
        }
        /// <summary>
        /// Always null because only the discard arm exists, so no method name maps to a channel.
        /// </summary>
        public string? GetChannel(string method)
        {
            return method switch
            {
                _ => null,
            };
        }
        /// <summary>
        /// True for every string, including unknown names, so all hosted-season calls are marked as
        /// needing authentication.
        /// </summary>
        public bool RequiresAuth(string method)
        {
            return method switch
            {
                _ => true,
            };
        }
    }

/// <summary>
/// Argument for hostedteam.list_teams, with the same single-string layout in slot 0 as
/// ListTeamSeasonScores_Args.
/// </summary>
public sealed class ListTeams_Args : IRpcSerializable<ListTeams_Args>
{
    public string WorkspaceId { get; set; } = default!;

    public static IRpcSerializer<ListTeams_Args> Serializer { get; } = new ListTeams_Args__Serializer();

    private sealed class ListTeams_Args__Serializer : IRpcSerializer<ListTeams_Args>
    {
        public RpcBuffer Serialize(ListTeams_Args value) { var w = new FlatBufferWriter(); WriteFields(w, value); return w.Finish(1); }
        public void WriteFields(FlatBufferWriter writer, ListTeams_Args value) { writer.WriteString(0, value.WorkspaceId); }
        public ListTeams_Args Deserialize(FlatBufferReader reader) { return new ListTeams_Args { WorkspaceId = reader.ReadString(0) }; }
    }
}

/// <summary>
/// CreateTeam_Args and UpdateTeam_Args both hold a HostedTeamCommandDto in slot 0; they differ only
/// in which dispatcher arm accepts them.
/// </summary>
public sealed class CreateTeam_Args : IRpcSerializable<CreateTeam_Args>
{
    public HostedTeamCommandDto Command { get; set; } = default!;

    public static IRpcSerializer<CreateTeam_Args> Serializer { get; } = new CreateTeam_Args__Serializer();

    private sealed class CreateTeam_Args__Serializer : IRpcSerializer<CreateTeam_Args>
    {
        public RpcBuffer Serialize(CreateTeam_Args value) { var w = new FlatBufferWriter(); WriteFields(w, value); return w.Finish(1); }
        public void WriteFields(FlatBufferWriter writer, CreateTeam_Args value) { writer.WriteTable<HostedTeamCommandDto>(0, value.Command, static (w, v) => HostedTeamCommandDto.Serializer.WriteFields(w, v)); }
        public CreateTeam_Args Deserialize(FlatBufferReader reader) { return new CreateTeam_Args { Command = reader.ReadTable<HostedTeamCommandDto>(0, static r => HostedTeamCommandDto.Serializer.Deserialize(r)) }; }
    }
}

public sealed class UpdateTeam_Args : IRpcSerializable<UpdateTeam_Args>
{
    public HostedTeamCommandDto Command { get; set; } = default!;

    public static IRpcSerializer<UpdateTeam_Args> Serializer { get; } = new UpdateTeam_Args__Serializer();

    private sealed class UpdateTeam_Args__Serializer : IRpcSerializer<UpdateTeam_Args>
    {
        public RpcBuffer Serialize(UpdateTeam_Args value) { var w = new FlatBufferWriter(); WriteFields(w, value); return w.Finish(1); }
        public void WriteFields(FlatBufferWriter writer, UpdateTeam_Args value) { writer.WriteTable<HostedTeamCommandDto>(0, value.Command, static (w, v) => HostedTeamCommandDto.Serializer.WriteFields(w, v)); }
        public UpdateTeam_Args Deserialize(FlatBufferReader reader) { return new UpdateTeam_Args { Command = reader.ReadTable<HostedTeamCommandDto>(0, static r => HostedTeamCommandDto.Serializer.Deserialize(r)) }; }
    }
}

/// <summary>
/// Holds a HostedTeamDeleteArgsDto rather than the create and update command type; the nested
/// layout comes from that DTO's serializer.
/// </summary>
public sealed class DeleteTeam_Args : IRpcSerializable<DeleteTeam_Args>
{
    public HostedTeamDeleteArgsDto Command { get; set; } = default!;

    public static IRpcSerializer<DeleteTeam_Args> Serializer { get; } = new DeleteTeam_Args__Serializer();

    private sealed class DeleteTeam_Args__Serializer : IRpcSerializer<DeleteTeam_Args>
    {
        public RpcBuffer Serialize(DeleteTeam_Args value) { var w = new FlatBufferWriter(); WriteFields(w, value); return w.Finish(1); }
        public void WriteFields(FlatBufferWriter writer, DeleteTeam_Args value) { writer.WriteTable<HostedTeamDeleteArgsDto>(0, value.Command, static (w, v) => HostedTeamDeleteArgsDto.Serializer.WriteFields(w, v)); }
        public DeleteTeam_Args Deserialize(FlatBufferReader reader) { return new DeleteTeam_Args { Command = reader.ReadTable<HostedTeamDeleteArgsDto>(0, static r => HostedTeamDeleteArgsDto.Serializer.Deserialize(r)) }; }
    }
}

    /// <summary>
    /// Same dispatch shape as HostedSeasonRpcDispatcher, with four hostedteam.* entries and the
    /// implementation cast to IHostedTeamRpc.
    /// </summary>
    public sealed class HostedTeamRpcDispatcher : IRpcDispatcher
    {
        public static HostedTeamRpcDispatcher Instance { get; } = new();

        public IReadOnlyDictionary<string, System.Type> ParameterTypes => _parameterTypes;

        private static readonly Dictionary<string, System.Type> _parameterTypes = new()
        {
            ["hostedteam.list_teams"] = typeof(ListTeams_Args),
            ["hostedteam.create_team"] = typeof(CreateTeam_Args),
            ["hostedteam.update_team"] = typeof(UpdateTeam_Args),
            ["hostedteam.delete_team"] = typeof(DeleteTeam_Args),
        };

        /// <summary>
        /// Example: "hostedteam.update_team" with an UpdateTeam_Args awaits
        /// rpc.UpdateTeam(Command), but passing a CreateTeam_Args is rejected with BadRequest even
        /// though it carries the same DTO type, because the check is made on the wrapper class.
        /// </summary>
        public async Task<object> InvokeAsync(object implementation, string method, object? args)
        {
            var rpc = (IHostedTeamRpc)implementation;
            return method switch
            {
                "hostedteam.list_teams" => args is ListTeams_Args o0 ? await rpc.ListTeams(o0.WorkspaceId) : throw RpcException.BadRequest("Method 'hostedteam.list_teams' requires arguments of type 'ListTeams_Args'"),
                "hostedteam.create_team" => args is CreateTeam_Args o1 ? await rpc.CreateTeam(o1.Command) : throw RpcException.BadRequest("Method 'hostedteam.create_team' requires arguments of type 'CreateTeam_Args'"),
                "hostedteam.update_team" => args is UpdateTeam_Args o2 ? await rpc.UpdateTeam(o2.Command) : throw RpcException.BadRequest("Method 'hostedteam.update_team' requires arguments of type 'UpdateTeam_Args'"),
                "hostedteam.delete_team" => args is DeleteTeam_Args o3 ? await rpc.DeleteTeam(o3.Command) : throw RpcException.BadRequest("Method 'hostedteam.delete_team' requires arguments of type 'DeleteTeam_Args'"),
                _ => throw new System.InvalidOperationException("Unknown method: " + method),
            };
        }

        public bool IsSubscription(string method)
        {
            return method switch
            {
                _ => false,
            };
        }
        public string? GetChannel(string method)
        {
            return method switch
            {
                _ => null,
            };
        }
        /// <summary>
        /// As in the season dispatcher, every team method requires authentication, none is a
        /// subscription, and none has a channel.
        /// </summary>
        public bool RequiresAuth(string method)
        {
            return method switch
            {
                _ => true,
            };
        }
    }

/// <summary>
/// One required string and two optional ones; only RoomType is declared non-nullable.
/// </summary>
public sealed class Create_Args : IRpcSerializable<Create_Args>
{
    public string RoomType { get; set; } = default!;
    public string? RoomName { get; set; }
    public string? Password { get; set; }

    public static IRpcSerializer<Create_Args> Serializer { get; } = new Create_Args__Serializer();

    private sealed class Create_Args__Serializer : IRpcSerializer<Create_Args>
    {
        /// <summary>
        /// Finish(3) matches the three slots 0 to 2 that WriteFields can fill.
        /// </summary>
        public RpcBuffer Serialize(Create_Args value) { var w = new FlatBufferWriter(); WriteFields(w, value); return w.Finish(3); }
        /// <summary>
        /// RoomType is always written, while RoomName and Password are written only when non-null,
        /// so an object with both of them null produces a buffer that holds slot 0 alone.
        /// </summary>
        public void WriteFields(FlatBufferWriter writer, Create_Args value) { writer.WriteString(0, value.RoomType); if (value.RoomName != null) writer.WriteString(1, value.RoomName); if (value.Password != null) writer.WriteString(2, value.Password); }
        /// <summary>
        /// All three slots are read whether or not they were written, so after a round trip
        /// RoomName and Password hold whatever ReadString returns for an absent slot.
        /// </summary>
        public Create_Args Deserialize(FlatBufferReader reader) { return new Create_Args { RoomType = reader.ReadString(0), RoomName = reader.ReadString(1), Password = reader.ReadString(2) }; }
    }
}

/// <summary>
/// Seven fields in slots 0 to 6, which is why Serialize finishes with 7.
/// </summary>
public sealed class Join_Args : IRpcSerializable<Join_Args>
{
    public string RoomName { get; set; } = default!;
    public string? Password { get; set; }
    public string ClientName { get; set; } = default!;
    /// <summary>
    /// A bool is written on every serialize, false included, so slot 3 is present in each buffer.
    /// </summary>
    public bool IsHost { get; set; }
    public string ClientType { get; set; } = default!;
    public string? AccessKey { get; set; }
    public string? SessionId { get; set; }

    public static IRpcSerializer<Join_Args> Serializer { get; } = new Join_Args__Serializer();

    private sealed class Join_Args__Serializer : IRpcSerializer<Join_Args>
    {
        public RpcBuffer Serialize(Join_Args value) { var w = new FlatBufferWriter(); WriteFields(w, value); return w.Finish(7); }
        /// <summary>
        /// Only RoomName and IsHost are written unconditionally. ClientName and ClientType are
        /// guarded by null checks despite their non-nullable declarations, like the optional
        /// Password, AccessKey and SessionId. Example: a Join_Args with only RoomName and IsHost
        /// set writes slots 0 and 3.
        /// </summary>
        public void WriteFields(FlatBufferWriter writer, Join_Args value) { writer.WriteString(0, value.RoomName); if (value.Password != null) writer.WriteString(1, value.Password); if (value.ClientName != null) writer.WriteString(2, value.ClientName); writer.WriteBool(3, value.IsHost); if (value.ClientType != null) writer.WriteString(4, value.ClientType); if (value.AccessKey != null) writer.WriteString(5, value.AccessKey); if (value.SessionId != null) writer.WriteString(6, value.SessionId); }
        /// <summary>
        /// Reads every slot from 0 to 6 using the indexes WriteFields uses; the slot numbers, not
        /// the order of the initializers, tie each value to its property.
        /// </summary>
        public Join_Args Deserialize(FlatBufferReader reader) { return new Join_Args { RoomName = reader.ReadString(0), Password = reader.ReadString(1), ClientName = reader.ReadString(2), IsHost = reader.ReadBool(3), ClientType = reader.ReadString(4), AccessKey = reader.ReadString(5), SessionId = reader.ReadString(6) }; }
    }
}

/// <summary>
/// Two required strings, RoomName in slot 0 and ClientName in slot 1, both written without null
/// checks; SetState_Args below uses the same layout, with State in slot 1.
/// </summary>
public sealed class SetName_Args : IRpcSerializable<SetName_Args>
{
    public string RoomName { get; set; } = default!;
    public string ClientName { get; set; } = default!;

    public static IRpcSerializer<SetName_Args> Serializer { get; } = new SetName_Args__Serializer();

    private sealed class SetName_Args__Serializer : IRpcSerializer<SetName_Args>
    {
        public RpcBuffer Serialize(SetName_Args value) { var w = new FlatBufferWriter(); WriteFields(w, value); return w.Finish(2); }
        public void WriteFields(FlatBufferWriter writer, SetName_Args value) { writer.WriteString(0, value.RoomName); writer.WriteString(1, value.ClientName); }
        public SetName_Args Deserialize(FlatBufferReader reader) { return new SetName_Args { RoomName = reader.ReadString(0), ClientName = reader.ReadString(1) }; }
    }
}

public sealed class SetState_Args : IRpcSerializable<SetState_Args>
{
    public string RoomName { get; set; } = default!;
    public string State { get; set; } = default!;

    public static IRpcSerializer<SetState_Args> Serializer { get; } = new SetState_Args__Serializer();

    private sealed class SetState_Args__Serializer : IRpcSerializer<SetState_Args>
    {
        public RpcBuffer Serialize(SetState_Args value) { var w = new FlatBufferWriter(); WriteFields(w, value); return w.Finish(2); }
        public void WriteFields(FlatBufferWriter writer, SetState_Args value) { writer.WriteString(0, value.RoomName); writer.WriteString(1, value.State); }
        public SetState_Args Deserialize(FlatBufferReader reader) { return new SetState_Args { RoomName = reader.ReadString(0), State = reader.ReadString(1) }; }
    }
}

/// <summary>
/// Pairs a room name with a flag, and the bool in slot 1 is always written.
/// </summary>
public sealed class SetCameraBroadcast_Args : IRpcSerializable<SetCameraBroadcast_Args>
{
    public string RoomName { get; set; } = default!;
    public bool Enabled { get; set; }

    public static IRpcSerializer<SetCameraBroadcast_Args> Serializer { get; } = new SetCameraBroadcast_Args__Serializer();

    private sealed class SetCameraBroadcast_Args__Serializer : IRpcSerializer<SetCameraBroadcast_Args>
    {
        public RpcBuffer Serialize(SetCameraBroadcast_Args value) { var w = new FlatBufferWriter(); WriteFields(w, value); return w.Finish(2); }
        /// <summary>
        /// Example: RoomName "a" with Enabled false still writes both slots, because WriteBool has
        /// no guard.
        /// </summary>
        public void WriteFields(FlatBufferWriter writer, SetCameraBroadcast_Args value) { writer.WriteString(0, value.RoomName); writer.WriteBool(1, value.Enabled); }
        public SetCameraBroadcast_Args Deserialize(FlatBufferReader reader) { return new SetCameraBroadcast_Args { RoomName = reader.ReadString(0), Enabled = reader.ReadBool(1) }; }
    }
}

public sealed class Leave_Args : IRpcSerializable<Leave_Args>
{
    public string RoomName { get; set; } = default!;

    public static IRpcSerializer<Leave_Args> Serializer { get; } = new Leave_Args__Serializer();

    private sealed class Leave_Args__Serializer : IRpcSerializer<Leave_Args>
    {
        public RpcBuffer Serialize(Leave_Args value) { var w = new FlatBufferWriter(); WriteFields(w, value); return w.Finish(1); }
        public void WriteFields(FlatBufferWriter writer, Leave_Args value) { writer.WriteString(0, value.RoomName); }
        public Leave_Args Deserialize(FlatBufferReader reader) { return new Leave_Args { RoomName = reader.ReadString(0) }; }
    }
}

/// <summary>
/// The only room argument class whose single field is optional.
/// </summary>
public sealed class List_Args : IRpcSerializable<List_Args>
{
    public string? RoomType { get; set; }

    public static IRpcSerializer<List_Args> Serializer { get; } = new List_Args__Serializer();

    private sealed class List_Args__Serializer : IRpcSerializer<List_Args>
    {
        public RpcBuffer Serialize(List_Args value) { var w = new FlatBufferWriter(); WriteFields(w, value); return w.Finish(1); }
        /// <summary>
        /// A null RoomType writes nothing, yet Serialize still finishes with 1, the class's slot
        /// count.
        /// </summary>
        public void WriteFields(FlatBufferWriter writer, List_Args value) { if (value.RoomType != null) writer.WriteString(0, value.RoomType); }
        public List_Args Deserialize(FlatBufferReader reader) { return new List_Args { RoomType = reader.ReadString(0) }; }
    }
}

public sealed class GetInfo_Args : IRpcSerializable<GetInfo_Args>
{
    public string RoomName { get; set; } = default!;

    public static IRpcSerializer<GetInfo_Args> Serializer { get; } = new GetInfo_Args__Serializer();

    private sealed class GetInfo_Args__Serializer : IRpcSerializer<GetInfo_Args>
    {
        public RpcBuffer Serialize(GetInfo_Args value) { var w = new FlatBufferWriter(); WriteFields(w, value); return w.Finish(1); }
        public void WriteFields(FlatBufferWriter writer, GetInfo_Args value) { writer.WriteString(0, value.RoomName); }
        public GetInfo_Args Deserialize(FlatBufferReader reader) { return new GetInfo_Args { RoomName = reader.ReadString(0) }; }
    }
}

/// <summary>
/// Archive_Args, Delete_Args, ClaimHost_Args, ReleaseHost_Args, GetInfo_Args and
/// SubscribeEvents_Args share this layout, with one RoomName string in slot 0, but they are
/// separate types.
/// </summary>
public sealed class Archive_Args : IRpcSerializable<Archive_Args>
{
    public string RoomName { get; set; } = default!;

    public static IRpcSerializer<Archive_Args> Serializer { get; } = new Archive_Args__Serializer();

    private sealed class Archive_Args__Serializer : IRpcSerializer<Archive_Args>
    {
        public RpcBuffer Serialize(Archive_Args value) { var w = new FlatBufferWriter(); WriteFields(w, value); return w.Finish(1); }
        public void WriteFields(FlatBufferWriter writer, Archive_Args value) { writer.WriteString(0, value.RoomName); }
        public Archive_Args Deserialize(FlatBufferReader reader) { return new Archive_Args { RoomName = reader.ReadString(0) }; }
    }
}

public sealed class Delete_Args : IRpcSerializable<Delete_Args>
{
    public string RoomName { get; set; } = default!;

    public static IRpcSerializer<Delete_Args> Serializer { get; } = new Delete_Args__Serializer();

    private sealed class Delete_Args__Serializer : IRpcSerializer<Delete_Args>
    {
        public RpcBuffer Serialize(Delete_Args value) { var w = new FlatBufferWriter(); WriteFields(w, value); return w.Finish(1); }
        public void WriteFields(FlatBufferWriter writer, Delete_Args value) { writer.WriteString(0, value.RoomName); }
        public Delete_Args Deserialize(FlatBufferReader reader) { return new Delete_Args { RoomName = reader.ReadString(0) }; }
    }
}

public sealed class ClaimHost_Args : IRpcSerializable<ClaimHost_Args>
{
    public string RoomName { get; set; } = default!;

    public static IRpcSerializer<ClaimHost_Args> Serializer { get; } = new ClaimHost_Args__Serializer();

    private sealed class ClaimHost_Args__Serializer : IRpcSerializer<ClaimHost_Args>
    {
        public RpcBuffer Serialize(ClaimHost_Args value) { var w = new FlatBufferWriter(); WriteFields(w, value); return w.Finish(1); }
        public void WriteFields(FlatBufferWriter writer, ClaimHost_Args value) { writer.WriteString(0, value.RoomName); }
        public ClaimHost_Args Deserialize(FlatBufferReader reader) { return new ClaimHost_Args { RoomName = reader.ReadString(0) }; }
    }
}

public sealed class ReleaseHost_Args : IRpcSerializable<ReleaseHost_Args>
{
    public string RoomName { get; set; } = default!;

    public static IRpcSerializer<ReleaseHost_Args> Serializer { get; } = new ReleaseHost_Args__Serializer();

    private sealed class ReleaseHost_Args__Serializer : IRpcSerializer<ReleaseHost_Args>
    {
        public RpcBuffer Serialize(ReleaseHost_Args value) { var w = new FlatBufferWriter(); WriteFields(w, value); return w.Finish(1); }
        public void WriteFields(FlatBufferWriter writer, ReleaseHost_Args value) { writer.WriteString(0, value.RoomName); }
        public ReleaseHost_Args Deserialize(FlatBufferReader reader) { return new ReleaseHost_Args { RoomName = reader.ReadString(0) }; }
    }
}

/// <summary>
/// SetActiveHost_Args and Kick_Args have the same two-string layout, RoomName in slot 0 and
/// MemberId in slot 1, and neither string has a null check.
/// </summary>
public sealed class SetActiveHost_Args : IRpcSerializable<SetActiveHost_Args>
{
    public string RoomName { get; set; } = default!;
    public string MemberId { get; set; } = default!;

    public static IRpcSerializer<SetActiveHost_Args> Serializer { get; } = new SetActiveHost_Args__Serializer();

    private sealed class SetActiveHost_Args__Serializer : IRpcSerializer<SetActiveHost_Args>
    {
        public RpcBuffer Serialize(SetActiveHost_Args value) { var w = new FlatBufferWriter(); WriteFields(w, value); return w.Finish(2); }
        public void WriteFields(FlatBufferWriter writer, SetActiveHost_Args value) { writer.WriteString(0, value.RoomName); writer.WriteString(1, value.MemberId); }
        public SetActiveHost_Args Deserialize(FlatBufferReader reader) { return new SetActiveHost_Args { RoomName = reader.ReadString(0), MemberId = reader.ReadString(1) }; }
    }
}

public sealed class Kick_Args : IRpcSerializable<Kick_Args>
{
    public string RoomName { get; set; } = default!;
    public string MemberId { get; set; } = default!;

    public static IRpcSerializer<Kick_Args> Serializer { get; } = new Kick_Args__Serializer();

    private sealed class Kick_Args__Serializer : IRpcSerializer<Kick_Args>
    {
        public RpcBuffer Serialize(Kick_Args value) { var w = new FlatBufferWriter(); WriteFields(w, value); return w.Finish(2); }
        public void WriteFields(FlatBufferWriter writer, Kick_Args value) { writer.WriteString(0, value.RoomName); writer.WriteString(1, value.MemberId); }
        public Kick_Args Deserialize(FlatBufferReader reader) { return new Kick_Args { RoomName = reader.ReadString(0), MemberId = reader.ReadString(1) }; }
    }
}

/// <summary>
/// A single RoomName in slot 0, written without a null check like the other room-name wrappers.
/// </summary>
public sealed class SubscribeEvents_Args : IRpcSerializable<SubscribeEvents_Args>
{
    public string RoomName { get; set; } = default!;

    public static IRpcSerializer<SubscribeEvents_Args> Serializer { get; } = new SubscribeEvents_Args__Serializer();

    private sealed class SubscribeEvents_Args__Serializer : IRpcSerializer<SubscribeEvents_Args>
    {
        public RpcBuffer Serialize(SubscribeEvents_Args value) { var w = new FlatBufferWriter(); WriteFields(w, value); return w.Finish(1); }
        /// <summary>
        /// Writes slot 0 only, which matches the Finish(1) in Serialize above.
        /// </summary>
        public void WriteFields(FlatBufferWriter writer, SubscribeEvents_Args value) { writer.WriteString(0, value.RoomName); }
        public SubscribeEvents_Args Deserialize(FlatBufferReader reader) { return new SubscribeEvents_Args { RoomName = reader.ReadString(0) }; }
    }
}
