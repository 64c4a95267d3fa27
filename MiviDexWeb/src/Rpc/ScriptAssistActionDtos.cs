using MiviDex.Rpc;

namespace MiviDex.Web.Rpc;

/// <summary>
/// Result of the GetScriptApi action — the full Lua API as JSON.
/// </summary>
public class ScriptApiResultDto : IRpcSerializable<ScriptApiResultDto>
{
	/// <summary>
	/// The API catalog serialized as JSON text.
	/// </summary>
	public string ApiJson { get; set; } = "";

	public static IRpcSerializer<ScriptApiResultDto> Serializer { get; } = new ScriptApiResultDto__Serializer();
	private sealed class ScriptApiResultDto__Serializer : IRpcSerializer<ScriptApiResultDto>
	{
		public RpcBuffer Serialize(ScriptApiResultDto value)
		{
			FlatBufferWriter __b = new FlatBufferWriter();
			WriteFields(__b, value);
			// The whole catalog goes as one JSON string in slot 0. Its structure is opaque to this
			// serializer and is parsed elsewhere.
			return __b.Finish(1);
		}

		public void WriteFields(FlatBufferWriter writer, ScriptApiResultDto value)
		{
			writer.WriteString(0, value.ApiJson);
		}

		public ScriptApiResultDto Deserialize(FlatBufferReader reader)
		{
			var result = new ScriptApiResultDto();
			result.ApiJson = reader.ReadString(0);
			return result;
		}
	}
}

/// <summary>
/// Settings payload for the AI panel: coding agent and local completion.
/// </summary>
public class ScriptAiSettingsDto : IRpcSerializable<ScriptAiSettingsDto>
{
	/// <summary>
	/// Whether the coding-agent integration is enabled.
	/// </summary>
	public bool AgentEnabled { get; set; }

	/// <summary>
	/// Agent provider name (claude or codex).
	/// </summary>
	public string AgentProvider { get; set; } = "codex";

	/// <summary>
	/// Agent executable name or path.
	/// </summary>
	public string AgentExecutable { get; set; } = "codex";

	/// <summary>
	/// Optional model identifier (empty uses the agent default).
	/// </summary>
	public string AgentModel { get; set; } = "";

	/// <summary>
	/// Per-prompt timeout in seconds.
	/// </summary>
	public int AgentTimeoutSeconds { get; set; } = 300;

	/// <summary>
	/// Agent may read the scene graph via MCP.
	/// </summary>
	public bool AgentReadScene { get; set; } = true;

	/// <summary>
	/// Agent may read assets via MCP.
	/// </summary>
	public bool AgentReadAssets { get; set; } = true;

	/// <summary>
	/// Agent may read game console output via MCP.
	/// </summary>
	public bool AgentReadConsole { get; set; } = true;

	/// <summary>
	/// Agent may rewrite scripts via MCP.
	/// </summary>
	public bool AgentWriteScripts { get; set; }

	/// <summary>
	/// Agent may create/delete/rename entities via MCP.
	/// </summary>
	public bool AgentWriteEntities { get; set; }

	/// <summary>
	/// Agent may edit components via MCP.
	/// </summary>
	public bool AgentWriteComponents { get; set; }

	/// <summary>
	/// Agent may save the scene via MCP.
	/// </summary>
	public bool AgentSaveScene { get; set; }

	/// <summary>
	/// Whether the local completion model is enabled.
	/// </summary>
	public bool CompletionEnabled { get; set; }

	/// <summary>
	/// Completion server base endpoint.
	/// </summary>
	public string CompletionEndpoint { get; set; } = "http://127.0.0.1:11434";

	/// <summary>
	/// Completion model identifier.
	/// </summary>
	public string CompletionModel { get; set; } = "qwen2.5-coder:1.5b-base";

	public static IRpcSerializer<ScriptAiSettingsDto> Serializer { get; } = new ScriptAiSettingsDto__Serializer();
	private sealed class ScriptAiSettingsDto__Serializer : IRpcSerializer<ScriptAiSettingsDto>
	{
		public RpcBuffer Serialize(ScriptAiSettingsDto value)
		{
			FlatBufferWriter __b = new FlatBufferWriter();
			WriteFields(__b, value);
			// Fifteen slots (0–14) are written below, so Finish gets 15. A new setting goes at
			// slot 15, and this count rises to 16.
			return __b.Finish(15);
		}

