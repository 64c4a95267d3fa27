/*
 * Validates sequence names, converts sequences to and from JSON, and builds the summary and detail
 * records sent over RPC. Cloning serializes a sequence to JSON and parses it back. BuildDetail
 * calls BuildSummary, which uses reflection to find every ReplayItemList property on Sequence and
 * turns each non-empty one into a track summary of sorted key times. Bad names and bad JSON both
 * become RpcException.BadRequest, so callers get a request error rather than a raw exception.
 */
using System.Reflection;
using System.Text.Json;
using MiviDex.Common.JsonConverters;
using MiviDex.GameLib.Replay.Data;
using MiviDex.Rpc;

namespace MiviDex.Web.Rpc;

public static class CinematicSequenceRpcUtils {
	private const string DefaultsMarkerName = ".defaults.json";

	/// <summary>
	/// Trims first, so "  intro " is checked and returned as "intro", and a name of only spaces
	/// becomes empty and is rejected.
	/// </summary>
	public static string ValidateSequenceName(string name) {
		var trimmed = name.Trim();
		if (string.IsNullOrWhiteSpace(trimmed)) {
			throw RpcException.BadRequest("Sequence name cannot be empty.");
		}

		// Rejects ".", "..", the defaults marker name in any letter case, and any name holding a
		// character from Path.GetInvalidFileNameChars or either slash, so a name can't point
		// outside one plain file name.
		if (trimmed == "." || trimmed == ".." || trimmed.Equals(DefaultsMarkerName, StringComparison.OrdinalIgnoreCase) ||
			trimmed.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || trimmed.Contains('/') ||
			trimmed.Contains('\\')) {
			throw RpcException.BadRequest("Sequence name contains invalid file name characters.");
		}

		return trimmed;
	}

	/// <summary>
	/// Compares without regard to letter case, so "Intro" counts as already present when "intro"
	/// exists.
	/// </summary>
	public static bool ContainsSequenceName(IEnumerable<string> names, string name) =>
		names.Any(existing => string.Equals(existing, name, StringComparison.OrdinalIgnoreCase));

	/// <summary>
	/// The JSON literal "null" deserializes to null and is turned into a BadRequest. Parse errors
	/// are rethrown as BadRequest carrying the serializer's message.
	/// </summary>
	public static Sequence DeserializeSequenceJson(string sequenceJson) {
		if (string.IsNullOrWhiteSpace(sequenceJson)) {
			throw RpcException.BadRequest("Sequence JSON cannot be empty.");
		}

		try {
			return JsonSerializer.Deserialize<Sequence>(
				sequenceJson,
				JsonSerializerOptionsExtensions.Default
			) ?? throw RpcException.BadRequest("Sequence JSON did not contain a valid sequence.");
		}
		catch (JsonException exception) {
			throw RpcException.BadRequest($"Sequence JSON is invalid: {exception.Message}");
		}
	}

	public static string SerializeSequence(Sequence sequence) =>
		JsonSerializer.Serialize(sequence, JsonSerializerOptionsExtensions.Default);

	/// <summary>
	/// Gives a copy by round-tripping through the same serializer options, so the copy holds only
	/// what those options write and read.
	/// </summary>
	public static Sequence CloneSequence(Sequence sequence) =>
		DeserializeSequenceJson(SerializeSequence(sequence));

	/// <summary>
	/// The offset is applied to the clone only, so the sequence passed in is not handed to
	/// OffsetTime.
	/// </summary>
	public static Sequence CloneSequenceWithTimeOffset(Sequence sequence, float offset) {
		var clone = CloneSequence(sequence);
		clone.OffsetTime(offset);
		return clone;
	}

