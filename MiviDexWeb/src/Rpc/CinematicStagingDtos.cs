/*
 * RPC records for cinematic staging state, staging events, playback settings, font lists and
 * camera sequence listings, summaries, details and tracks. Each record has a nested serializer.
 * WriteFields writes each property into a numbered field slot, and Deserialize reads the same
 * slots back. Serialize wraps WriteFields in a new FlatBufferWriter and calls Finish with the slot
 * count. Nested records are written by calling the child serializer's WriteFields inside
 * WriteTableVector, so list, summary and detail records all share the track layout.
 */
using System.Buffers.Binary;
using MiviDex.Rpc;

namespace MiviDex.Web.Rpc;

/// <summary>
/// Staging state sent to clients: whether staging is active, which cinematic and time it is at,
/// auto-key mode, the selected prop and whether the scene was applied.
/// </summary>
public class CinematicStagingStateDto : IRpcSerializable<CinematicStagingStateDto> {
	public bool Active { get; set; }
	public string CinematicId { get; set; } = "";
	public float Time { get; set; }
	public bool AutoKey { get; set; }
	public string SelectedPropId { get; set; } = "";
	public bool SceneApplied { get; set; }

	/// <summary>
	/// One shared serializer instance per record type, reached through the static Serializer
	/// property that the IRpcSerializable interface exposes.
	/// </summary>
	public static IRpcSerializer<CinematicStagingStateDto> Serializer { get; } = new CinematicStagingStateDto__Serializer();

	private sealed class CinematicStagingStateDto__Serializer : IRpcSerializer<CinematicStagingStateDto> {
		public RpcBuffer Serialize(CinematicStagingStateDto value) {
			var writer = new FlatBufferWriter();
			WriteFields(writer, value);
			// Six slots, 0 to 5. The number passed to Finish equals the slot count used in
			// WriteFields, so adding a field means raising it too.
			return writer.Finish(6);
		}

		/// <summary>
		/// The slot numbers are the wire layout. Deserialize must read each property from the same
		/// slot it is written to here, so renumbering one side without the other swaps values.
		/// </summary>
		public void WriteFields(FlatBufferWriter writer, CinematicStagingStateDto value) {
			writer.WriteBool(0, value.Active);
			writer.WriteString(1, value.CinematicId);
			writer.WriteFloat(2, value.Time);
			writer.WriteBool(3, value.AutoKey);
			writer.WriteString(4, value.SelectedPropId);
			writer.WriteBool(5, value.SceneApplied);
		}

		/// <summary>
		/// Reads slots 0 to 5 in the same order and with the same types that WriteFields writes.
		/// </summary>
		public CinematicStagingStateDto Deserialize(FlatBufferReader reader) =>
			new() {
				Active = reader.ReadBool(0),
				CinematicId = reader.ReadString(1),
				Time = reader.ReadFloat(2),
				AutoKey = reader.ReadBool(3),
				SelectedPropId = reader.ReadString(4),
				SceneApplied = reader.ReadBool(5)
			};
	}
}

/// <summary>
/// A staging event made of a kind string and the id of the prop it concerns, stored in slots 0 and
/// 1.
/// </summary>
public class CinematicStagingEventDto : IRpcSerializable<CinematicStagingEventDto> {
	public string Kind { get; set; } = "";
	public string PropId { get; set; } = "";

	public static IRpcSerializer<CinematicStagingEventDto> Serializer { get; } = new CinematicStagingEventDto__Serializer();

	private sealed class CinematicStagingEventDto__Serializer : IRpcSerializer<CinematicStagingEventDto> {
		public RpcBuffer Serialize(CinematicStagingEventDto value) {
			var writer = new FlatBufferWriter();
			WriteFields(writer, value);
			return writer.Finish(2);
		}

		public void WriteFields(FlatBufferWriter writer, CinematicStagingEventDto value) {
			writer.WriteString(0, value.Kind);
			writer.WriteString(1, value.PropId);
		}

		public CinematicStagingEventDto Deserialize(FlatBufferReader reader) =>
			new() {
				Kind = reader.ReadString(0),
				PropId = reader.ReadString(1)
			};
	}
}

/// <summary>
/// A single-slot record holding the flag for stopping playback when it completes.
/// </summary>
public class CinematicPlaybackSettingsDto : IRpcSerializable<CinematicPlaybackSettingsDto> {
	public bool AutoStopOnComplete { get; set; }

	public static IRpcSerializer<CinematicPlaybackSettingsDto> Serializer { get; } = new CinematicPlaybackSettingsDto__Serializer();

	private sealed class CinematicPlaybackSettingsDto__Serializer : IRpcSerializer<CinematicPlaybackSettingsDto> {
		public RpcBuffer Serialize(CinematicPlaybackSettingsDto value) {
			var writer = new FlatBufferWriter();
			WriteFields(writer, value);
			return writer.Finish(1);
		}

		public void WriteFields(FlatBufferWriter writer, CinematicPlaybackSettingsDto value) {
			writer.WriteBool(0, value.AutoStopOnComplete);
		}

