using System.Collections.Generic;
using System.Threading.Tasks;
using MiviDex.Rpc;

namespace MiviDex.Web.Rpc.Generated;

public sealed class SetClientName_Args : IRpcSerializable<SetClientName_Args> {
	public string RoomName { get; set; }
	public string ClientName { get; set; }
	public static IRpcSerializer<SetClientName_Args> Serializer { get; } = new SetClientName_Args__Serializer();
	private sealed class SetClientName_Args__Serializer : IRpcSerializer<SetClientName_Args> {
		public RpcBuffer Serialize(SetClientName_Args value) {
			var w = new FlatBufferWriter();
			WriteFields(w, value);
			return w.Finish(2);
		}
		public void WriteFields(FlatBufferWriter writer, SetClientName_Args value) {
			writer.WriteString(0, value.RoomName);
			writer.WriteString(1, value.ClientName);
		}
		public SetClientName_Args Deserialize(FlatBufferReader reader) {
			var result = new SetClientName_Args();
			result.RoomName = reader.ReadString(0);
			result.ClientName = reader.ReadString(1);
			return result;
		}
	}
}

public sealed class SetMemberState_Args : IRpcSerializable<SetMemberState_Args> {
	public string RoomName { get; set; }
	public string State { get; set; }
	public static IRpcSerializer<SetMemberState_Args> Serializer { get; } = new SetMemberState_Args__Serializer();
	private sealed class SetMemberState_Args__Serializer : IRpcSerializer<SetMemberState_Args> {
		public RpcBuffer Serialize(SetMemberState_Args value) {
			var w = new FlatBufferWriter();
			WriteFields(w, value);
			return w.Finish(2);
		}
		public void WriteFields(FlatBufferWriter writer, SetMemberState_Args value) {
			writer.WriteString(0, value.RoomName);
			writer.WriteString(1, value.State);
		}
		public SetMemberState_Args Deserialize(FlatBufferReader reader) {
			var result = new SetMemberState_Args();
			result.RoomName = reader.ReadString(0);
			result.State = reader.ReadString(1);
			return result;
		}
	}
}

public sealed class LeaveRoom_Args : IRpcSerializable<LeaveRoom_Args> {
	public string RoomName { get; set; }
	public static IRpcSerializer<LeaveRoom_Args> Serializer { get; } = new LeaveRoom_Args__Serializer();
	private sealed class LeaveRoom_Args__Serializer : IRpcSerializer<LeaveRoom_Args> {
		public RpcBuffer Serialize(LeaveRoom_Args value) {
			var w = new FlatBufferWriter();
			WriteFields(w, value);
			return w.Finish(1);
		}
		public void WriteFields(FlatBufferWriter writer, LeaveRoom_Args value) {
			writer.WriteString(0, value.RoomName);
		}
		public LeaveRoom_Args Deserialize(FlatBufferReader reader) {
			var result = new LeaveRoom_Args();
			result.RoomName = reader.ReadString(0);
			return result;
		}
	}
}

public sealed class ListRooms_Args : IRpcSerializable<ListRooms_Args> {
	public string RoomType { get; set; }
	public static IRpcSerializer<ListRooms_Args> Serializer { get; } = new ListRooms_Args__Serializer();
	private sealed class ListRooms_Args__Serializer : IRpcSerializer<ListRooms_Args> {
		public RpcBuffer Serialize(ListRooms_Args value) {
			var w = new FlatBufferWriter();
			WriteFields(w, value);
			return w.Finish(1);
		}
		public void WriteFields(FlatBufferWriter writer, ListRooms_Args value) {
			if (value.RoomType is not null) { writer.WriteString(0, value.RoomType); }
		}
		public ListRooms_Args Deserialize(FlatBufferReader reader) {
			var result = new ListRooms_Args();
			result.RoomType = reader.ReadString(0);
			return result;
		}
	}
}

