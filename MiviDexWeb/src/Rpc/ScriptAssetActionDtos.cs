/*
 * Defines the result payloads for listing and reading assets, listing asset folders, and listing
 * and installing fonts, plus the asset and font entry tables those lists carry. Each type exposes
 * a stateless serializer through a static Serializer property. Serialize wraps WriteFields in a
 * new FlatBufferWriter and finishes with the slot count, while Deserialize reads each property
 * back from the same numbered slot into a fresh instance. AssetListResultDto and
 * FontCatalogResultDto nest entry tables by calling the entry type's WriteFields and Deserialize
 * for each element. Vector fields fall back to empty lists when absent.
 */
using MiviDex.Rpc;

namespace MiviDex.Web.Rpc;

/// <summary>
/// One asset inside a game folder.
/// </summary>
public class AssetInfoDto : IRpcSerializable<AssetInfoDto>
{
	/// <summary>
	/// Asset name without its extension.
	/// </summary>
	public string Name { get; set; } = "";

	/// <summary>
	/// Asset kind (script, dialogue, image, and so on).
	/// </summary>
	public string Type { get; set; } = "";

	/// <summary>
	/// Size in bytes.
	/// </summary>
	public long Size { get; set; }

	/// <summary>
	/// Path relative to the game root (empty at the root).
	/// </summary>
	public string FolderPath { get; set; } = "";

	/// <summary>
	/// Stateless singleton that AssetListResultDto reuses for every element it writes and reads.
	/// </summary>
	public static IRpcSerializer<AssetInfoDto> Serializer { get; } = new AssetInfoDto__Serializer();
	private sealed class AssetInfoDto__Serializer : IRpcSerializer<AssetInfoDto>
	{
		public RpcBuffer Serialize(AssetInfoDto value)
		{
			FlatBufferWriter __b = new FlatBufferWriter();
			WriteFields(__b, value);
			// Four slots, 0 through 3, matching the four Write calls below.
			return __b.Finish(4);
		}

		public void WriteFields(FlatBufferWriter writer, AssetInfoDto value)
		{
			writer.WriteString(0, value.Name);
			writer.WriteString(1, value.Type);
			// Size goes through WriteLong, the 64-bit writer, so files over 2 GB keep their full
			// byte count. The reader must use ReadLong on slot 2 to match.
			writer.WriteLong(2, value.Size);
			// FolderPath sits in slot 3 after Size. Slot numbers, not declaration order, tie each
			// property to its reader call, so renumbering one side alone misreads fields.
			writer.WriteString(3, value.FolderPath);
		}

		public AssetInfoDto Deserialize(FlatBufferReader reader)
		{
			var result = new AssetInfoDto();
			// Properties are read back by slot, so each Read index here must equal the Write index
			// used for the same property.
			result.Name = reader.ReadString(0);
			result.Type = reader.ReadString(1);
			result.Size = reader.ReadLong(2);
			result.FolderPath = reader.ReadString(3);
			return result;
		}
	}
}

/// <summary>
/// Result of the ListAssets action.
/// </summary>
public class AssetListResultDto : IRpcSerializable<AssetListResultDto>
{
	public IList<AssetInfoDto> Assets { get; set; } = [];

	public static IRpcSerializer<AssetListResultDto> Serializer { get; } = new AssetListResultDto__Serializer();
	private sealed class AssetListResultDto__Serializer : IRpcSerializer<AssetListResultDto>
	{
		public RpcBuffer Serialize(AssetListResultDto value)
		{
			FlatBufferWriter __b = new FlatBufferWriter();
			WriteFields(__b, value);
			return __b.Finish(1);
		}

		public void WriteFields(FlatBufferWriter writer, AssetListResultDto value)
		{
			// Each AssetInfoDto is written as a nested table through its WriteFields into this
			// writer, rather than as a standalone buffer.
			writer.WriteTableVector<AssetInfoDto>(0, value.Assets, (w, v) => AssetInfoDto.Serializer.WriteFields(w, v));
		}

		public AssetListResultDto Deserialize(FlatBufferReader reader)
		{
			var result = new AssetListResultDto();
			// A null vector from slot 0 becomes an empty list, so Assets is never null after
			// deserialization.
			result.Assets = reader.ReadTableVector<AssetInfoDto>(0, (r) => AssetInfoDto.Serializer.Deserialize(r)) ?? [];
			return result;
		}
	}
}