		public CinematicPlaybackSettingsDto Deserialize(FlatBufferReader reader) =>
			new() {
				AutoStopOnComplete = reader.ReadBool(0)
			};
	}
}

public class CinematicFontListDto : IRpcSerializable<CinematicFontListDto> {
	public IList<string> Fonts { get; set; } = new List<string>();

	public static IRpcSerializer<CinematicFontListDto> Serializer { get; } = new CinematicFontListDto__Serializer();

	private sealed class CinematicFontListDto__Serializer : IRpcSerializer<CinematicFontListDto> {
		public RpcBuffer Serialize(CinematicFontListDto value) {
			var writer = new FlatBufferWriter();
			WriteFields(writer, value);
			return writer.Finish(1);
		}

		public void WriteFields(FlatBufferWriter writer, CinematicFontListDto value) {
			// Font names go into slot 0 as one string vector, and when the vector is missing on
			// read an empty list is used.
			writer.WriteStringVector(0, value.Fonts);
		}

		public CinematicFontListDto Deserialize(FlatBufferReader reader) =>
			new() {
				Fonts = reader.ReadStringVector(0) ?? new List<string>()
			};
	}
}

public class CameraSequenceListDto : IRpcSerializable<CameraSequenceListDto> {
	public IList<CameraSequenceSummaryDto> Sequences { get; set; } = new List<CameraSequenceSummaryDto>();
	public string CurrentSequence { get; set; } = "";

	public static IRpcSerializer<CameraSequenceListDto> Serializer { get; } = new CameraSequenceListDto__Serializer();

	private sealed class CameraSequenceListDto__Serializer : IRpcSerializer<CameraSequenceListDto> {
		public RpcBuffer Serialize(CameraSequenceListDto value) {
			var writer = new FlatBufferWriter();
			WriteFields(writer, value);
			return writer.Finish(2);
		}

		public void WriteFields(FlatBufferWriter writer, CameraSequenceListDto value) {
			// Each summary is written through CameraSequenceSummaryDto's own WriteFields, so the
			// list carries the full summary layout, tracks included, in one buffer.
			writer.WriteTableVector<CameraSequenceSummaryDto>(0, value.Sequences,
				(w, v) => CameraSequenceSummaryDto.Serializer.WriteFields(w, v));
			writer.WriteString(1, value.CurrentSequence);
		}

		/// <summary>
		/// A missing sequences vector reads as an empty list instead of null, so callers can
		/// iterate without a null check.
		/// </summary>
		public CameraSequenceListDto Deserialize(FlatBufferReader reader) =>
			new() {
				Sequences = reader.ReadTableVector<CameraSequenceSummaryDto>(0,
					r => CameraSequenceSummaryDto.Serializer.Deserialize(r)) ?? new List<CameraSequenceSummaryDto>(),
				CurrentSequence = reader.ReadString(1)
			};
	}
}

/// <summary>
/// Filled by CinematicSequenceRpcUtils.BuildSummary. There StartTime is 0 for a sequence with no
/// keys and Duration is EndTime minus StartTime, never below 0.
/// </summary>
public class CameraSequenceSummaryDto : IRpcSerializable<CameraSequenceSummaryDto> {
	public string Name { get; set; } = "";
	public float StartTime { get; set; }
	public float EndTime { get; set; }
	public float Duration { get; set; }
	public float SkyboxRotation { get; set; }
	public float SkyboxOffset { get; set; }
	public IList<CameraSequenceTrackSummaryDto> Tracks { get; set; } = new List<CameraSequenceTrackSummaryDto>();

	public static IRpcSerializer<CameraSequenceSummaryDto> Serializer { get; } = new CameraSequenceSummaryDto__Serializer();

	private sealed class CameraSequenceSummaryDto__Serializer : IRpcSerializer<CameraSequenceSummaryDto> {
		public RpcBuffer Serialize(CameraSequenceSummaryDto value) {
			var writer = new FlatBufferWriter();
			WriteFields(writer, value);
			return writer.Finish(7);
		}

		public void WriteFields(FlatBufferWriter writer, CameraSequenceSummaryDto value) {
			writer.WriteString(0, value.Name);
			writer.WriteFloat(1, value.StartTime);
			writer.WriteFloat(2, value.EndTime);
			writer.WriteFloat(3, value.Duration);
			writer.WriteFloat(4, value.SkyboxRotation);
			writer.WriteFloat(5, value.SkyboxOffset);
			// Tracks sit in slot 6, after the six scalar and string fields, and Finish(7) counts
			// that slot.
			writer.WriteTableVector<CameraSequenceTrackSummaryDto>(6, value.Tracks,
				(w, v) => CameraSequenceTrackSummaryDto.Serializer.WriteFields(w, v));
		}