public sealed class CreateRoom_Args : IRpcSerializable<CreateRoom_Args> {
	public string RoomType { get; set; }
	public string RoomName { get; set; }
	public string Password { get; set; }
	public static IRpcSerializer<CreateRoom_Args> Serializer { get; } = new CreateRoom_Args__Serializer();
	private sealed class CreateRoom_Args__Serializer : IRpcSerializer<CreateRoom_Args> {
		public RpcBuffer Serialize(CreateRoom_Args value) {
			var w = new FlatBufferWriter();
			WriteFields(w, value);
			return w.Finish(3);
		}
		public void WriteFields(FlatBufferWriter writer, CreateRoom_Args value) {
			writer.WriteString(0, value.RoomType);
			if (value.RoomName is not null) { writer.WriteString(1, value.RoomName); }
			if (value.Password is not null) { writer.WriteString(2, value.Password); }
		}
		public CreateRoom_Args Deserialize(FlatBufferReader reader) {
			var result = new CreateRoom_Args();
			result.RoomType = reader.ReadString(0);
			result.RoomName = reader.ReadString(1);
			result.Password = reader.ReadString(2);
			return result;
		}
	}
}

public sealed class GetRoomInfo_Args : IRpcSerializable<GetRoomInfo_Args> {
	public string RoomName { get; set; }
	public static IRpcSerializer<GetRoomInfo_Args> Serializer { get; } = new GetRoomInfo_Args__Serializer();
	private sealed class GetRoomInfo_Args__Serializer : IRpcSerializer<GetRoomInfo_Args> {
		public RpcBuffer Serialize(GetRoomInfo_Args value) {
			var w = new FlatBufferWriter();
			WriteFields(w, value);
			return w.Finish(1);
		}
		public void WriteFields(FlatBufferWriter writer, GetRoomInfo_Args value) {
			writer.WriteString(0, value.RoomName);
		}
		public GetRoomInfo_Args Deserialize(FlatBufferReader reader) {
			var result = new GetRoomInfo_Args();
			result.RoomName = reader.ReadString(0);
			return result;
		}
	}
}

public sealed class EnableSync_Args : IRpcSerializable<EnableSync_Args> {
	public string RoomName { get; set; }
	public static IRpcSerializer<EnableSync_Args> Serializer { get; } = new EnableSync_Args__Serializer();
	private sealed class EnableSync_Args__Serializer : IRpcSerializer<EnableSync_Args> {
		public RpcBuffer Serialize(EnableSync_Args value) {
			var w = new FlatBufferWriter();
			WriteFields(w, value);
			return w.Finish(1);
		}
		public void WriteFields(FlatBufferWriter writer, EnableSync_Args value) {
			writer.WriteString(0, value.RoomName);
		}
		public EnableSync_Args Deserialize(FlatBufferReader reader) {
			var result = new EnableSync_Args();
			result.RoomName = reader.ReadString(0);
			return result;
		}
	}
}

public sealed class UpdateConfig_Args : IRpcSerializable<UpdateConfig_Args> {
	public string ServerUrl { get; set; }
	public bool AutoConnect { get; set; }
	public static IRpcSerializer<UpdateConfig_Args> Serializer { get; } = new UpdateConfig_Args__Serializer();
	private sealed class UpdateConfig_Args__Serializer : IRpcSerializer<UpdateConfig_Args> {
		public RpcBuffer Serialize(UpdateConfig_Args value) {
			var w = new FlatBufferWriter();
			WriteFields(w, value);
			return w.Finish(2);
		}
		public void WriteFields(FlatBufferWriter writer, UpdateConfig_Args value) {
			if (value.ServerUrl is not null) { writer.WriteString(0, value.ServerUrl); }
			writer.WriteBool(1, value.AutoConnect);
		}
		public UpdateConfig_Args Deserialize(FlatBufferReader reader) {
			var result = new UpdateConfig_Args();
			result.ServerUrl = reader.ReadString(0);
			result.AutoConnect = reader.ReadBool(1);
			return result;
		}
	}
}

public sealed class UpdateMemberDisplayName_Args : IRpcSerializable<UpdateMemberDisplayName_Args> {
	public string DisplayName { get; set; }
	public static IRpcSerializer<UpdateMemberDisplayName_Args> Serializer { get; } = new UpdateMemberDisplayName_Args__Serializer();
	private sealed class UpdateMemberDisplayName_Args__Serializer : IRpcSerializer<UpdateMemberDisplayName_Args> {
		public RpcBuffer Serialize(UpdateMemberDisplayName_Args value) {
			var w = new FlatBufferWriter();
			WriteFields(w, value);
			return w.Finish(1);
		}
		public void WriteFields(FlatBufferWriter writer, UpdateMemberDisplayName_Args value) {
			writer.WriteString(0, value.DisplayName);
		}
		public UpdateMemberDisplayName_Args Deserialize(FlatBufferReader reader) {
			var result = new UpdateMemberDisplayName_Args();
			result.DisplayName = reader.ReadString(0);
			return result;
		}
	}
}

