/*
 * Defines the result payloads for the scene, script-error, script-library, prefab and export
 * actions, and gives each a private serializer exposed through a static Serializer singleton.
 * Serialize opens a fresh FlatBufferWriter, lets WriteFields fill the numbered slots and finishes
 * with the slot count. Deserialize reads the same slots back into a new instance. The four list
 * results write their elements through the element type's own WriteFields. On read, a missing
 * vector becomes an empty list rather than null.
 */
using MiviDex.Rpc;

namespace MiviDex.Web.Rpc;

/// <summary>
/// Result of the ListScenes action.
/// </summary>
public class SceneListResultDto : IRpcSerializable<SceneListResultDto>
{
	public IList<SceneSummaryDto> Scenes { get; set; } = [];

	/// <summary>
	/// One shared serializer instance per type. The nested class holds no fields, so callers can
	/// reuse it across calls.
	/// </summary>
	public static IRpcSerializer<SceneListResultDto> Serializer { get; } = new SceneListResultDto__Serializer();
	private sealed class SceneListResultDto__Serializer : IRpcSerializer<SceneListResultDto>
	{
		public RpcBuffer Serialize(SceneListResultDto value)
		{
			FlatBufferWriter __b = new FlatBufferWriter();
			WriteFields(__b, value);
			// The argument 1 is the number of field slots written in WriteFields. Each serializer
			// here passes its own slot count, so adding a property means raising it.
			return __b.Finish(1);
		}

		public void WriteFields(FlatBufferWriter writer, SceneListResultDto value)
		{
			// Slot 0 holds the vector. Each element is written by SceneSummaryDto's WriteFields
			// into this same writer, whereas calling its Serialize would start a separate buffer.
			writer.WriteTableVector<SceneSummaryDto>(0, value.Scenes, (w, v) => SceneSummaryDto.Serializer.WriteFields(w, v));
		}

		public SceneListResultDto Deserialize(FlatBufferReader reader)
		{
			var result = new SceneListResultDto();
			// The ?? [] keeps Scenes non-null when the reader returns null for slot 0, matching
			// the initializer's empty default.
			result.Scenes = reader.ReadTableVector<SceneSummaryDto>(0, (r) => SceneSummaryDto.Serializer.Deserialize(r)) ?? [];
			return result;
		}
	}
}

/// <summary>
/// Result of the ReportScriptErrors action.
/// </summary>
public class ScriptErrorListResultDto : IRpcSerializable<ScriptErrorListResultDto>
{
	public IList<ScriptErrorDto> Errors { get; set; } = [];

	public static IRpcSerializer<ScriptErrorListResultDto> Serializer { get; } = new ScriptErrorListResultDto__Serializer();
	private sealed class ScriptErrorListResultDto__Serializer : IRpcSerializer<ScriptErrorListResultDto>
	{
		public RpcBuffer Serialize(ScriptErrorListResultDto value)
		{
			FlatBufferWriter __b = new FlatBufferWriter();
			WriteFields(__b, value);
			return __b.Finish(1);
		}

		public void WriteFields(FlatBufferWriter writer, ScriptErrorListResultDto value)
		{
			writer.WriteTableVector<ScriptErrorDto>(0, value.Errors, (w, v) => ScriptErrorDto.Serializer.WriteFields(w, v));
		}

		public ScriptErrorListResultDto Deserialize(FlatBufferReader reader)
		{
			var result = new ScriptErrorListResultDto();
			// Same null-to-empty rule as the other list results. The slot index 0 must match the
			// one WriteFields uses.
			result.Errors = reader.ReadTableVector<ScriptErrorDto>(0, (r) => ScriptErrorDto.Serializer.Deserialize(r)) ?? [];
			return result;
		}
	}
}

/// <summary>
/// Result of the ListScriptLibrary action.
/// </summary>
public class ScriptLibraryResultDto : IRpcSerializable<ScriptLibraryResultDto>
{
	public IList<ScriptAssetDto> Assets { get; set; } = [];

	public static IRpcSerializer<ScriptLibraryResultDto> Serializer { get; } = new ScriptLibraryResultDto__Serializer();
	private sealed class ScriptLibraryResultDto__Serializer : IRpcSerializer<ScriptLibraryResultDto>
	{
		public RpcBuffer Serialize(ScriptLibraryResultDto value)
		{
			FlatBufferWriter __b = new FlatBufferWriter();
			WriteFields(__b, value);
			return __b.Finish(1);
		}

		public void WriteFields(FlatBufferWriter writer, ScriptLibraryResultDto value)
		{
			writer.WriteTableVector<ScriptAssetDto>(0, value.Assets, (w, v) => ScriptAssetDto.Serializer.WriteFields(w, v));
		}

		public ScriptLibraryResultDto Deserialize(FlatBufferReader reader)
		{
			var result = new ScriptLibraryResultDto();
			result.Assets = reader.ReadTableVector<ScriptAssetDto>(0, (r) => ScriptAssetDto.Serializer.Deserialize(r)) ?? [];
			return result;
		}
	}
}

/// <summary>
/// Result of the ListPrefabs action.
/// </summary>
public class PrefabListResultDto : IRpcSerializable<PrefabListResultDto>
{
	public IList<PrefabDto> Prefabs { get; set; } = [];

	public static IRpcSerializer<PrefabListResultDto> Serializer { get; } = new PrefabListResultDto__Serializer();
	private sealed class PrefabListResultDto__Serializer : IRpcSerializer<PrefabListResultDto>
	{
		public RpcBuffer Serialize(PrefabListResultDto value)
		{
			FlatBufferWriter __b = new FlatBufferWriter();
			WriteFields(__b, value);
			return __b.Finish(1);
		}

		public void WriteFields(FlatBufferWriter writer, PrefabListResultDto value)
		{
			// Elements go through PrefabDto's WriteFields, so each prefab becomes a nested table
			// inside this buffer.
			writer.WriteTableVector<PrefabDto>(0, value.Prefabs, (w, v) => PrefabDto.Serializer.WriteFields(w, v));
		}

		public PrefabListResultDto Deserialize(FlatBufferReader reader)
		{
			var result = new PrefabListResultDto();
			result.Prefabs = reader.ReadTableVector<PrefabDto>(0, (r) => PrefabDto.Serializer.Deserialize(r)) ?? [];
			return result;
		}
	}
}

/// <summary>
/// Result of the ExportGame action — the zipped game, base64-encoded.
/// </summary>
public class ExportResultDto : IRpcSerializable<ExportResultDto>
{
	/// <summary>
	/// The zip archive, base64-encoded.
	/// </summary>
	public string FileDataB64 { get; set; } = "";

	public static IRpcSerializer<ExportResultDto> Serializer { get; } = new ExportResultDto__Serializer();
	private sealed class ExportResultDto__Serializer : IRpcSerializer<ExportResultDto>
	{
		public RpcBuffer Serialize(ExportResultDto value)
		{
			FlatBufferWriter __b = new FlatBufferWriter();
			WriteFields(__b, value);
			return __b.Finish(1);
		}

		public void WriteFields(FlatBufferWriter writer, ExportResultDto value)
		{
			// Written as a single string at slot 0, so the whole base64 archive travels inside one
			// buffer with no chunking here.
			writer.WriteString(0, value.FileDataB64);
		}

		public ExportResultDto Deserialize(FlatBufferReader reader)
		{
			var result = new ExportResultDto();
			// The value from slot 0 replaces the empty initializer outright. Unlike the list
			// results, no fallback is applied.
			result.FileDataB64 = reader.ReadString(0);
			return result;
		}
	}
}