		public void WriteFields(FlatBufferWriter writer, ScriptAiSettingsDto value)
		{
			writer.WriteBool(0, value.AgentEnabled);
			writer.WriteString(1, value.AgentProvider);
			writer.WriteString(2, value.AgentExecutable);
			writer.WriteString(3, value.AgentModel);
			// The timeout is an int count of seconds. For example, the 300 default is five minutes
			// per prompt.
			writer.WriteInt(4, value.AgentTimeoutSeconds);
			writer.WriteBool(5, value.AgentReadScene);
			writer.WriteBool(6, value.AgentReadAssets);
			writer.WriteBool(7, value.AgentReadConsole);
			writer.WriteBool(8, value.AgentWriteScripts);
			writer.WriteBool(9, value.AgentWriteEntities);
			writer.WriteBool(10, value.AgentWriteComponents);
			writer.WriteBool(11, value.AgentSaveScene);
			// The bool permission flags sit at slots 5–12. Reordering them would silently grant or
			// deny the wrong capability on the other side.
			writer.WriteBool(12, value.CompletionEnabled);
			writer.WriteString(13, value.CompletionEndpoint);
			writer.WriteString(14, value.CompletionModel);
		}

		public ScriptAiSettingsDto Deserialize(FlatBufferReader reader)
		{
			// Every property below is set from the buffer. The initializer defaults (such as the
			// timeout of 300 and the read flags of true) are replaced by whatever was written, not
			// merged with it.
			var result = new ScriptAiSettingsDto();
			result.AgentEnabled = reader.ReadBool(0);
			result.AgentProvider = reader.ReadString(1);
			result.AgentExecutable = reader.ReadString(2);
			result.AgentModel = reader.ReadString(3);
			result.AgentTimeoutSeconds = reader.ReadInt(4);
			result.AgentReadScene = reader.ReadBool(5);
			result.AgentReadAssets = reader.ReadBool(6);
			result.AgentReadConsole = reader.ReadBool(7);
			result.AgentWriteScripts = reader.ReadBool(8);
			result.AgentWriteEntities = reader.ReadBool(9);
			result.AgentWriteComponents = reader.ReadBool(10);
			result.AgentSaveScene = reader.ReadBool(11);
			result.CompletionEnabled = reader.ReadBool(12);
			// The endpoint is passed through as text, with no parsing or validation in this
			// serializer.
			result.CompletionEndpoint = reader.ReadString(13);
			result.CompletionModel = reader.ReadString(14);
			return result;
		}
	}
}

/// <summary>
/// One health probe summary.
/// </summary>
public class ScriptAiHealthPartDto : IRpcSerializable<ScriptAiHealthPartDto>
{
	/// <summary>
	/// Whether the target is reachable / installed.
	/// </summary>
	public bool Ready { get; set; }

	/// <summary>
	/// Human-readable status or error message.
	/// </summary>
	public string Message { get; set; } = "";

	public static IRpcSerializer<ScriptAiHealthPartDto> Serializer { get; } = new ScriptAiHealthPartDto__Serializer();
	private sealed class ScriptAiHealthPartDto__Serializer : IRpcSerializer<ScriptAiHealthPartDto>
	{
		public RpcBuffer Serialize(ScriptAiHealthPartDto value)
		{
			FlatBufferWriter __b = new FlatBufferWriter();
			WriteFields(__b, value);
			// Two slots (Ready, Message), so Finish gets 2.
			return __b.Finish(2);
		}

		public void WriteFields(FlatBufferWriter writer, ScriptAiHealthPartDto value)
		{
			writer.WriteBool(0, value.Ready);
			writer.WriteString(1, value.Message);
		}

		public ScriptAiHealthPartDto Deserialize(FlatBufferReader reader)
		{
			var result = new ScriptAiHealthPartDto();
			result.Ready = reader.ReadBool(0);
			result.Message = reader.ReadString(1);
			return result;
		}
	}
}