public sealed class ClaimHost_Args : IRpcSerializable<ClaimHost_Args> {
	public string RoomName { get; set; }
	public static IRpcSerializer<ClaimHost_Args> Serializer { get; } = new ClaimHost_Args__Serializer();
	private sealed class ClaimHost_Args__Serializer : IRpcSerializer<ClaimHost_Args> {
		public RpcBuffer Serialize(ClaimHost_Args value) {
			var w = new FlatBufferWriter();
			WriteFields(w, value);
			return w.Finish(1);
		}
		public void WriteFields(FlatBufferWriter writer, ClaimHost_Args value) {
			writer.WriteString(0, value.RoomName);
		}
		public ClaimHost_Args Deserialize(FlatBufferReader reader) {
			var result = new ClaimHost_Args();
			result.RoomName = reader.ReadString(0);
			return result;
		}
	}
}

public sealed class ReleaseHost_Args : IRpcSerializable<ReleaseHost_Args> {
	public string RoomName { get; set; }
	public static IRpcSerializer<ReleaseHost_Args> Serializer { get; } = new ReleaseHost_Args__Serializer();
	private sealed class ReleaseHost_Args__Serializer : IRpcSerializer<ReleaseHost_Args> {
		public RpcBuffer Serialize(ReleaseHost_Args value) {
			var w = new FlatBufferWriter();
			WriteFields(w, value);
			return w.Finish(1);
		}
		public void WriteFields(FlatBufferWriter writer, ReleaseHost_Args value) {
			writer.WriteString(0, value.RoomName);
		}
		public ReleaseHost_Args Deserialize(FlatBufferReader reader) {
			var result = new ReleaseHost_Args();
			result.RoomName = reader.ReadString(0);
			return result;
		}
	}
}

public sealed class SetServerDebugKey_Args : IRpcSerializable<SetServerDebugKey_Args> {
	public string ApiKey { get; set; }
	public static IRpcSerializer<SetServerDebugKey_Args> Serializer { get; } = new SetServerDebugKey_Args__Serializer();
	private sealed class SetServerDebugKey_Args__Serializer : IRpcSerializer<SetServerDebugKey_Args> {
		public RpcBuffer Serialize(SetServerDebugKey_Args value) {
			var w = new FlatBufferWriter();
			WriteFields(w, value);
			return w.Finish(1);
		}
		public void WriteFields(FlatBufferWriter writer, SetServerDebugKey_Args value) {
			if (value.ApiKey is not null) { writer.WriteString(0, value.ApiKey); }
		}
		public SetServerDebugKey_Args Deserialize(FlatBufferReader reader) {
			var result = new SetServerDebugKey_Args();
			result.ApiKey = reader.ReadString(0);
			return result;
		}
	}
}

public sealed class SetBroadcastCamera_Args : IRpcSerializable<SetBroadcastCamera_Args> {
	public bool Enabled { get; set; }
	public static IRpcSerializer<SetBroadcastCamera_Args> Serializer { get; } = new SetBroadcastCamera_Args__Serializer();
	private sealed class SetBroadcastCamera_Args__Serializer : IRpcSerializer<SetBroadcastCamera_Args> {
		public RpcBuffer Serialize(SetBroadcastCamera_Args value) {
			var w = new FlatBufferWriter();
			WriteFields(w, value);
			return w.Finish(1);
		}
		public void WriteFields(FlatBufferWriter writer, SetBroadcastCamera_Args value) {
			writer.WriteBool(0, value.Enabled);
		}
		public SetBroadcastCamera_Args Deserialize(FlatBufferReader reader) {
			var result = new SetBroadcastCamera_Args();
			result.Enabled = reader.ReadBool(0);
			return result;
		}
	}
}

public sealed class SetCameraFollow_Args : IRpcSerializable<SetCameraFollow_Args> {
	public bool Enabled { get; set; }
	public static IRpcSerializer<SetCameraFollow_Args> Serializer { get; } = new SetCameraFollow_Args__Serializer();
	private sealed class SetCameraFollow_Args__Serializer : IRpcSerializer<SetCameraFollow_Args> {
		public RpcBuffer Serialize(SetCameraFollow_Args value) {
			var w = new FlatBufferWriter();
			WriteFields(w, value);
			return w.Finish(1);
		}
		public void WriteFields(FlatBufferWriter writer, SetCameraFollow_Args value) {
			writer.WriteBool(0, value.Enabled);
		}
		public SetCameraFollow_Args Deserialize(FlatBufferReader reader) {
			var result = new SetCameraFollow_Args();
			result.Enabled = reader.ReadBool(0);
			return result;
		}
	}
}