		public CameraSequenceSummaryDto Deserialize(FlatBufferReader reader) =>
			new() {
				Name = reader.ReadString(0),
				StartTime = reader.ReadFloat(1),
				EndTime = reader.ReadFloat(2),
				Duration = reader.ReadFloat(3),
				SkyboxRotation = reader.ReadFloat(4),
				SkyboxOffset = reader.ReadFloat(5),
				Tracks = reader.ReadTableVector<CameraSequenceTrackSummaryDto>(6,
					r => CameraSequenceTrackSummaryDto.Serializer.Deserialize(r)) ?? new List<CameraSequenceTrackSummaryDto>()
			};
	}
}

/// <summary>
/// Carries the same data as the summary plus SequenceJson in slot 1. Every later slot is one higher
/// than in the summary, so the two layouts don't match each other.
/// </summary>
public class CameraSequenceDetailDto : IRpcSerializable<CameraSequenceDetailDto> {
	public string Name { get; set; } = "";
	public string SequenceJson { get; set; } = "";
	public float StartTime { get; set; }
	public float EndTime { get; set; }
	public float Duration { get; set; }
	public float SkyboxRotation { get; set; }
	public float SkyboxOffset { get; set; }
	public IList<CameraSequenceTrackSummaryDto> Tracks { get; set; } = new List<CameraSequenceTrackSummaryDto>();

	public static IRpcSerializer<CameraSequenceDetailDto> Serializer { get; } = new CameraSequenceDetailDto__Serializer();

	private sealed class CameraSequenceDetailDto__Serializer : IRpcSerializer<CameraSequenceDetailDto> {
		public RpcBuffer Serialize(CameraSequenceDetailDto value) {
			var writer = new FlatBufferWriter();
			WriteFields(writer, value);
			return writer.Finish(8);
		}

		public void WriteFields(FlatBufferWriter writer, CameraSequenceDetailDto value) {
			writer.WriteString(0, value.Name);
			writer.WriteString(1, value.SequenceJson);
			writer.WriteFloat(2, value.StartTime);
			writer.WriteFloat(3, value.EndTime);
			writer.WriteFloat(4, value.Duration);
			writer.WriteFloat(5, value.SkyboxRotation);
			writer.WriteFloat(6, value.SkyboxOffset);
			writer.WriteTableVector<CameraSequenceTrackSummaryDto>(7, value.Tracks,
				(w, v) => CameraSequenceTrackSummaryDto.Serializer.WriteFields(w, v));
		}

		public CameraSequenceDetailDto Deserialize(FlatBufferReader reader) =>
			new() {
				Name = reader.ReadString(0),
				SequenceJson = reader.ReadString(1),
				StartTime = reader.ReadFloat(2),
				EndTime = reader.ReadFloat(3),
				Duration = reader.ReadFloat(4),
				SkyboxRotation = reader.ReadFloat(5),
				SkyboxOffset = reader.ReadFloat(6),
				Tracks = reader.ReadTableVector<CameraSequenceTrackSummaryDto>(7,
					r => CameraSequenceTrackSummaryDto.Serializer.Deserialize(r)) ?? new List<CameraSequenceTrackSummaryDto>()
			};
	}
}

/// <summary>
/// One animated property of a sequence: its JSON name, a spaced display name, a value type word
/// such as "float" or "vector3", and its ascending key times.
/// </summary>
public class CameraSequenceTrackSummaryDto : IRpcSerializable<CameraSequenceTrackSummaryDto> {
	public string Name { get; set; } = "";
	public string DisplayName { get; set; } = "";
	public string ValueType { get; set; } = "";
	public IList<float> KeyTimes { get; set; } = new List<float>();

	public static IRpcSerializer<CameraSequenceTrackSummaryDto> Serializer { get; } = new CameraSequenceTrackSummaryDto__Serializer();

	private sealed class CameraSequenceTrackSummaryDto__Serializer : IRpcSerializer<CameraSequenceTrackSummaryDto> {
		public RpcBuffer Serialize(CameraSequenceTrackSummaryDto value) {
			var writer = new FlatBufferWriter();
			WriteFields(writer, value);
			return writer.Finish(4);
		}

		public void WriteFields(FlatBufferWriter writer, CameraSequenceTrackSummaryDto value) {
			writer.WriteString(0, value.Name);
			writer.WriteString(1, value.DisplayName);
			writer.WriteString(2, value.ValueType);
			// Key times are written as a scalar vector of 4-byte elements, each a little-endian
			// float. The element size 4 must match the size of a float, and the read below must
			// use the same size and byte order.
			writer.WriteScalarVector<float>(3, value.KeyTimes, 4,
				(span, time) => BinaryPrimitives.WriteSingleLittleEndian(span, time));
		}

		/// <summary>
		/// A missing key-time vector reads as an empty list, so a track always has a non-null
		/// KeyTimes.
		/// </summary>
		public CameraSequenceTrackSummaryDto Deserialize(FlatBufferReader reader) =>
			new() {
				Name = reader.ReadString(0),
				DisplayName = reader.ReadString(1),
				ValueType = reader.ReadString(2),
				KeyTimes = reader.ReadScalarVector<float>(3, 4,
					span => BinaryPrimitives.ReadSingleLittleEndian(span)) ?? new List<float>()
			};
	}
}
