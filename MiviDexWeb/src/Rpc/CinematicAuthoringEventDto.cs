/*
 * Carries a kind string and a float delta over RPC as two slots: Kind as a string in slot 0 and
 * Delta as a float in slot 1. Finish receives the slot count, 2, and Deserialize rebuilds a new
 * instance from the same slots.
 */
using MiviDex.Rpc;

namespace MiviDex.Web.Rpc;

public class CinematicAuthoringEventDto : IRpcSerializable<CinematicAuthoringEventDto>
{
    /// <summary>
    /// With this default, an instance built with new starts with an empty Kind rather than null.
    /// </summary>
    public string Kind { get; set; } = string.Empty;
    public float Delta { get; set; }

    public static IRpcSerializer<CinematicAuthoringEventDto> Serializer { get; } = new CinematicAuthoringEventDto__Serializer();

    private sealed class CinematicAuthoringEventDto__Serializer : IRpcSerializer<CinematicAuthoringEventDto>
    {
        public RpcBuffer Serialize(CinematicAuthoringEventDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // 2 is one more than the highest slot index written, 1.
            return writer.Finish(2);
        }

        public void WriteFields(FlatBufferWriter writer, CinematicAuthoringEventDto value)
        {
            writer.WriteString(0, value.Kind);
            writer.WriteFloat(1, value.Delta);
        }

        public CinematicAuthoringEventDto Deserialize(FlatBufferReader reader)
        {
            var value = new CinematicAuthoringEventDto();
            value.Kind = reader.ReadString(0);
            value.Delta = reader.ReadFloat(1);
            return value;
        }
    }
}