public sealed class SubscribeRoomState_Args : IRpcSerializable<SubscribeRoomState_Args> {
	public string RoomName { get; set; }
	public static IRpcSerializer<SubscribeRoomState_Args> Serializer { get; } = new SubscribeRoomState_Args__Serializer();
	private sealed class SubscribeRoomState_Args__Serializer : IRpcSerializer<SubscribeRoomState_Args> {
		public RpcBuffer Serialize(SubscribeRoomState_Args value) {
			var w = new FlatBufferWriter();
			WriteFields(w, value);
			return w.Finish(1);
		}
		public void WriteFields(FlatBufferWriter writer, SubscribeRoomState_Args value) {
			writer.WriteString(0, value.RoomName);
		}
		public SubscribeRoomState_Args Deserialize(FlatBufferReader reader) {
			var result = new SubscribeRoomState_Args();
			result.RoomName = reader.ReadString(0);
			return result;
		}
	}
}

public sealed class ServerRpcDispatcher : IRpcDispatcher {
	public static ServerRpcDispatcher Instance { get; } = new ServerRpcDispatcher();

	private static readonly Dictionary<string, System.Type> _parameterTypes = new()
	{
		["server.status"] = null,
		["server.connect"] = typeof(Connect_Args),
		["server.disconnect"] = null,
		["server.join_room"] = typeof(JoinRoom_Args),
		["server.set_client_name"] = typeof(SetClientName_Args),
		["server.set_member_state"] = typeof(SetMemberState_Args),
		["server.leave_room"] = typeof(LeaveRoom_Args),
		["server.list_rooms"] = typeof(ListRooms_Args),
		["server.create_room"] = typeof(CreateRoom_Args),
		["server.get_room_info"] = typeof(GetRoomInfo_Args),
		["server.enable_sync"] = typeof(EnableSync_Args),
		["server.disable_sync"] = null,
		["server.update_config"] = typeof(UpdateConfig_Args),
		["server.update_member_display_name"] = typeof(UpdateMemberDisplayName_Args),
		["server.claim_host"] = typeof(ClaimHost_Args),
		["server.release_host"] = typeof(ReleaseHost_Args),
		["server.get_server_debug"] = null,
		["server.set_server_debug_key"] = typeof(SetServerDebugKey_Args),
		["server.clear_server_logs"] = null,
		["server.get_mirror_status"] = null,
		["server.enable_mirror_receive"] = null,
		["server.disable_mirror_receive"] = null,
		["server.set_broadcast_camera"] = typeof(SetBroadcastCamera_Args),
		["server.set_camera_follow"] = typeof(SetCameraFollow_Args),
		["server.subscribe_room_state"] = typeof(SubscribeRoomState_Args)
	};
	public IReadOnlyDictionary<string, System.Type> ParameterTypes => _parameterTypes;