	/// <summary>
	/// If GetStartTime returns float.MaxValue the start becomes 0, and if GetEndTime returns
	/// float.MinValue the end becomes the start. With both values the summary reads start 0, end 0,
	/// duration 0. Duration is clamped at 0, so an end before the start never gives a negative
	/// value.
	/// </summary>
	public static CameraSequenceSummaryDto BuildSummary(string sequenceName, ExtendedSequence extendedSequence) {
		var sequence = extendedSequence.Sequence;
		var startTime = sequence.GetStartTime();
		var endTime = sequence.GetEndTime();
		if (startTime == float.MaxValue) {
			startTime = 0;
		}

		if (endTime == float.MinValue) {
			endTime = startTime;
		}

		return new CameraSequenceSummaryDto {
			Name = sequenceName,
			StartTime = startTime,
			EndTime = endTime,
			Duration = Math.Max(0, endTime - startTime),
			SkyboxRotation = extendedSequence.SkyboxRotation,
			SkyboxOffset = extendedSequence.SkyboxOffset,
			Tracks = BuildTrackSummaries(sequence)
		};
	}

	/// <summary>
	/// Copies the derived times and tracks from BuildSummary so summary and detail always agree,
	/// and adds the full sequence JSON.
	/// </summary>
	public static CameraSequenceDetailDto BuildDetail(string sequenceName, ExtendedSequence extendedSequence) {
		var summary = BuildSummary(sequenceName, extendedSequence);
		return new CameraSequenceDetailDto {
			Name = summary.Name,
			SequenceJson = SerializeSequence(extendedSequence.Sequence),
			StartTime = summary.StartTime,
			EndTime = summary.EndTime,
			Duration = summary.Duration,
			SkyboxRotation = summary.SkyboxRotation,
			SkyboxOffset = summary.SkyboxOffset,
			Tracks = summary.Tracks
		};
	}

	/// <summary>
	/// Skips properties that are not ReplayItemList&lt;T&gt;, are null, or hold no ITimeComparable
	/// items. Tracks come out in the order GetProperties returns. Key times are sorted ascending,
	/// so items stored as 2, 0.5, 1 become 0.5, 1, 2.
	/// </summary>
	private static IList<CameraSequenceTrackSummaryDto> BuildTrackSummaries(Sequence sequence) {
		var tracks = new List<CameraSequenceTrackSummaryDto>();
		foreach (var property in typeof(Sequence).GetProperties()) {
			if (!property.PropertyType.IsGenericType ||
			    property.PropertyType.GetGenericTypeDefinition() != typeof(ReplayItemList<>)) {
				continue;
			}

			if (property.GetValue(sequence) is not System.Collections.IEnumerable values) {
				continue;
			}

			var keyTimes = new List<float>();
			foreach (var value in values) {
				if (value is ITimeComparable timeComparable) {
					keyTimes.Add(timeComparable.Time);
				}
			}

			if (keyTimes.Count == 0) {
				continue;
			}

			var itemType = property.PropertyType.GetGenericArguments()[0];
			// Uses the JSON property name when the attribute is present, so track names match the
			// keys in SequenceJson.
			var name = property.GetCustomAttribute<System.Text.Json.Serialization.JsonPropertyNameAttribute>()
				?.Name ?? property.Name;
			tracks.Add(new CameraSequenceTrackSummaryDto {
				Name = name,
				DisplayName = ToDisplayName(name),
				ValueType = ValueTypeName(itemType),
				KeyTimes = keyTimes.OrderBy(time => time).ToList()
			});
		}

		return tracks;
	}

	/// <summary>
	/// Element types not listed here are reported as "unknown".
	/// </summary>
	private static string ValueTypeName(Type itemType) {
		if (itemType == typeof(SequenceVector3Value)) {
			return "vector3";
		}

		if (itemType == typeof(SequenceFloatValue)) {
			return "float";
		}

		if (itemType == typeof(SequenceBoolValue)) {
			return "bool";
		}

		if (itemType == typeof(SequenceColorValue)) {
			return "color";
		}

		if (itemType == typeof(SequenceIntValue)) {
			return "int";
		}

		return "unknown";
	}

	/// <summary>
	/// Capitalizes the first character and puts a space before each later capital letter, so
	/// "fieldOfView" becomes "Field Of View".
	/// </summary>
	private static string ToDisplayName(string name) {
		var builder = new System.Text.StringBuilder();
		for (var index = 0; index < name.Length; index++) {
			var character = name[index];
			if (index == 0) {
				builder.Append(char.ToUpperInvariant(character));
				continue;
			}

			if (char.IsUpper(character)) {
				builder.Append(' ');
			}

			builder.Append(character);
		}

		return builder.ToString();
	}
}