/// <summary>
/// Result of the ListAssetFolders action.
/// </summary>
public class AssetFolderListResultDto : IRpcSerializable<AssetFolderListResultDto>
{
	public IList<string> Folders { get; set; } = [];

	public static IRpcSerializer<AssetFolderListResultDto> Serializer { get; } = new AssetFolderListResultDto__Serializer();
	private sealed class AssetFolderListResultDto__Serializer : IRpcSerializer<AssetFolderListResultDto>
	{
		public RpcBuffer Serialize(AssetFolderListResultDto value)
		{
			FlatBufferWriter __b = new FlatBufferWriter();
			WriteFields(__b, value);
			return __b.Finish(1);
		}

		public void WriteFields(FlatBufferWriter writer, AssetFolderListResultDto value)
		{
			// Folders is a plain string vector, not a table vector, so no element serializer is
			// needed.
			writer.WriteStringVector(0, value.Folders);
		}

		public AssetFolderListResultDto Deserialize(FlatBufferReader reader)
		{
			var result = new AssetFolderListResultDto();
			// Same null-to-empty fallback as the table vectors, so an absent slot yields an empty
			// Folders list.
			result.Folders = reader.ReadStringVector(0) ?? [];
			return result;
		}
	}
}

/// <summary>
/// Result of the ReadAsset action — an asset's bytes, base64-encoded.
/// </summary>
public class AssetContentResultDto : IRpcSerializable<AssetContentResultDto>
{
	/// <summary>
	/// Asset name without its extension.
	/// </summary>
	public string Name { get; set; } = "";

	/// <summary>
	/// File extension including the leading dot.
	/// </summary>
	public string Extension { get; set; } = "";

	/// <summary>
	/// The asset file's bytes, base64-encoded.
	/// </summary>
	public string ContentB64 { get; set; } = "";

	public static IRpcSerializer<AssetContentResultDto> Serializer { get; } = new AssetContentResultDto__Serializer();
	private sealed class AssetContentResultDto__Serializer : IRpcSerializer<AssetContentResultDto>
	{
		public RpcBuffer Serialize(AssetContentResultDto value)
		{
			FlatBufferWriter __b = new FlatBufferWriter();
			WriteFields(__b, value);
			// Three string slots hold the name, the extension and the base64 content.
			return __b.Finish(3);
		}

		public void WriteFields(FlatBufferWriter writer, AssetContentResultDto value)
		{
			writer.WriteString(0, value.Name);
			writer.WriteString(1, value.Extension);
			// The content travels as base64 text in a string slot, and nothing here decodes it to
			// bytes.
			writer.WriteString(2, value.ContentB64);
		}

		public AssetContentResultDto Deserialize(FlatBufferReader reader)
		{
			var result = new AssetContentResultDto();
			result.Name = reader.ReadString(0);
			result.Extension = reader.ReadString(1);
			result.ContentB64 = reader.ReadString(2);
			return result;
		}
	}
}

/// <summary>
/// One font in the catalog.
/// </summary>
public class FontCatalogEntryDto : IRpcSerializable<FontCatalogEntryDto>
{
	/// <summary>
	/// Font family name — the value text styling references.
	/// </summary>
	public string Name { get; set; } = "";

	/// <summary>
	/// Origin group: google, uploaded, or system.
	/// </summary>
	public string Source { get; set; } = "";

	public static IRpcSerializer<FontCatalogEntryDto> Serializer { get; } = new FontCatalogEntryDto__Serializer();
	private sealed class FontCatalogEntryDto__Serializer : IRpcSerializer<FontCatalogEntryDto>
	{
		public RpcBuffer Serialize(FontCatalogEntryDto value)
		{
			FlatBufferWriter __b = new FlatBufferWriter();
			WriteFields(__b, value);
			// Two slots, Name and Source. The same entry type fills all three catalog groups.
			return __b.Finish(2);
		}

		public void WriteFields(FlatBufferWriter writer, FontCatalogEntryDto value)
		{
			writer.WriteString(0, value.Name);
			// Source is written as free text, and nothing here restricts it to the three group
			// names.
			writer.WriteString(1, value.Source);
		}

