using MiviDex.Rpc;

namespace MiviDex.Web.Rpc;

/// <summary>
/// A colour of a script variable, each channel from 0 to 1.
/// </summary>
public class ColorValueDto : IRpcSerializable<ColorValueDto>
{
	public float R { get; set; }
	public float G { get; set; }
	public float B { get; set; }
	public float A { get; set; }

	public static IRpcSerializer<ColorValueDto> Serializer { get; } = new ColorValueDto__Serializer();
	private sealed class ColorValueDto__Serializer : IRpcSerializer<ColorValueDto>
	{
		public RpcBuffer Serialize(ColorValueDto value)
		{
			FlatBufferWriter __b = new FlatBufferWriter();
			WriteFields(__b, value);
			// The 4 is the field count and must match slots 0–3. A new field needs the next slot
			// and a larger count.
			return __b.Finish(4);
		}

		public void WriteFields(FlatBufferWriter writer, ColorValueDto value)
		{
			// The slot numbers are the wire layout that both sides read. Renumbering them breaks
			// existing peers.
			writer.WriteFloat(0, value.R);
			writer.WriteFloat(1, value.G);
			writer.WriteFloat(2, value.B);
			writer.WriteFloat(3, value.A);
		}

		public ColorValueDto Deserialize(FlatBufferReader reader)
		{
			var result = new ColorValueDto();
			result.R = reader.ReadFloat(0);
			result.G = reader.ReadFloat(1);
			result.B = reader.ReadFloat(2);
			result.A = reader.ReadFloat(3);
			return result;
		}
	}
}