	public async Task<object> InvokeAsync(object implementation, string method, object args) {
		var impl = (IServerRpc)implementation;
		return method switch {
			"server.status" => await impl.Status(),
			"server.connect" => await impl.Connect((args as global::MiviDex.Web.Rpc.Generated.Connect_Args ?? throw RpcException.BadRequest("Method 'server.connect' requires arguments of type 'Connect_Args'")).ServerUrl),
			"server.disconnect" => await new System.Func<Task<object>>(async Task<object> () => { await impl.Disconnect(); return null!; })(),
			"server.join_room" => await impl.JoinRoom((args as global::MiviDex.Web.Rpc.Generated.JoinRoom_Args ?? throw RpcException.BadRequest("Method 'server.join_room' requires arguments of type 'JoinRoom_Args'")).RoomName, (args as global::MiviDex.Web.Rpc.Generated.JoinRoom_Args ?? throw RpcException.BadRequest("Method 'server.join_room' requires arguments of type 'JoinRoom_Args'")).Password, (args as global::MiviDex.Web.Rpc.Generated.JoinRoom_Args ?? throw RpcException.BadRequest("Method 'server.join_room' requires arguments of type 'JoinRoom_Args'")).ClientName, (args as global::MiviDex.Web.Rpc.Generated.JoinRoom_Args ?? throw RpcException.BadRequest("Method 'server.join_room' requires arguments of type 'JoinRoom_Args'")).IsHost),
			"server.set_client_name" => await new System.Func<Task<object>>(async Task<object> () => { await impl.SetClientName((args as global::MiviDex.Web.Rpc.Generated.SetClientName_Args ?? throw RpcException.BadRequest("Method 'server.set_client_name' requires arguments of type 'SetClientName_Args'")).RoomName, (args as global::MiviDex.Web.Rpc.Generated.SetClientName_Args ?? throw RpcException.BadRequest("Method 'server.set_client_name' requires arguments of type 'SetClientName_Args'")).ClientName); return null!; })(),
			"server.set_member_state" => await new System.Func<Task<object>>(async Task<object> () => { await impl.SetMemberState((args as global::MiviDex.Web.Rpc.Generated.SetMemberState_Args ?? throw RpcException.BadRequest("Method 'server.set_member_state' requires arguments of type 'SetMemberState_Args'")).RoomName, (args as global::MiviDex.Web.Rpc.Generated.SetMemberState_Args ?? throw RpcException.BadRequest("Method 'server.set_member_state' requires arguments of type 'SetMemberState_Args'")).State); return null!; })(),
			"server.leave_room" => await new System.Func<Task<object>>(async Task<object> () => { await impl.LeaveRoom((args as global::MiviDex.Web.Rpc.Generated.LeaveRoom_Args ?? throw RpcException.BadRequest("Method 'server.leave_room' requires arguments of type 'LeaveRoom_Args'")).RoomName); return null!; })(),
			"server.list_rooms" => await impl.ListRooms((args as global::MiviDex.Web.Rpc.Generated.ListRooms_Args ?? throw RpcException.BadRequest("Method 'server.list_rooms' requires arguments of type 'ListRooms_Args'")).RoomType),
			"server.create_room" => await impl.CreateRoom((args as global::MiviDex.Web.Rpc.Generated.CreateRoom_Args ?? throw RpcException.BadRequest("Method 'server.create_room' requires arguments of type 'CreateRoom_Args'")).RoomType, (args as global::MiviDex.Web.Rpc.Generated.CreateRoom_Args)?.RoomName, (args as global::MiviDex.Web.Rpc.Generated.CreateRoom_Args)?.Password),
			"server.get_room_info" => await impl.GetRoomInfo((args as global::MiviDex.Web.Rpc.Generated.GetRoomInfo_Args ?? throw RpcException.BadRequest("Method 'server.get_room_info' requires arguments of type 'GetRoomInfo_Args'")).RoomName),
			"server.enable_sync" => await impl.EnableSync((args as global::MiviDex.Web.Rpc.Generated.EnableSync_Args ?? throw RpcException.BadRequest("Method 'server.enable_sync' requires arguments of type 'EnableSync_Args'")).RoomName),
			"server.disable_sync" => await new System.Func<Task<object>>(async Task<object> () => { await impl.DisableSync(); return null!; })(),
			"server.update_config" => await new System.Func<Task<object>>(async Task<object> () => { await impl.UpdateConfig((args as global::MiviDex.Web.Rpc.Generated.UpdateConfig_Args)?.ServerUrl, (args as global::MiviDex.Web.Rpc.Generated.UpdateConfig_Args)?.AutoConnect ?? throw RpcException.BadRequest("Method 'server.update_config' requires arguments of type 'UpdateConfig_Args'")); return null!; })(),
			"server.update_member_display_name" => await new System.Func<Task<object>>(async Task<object> () => { await impl.UpdateMemberDisplayName((args as global::MiviDex.Web.Rpc.Generated.UpdateMemberDisplayName_Args ?? throw RpcException.BadRequest("Method 'server.update_member_display_name' requires arguments of type 'UpdateMemberDisplayName_Args'")).DisplayName); return null!; })(),
			"server.claim_host" => await new System.Func<Task<object>>(async Task<object> () => { await impl.ClaimHost((args as global::MiviDex.Web.Rpc.Generated.ClaimHost_Args ?? throw RpcException.BadRequest("Method 'server.claim_host' requires arguments of type 'ClaimHost_Args'")).RoomName); return null!; })(),
			"server.release_host" => await new System.Func<Task<object>>(async Task<object> () => { await impl.ReleaseHost((args as global::MiviDex.Web.Rpc.Generated.ReleaseHost_Args ?? throw RpcException.BadRequest("Method 'server.release_host' requires arguments of type 'ReleaseHost_Args'")).RoomName); return null!; })(),
			"server.get_server_debug" => await impl.GetServerDebug(),
			"server.set_server_debug_key" => await new System.Func<Task<object>>(async Task<object> () => { await impl.SetServerDebugKey((args as global::MiviDex.Web.Rpc.Generated.SetServerDebugKey_Args ?? throw RpcException.BadRequest("Method 'server.set_server_debug_key' requires arguments of type 'SetServerDebugKey_Args'")).ApiKey); return null!; })(),
			"server.clear_server_logs" => await new System.Func<Task<object>>(async Task<object> () => { await impl.ClearServerLogs(); return null!; })(),
			"server.get_mirror_status" => await impl.GetMirrorStatus(),
			"server.enable_mirror_receive" => await new System.Func<Task<object>>(async Task<object> () => { await impl.EnableMirrorReceive(); return null!; })(),
			"server.disable_mirror_receive" => await new System.Func<Task<object>>(async Task<object> () => { await impl.DisableMirrorReceive(); return null!; })(),
			"server.set_broadcast_camera" => await new System.Func<Task<object>>(async Task<object> () => { await impl.SetBroadcastCamera((args as global::MiviDex.Web.Rpc.Generated.SetBroadcastCamera_Args)?.Enabled ?? throw RpcException.BadRequest("Method 'server.set_broadcast_camera' requires arguments of type 'SetBroadcastCamera_Args'")); return null!; })(),
			"server.set_camera_follow" => await new System.Func<Task<object>>(async Task<object> () => { await impl.SetCameraFollow((args as global::MiviDex.Web.Rpc.Generated.SetCameraFollow_Args)?.Enabled ?? throw RpcException.BadRequest("Method 'server.set_camera_follow' requires arguments of type 'SetCameraFollow_Args'")); return null!; })(),
			"server.subscribe_room_state" => impl.SubscribeRoomState((args as global::MiviDex.Web.Rpc.Generated.SubscribeRoomState_Args ?? throw RpcException.BadRequest("Method 'server.subscribe_room_state' requires arguments of type 'SubscribeRoomState_Args'")).RoomName),
			_ => throw new System.InvalidOperationException($"Unknown method: {method}")
		};
	}