		public FontCatalogEntryDto Deserialize(FlatBufferReader reader)
		{
			var result = new FontCatalogEntryDto();
			result.Name = reader.ReadString(0);
			result.Source = reader.ReadString(1);
			return result;
		}
	}
}

/// <summary>
/// Result of the ListFonts action.
/// </summary>
public class FontCatalogResultDto : IRpcSerializable<FontCatalogResultDto>
{
	public IList<FontCatalogEntryDto> Google { get; set; } = [];
	public IList<FontCatalogEntryDto> Uploaded { get; set; } = [];
	public IList<FontCatalogEntryDto> System { get; set; } = [];

	public static IRpcSerializer<FontCatalogResultDto> Serializer { get; } = new FontCatalogResultDto__Serializer();
	private sealed class FontCatalogResultDto__Serializer : IRpcSerializer<FontCatalogResultDto>
	{
		public RpcBuffer Serialize(FontCatalogResultDto value)
		{
			FlatBufferWriter __b = new FlatBufferWriter();
			WriteFields(__b, value);
			// Three slots, one per catalog group, each a vector of FontCatalogEntryDto tables.
			return __b.Finish(3);
		}

		public void WriteFields(FlatBufferWriter writer, FontCatalogResultDto value)
		{
			// Google, Uploaded and System occupy slots 0, 1 and 2, and each element is written
			// with the entry type's WriteFields.
			writer.WriteTableVector<FontCatalogEntryDto>(0, value.Google, (w, v) => FontCatalogEntryDto.Serializer.WriteFields(w, v));
			writer.WriteTableVector<FontCatalogEntryDto>(1, value.Uploaded, (w, v) => FontCatalogEntryDto.Serializer.WriteFields(w, v));
			writer.WriteTableVector<FontCatalogEntryDto>(2, value.System, (w, v) => FontCatalogEntryDto.Serializer.WriteFields(w, v));
		}

		public FontCatalogResultDto Deserialize(FlatBufferReader reader)
		{
			var result = new FontCatalogResultDto();
			// Each group falls back to an empty list independently, so a catalog with only
			// uploaded fonts still yields non-null Google and System lists.
			result.Google = reader.ReadTableVector<FontCatalogEntryDto>(0, (r) => FontCatalogEntryDto.Serializer.Deserialize(r)) ?? [];
			result.Uploaded = reader.ReadTableVector<FontCatalogEntryDto>(1, (r) => FontCatalogEntryDto.Serializer.Deserialize(r)) ?? [];
			result.System = reader.ReadTableVector<FontCatalogEntryDto>(2, (r) => FontCatalogEntryDto.Serializer.Deserialize(r)) ?? [];
			return result;
		}
	}
}

/// <summary>
/// Result of the InstallFont action.
/// </summary>
public class FontInstallResultDto : IRpcSerializable<FontInstallResultDto>
{
	/// <summary>
	/// Installed font family name.
	/// </summary>
	public string Name { get; set; } = "";

	/// <summary>
	/// Origin group — always uploaded.
	/// </summary>
	public string Source { get; set; } = "uploaded";

	public static IRpcSerializer<FontInstallResultDto> Serializer { get; } = new FontInstallResultDto__Serializer();
	private sealed class FontInstallResultDto__Serializer : IRpcSerializer<FontInstallResultDto>
	{
		public RpcBuffer Serialize(FontInstallResultDto value)
		{
			FlatBufferWriter __b = new FlatBufferWriter();
			WriteFields(__b, value);
			// Two slots, identical in layout to FontCatalogEntryDto, though the two types keep
			// separate serializers.
			return __b.Finish(2);
		}

		public void WriteFields(FlatBufferWriter writer, FontInstallResultDto value)
		{
			writer.WriteString(0, value.Name);
			writer.WriteString(1, value.Source);
		}

		public FontInstallResultDto Deserialize(FlatBufferReader reader)
		{
			var result = new FontInstallResultDto();
			result.Name = reader.ReadString(0);
			// The initializer's uploaded default never decides the deserialized value, because
			// slot 1 overwrites it with whatever string it holds.
			result.Source = reader.ReadString(1);
			return result;
		}
	}
}