	public bool IsSubscription(string method) => method switch {
		"server.status" => false,
		"server.connect" => false,
		"server.disconnect" => false,
		"server.join_room" => false,
		"server.set_client_name" => false,
		"server.set_member_state" => false,
		"server.leave_room" => false,
		"server.list_rooms" => false,
		"server.create_room" => false,
		"server.get_room_info" => false,
		"server.enable_sync" => false,
		"server.disable_sync" => false,
		"server.update_config" => false,
		"server.update_member_display_name" => false,
		"server.claim_host" => false,
		"server.release_host" => false,
		"server.get_server_debug" => false,
		"server.set_server_debug_key" => false,
		"server.clear_server_logs" => false,
		"server.get_mirror_status" => false,
		"server.enable_mirror_receive" => false,
		"server.disable_mirror_receive" => false,
		"server.set_broadcast_camera" => false,
		"server.set_camera_follow" => false,
		"server.subscribe_room_state" => true,
		_ => false
	};
	public string GetChannel(string method) => method switch {
		"server.status" => null,
		"server.connect" => null,
		"server.disconnect" => null,
		"server.join_room" => null,
		"server.set_client_name" => null,
		"server.set_member_state" => null,
		"server.leave_room" => null,
		"server.list_rooms" => null,
		"server.create_room" => null,
		"server.get_room_info" => null,
		"server.enable_sync" => null,
		"server.disable_sync" => null,
		"server.update_config" => null,
		"server.update_member_display_name" => null,
		"server.claim_host" => null,
		"server.release_host" => null,
		"server.get_server_debug" => null,
		"server.set_server_debug_key" => null,
		"server.clear_server_logs" => null,
		"server.get_mirror_status" => null,
		"server.enable_mirror_receive" => null,
		"server.disable_mirror_receive" => null,
		"server.set_broadcast_camera" => null,
		"server.set_camera_follow" => null,
		"server.subscribe_room_state" => "server.events",
		_ => null
	};
	public bool RequiresAuth(string method) => true;
}
