/*
 * Wraps a list of AdvisoryDto items as one RPC table with a single slot. Serialize writes the list
 * as a table vector, encoding each element through AdvisoryDto's own WriteFields, and Deserialize
 * decodes each element with AdvisoryDto's Deserialize.
 */
using MiviDex.Rpc;

namespace MiviDex.Web.Rpc;

[RpcTable]
public class AdvisorySetDto : IRpcSerializable<AdvisorySetDto>
{
    public IList<AdvisoryDto> Advisories { get; set; } = new List<AdvisoryDto>();

    public static IRpcSerializer<AdvisorySetDto> Serializer { get; } =
        new AdvisorySetDto__Serializer();

    private sealed class AdvisorySetDto__Serializer : IRpcSerializer<AdvisorySetDto>
    {
        public RpcBuffer Serialize(AdvisorySetDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(1);
        }

        public void WriteFields(FlatBufferWriter writer, AdvisorySetDto value)
        {
            writer.WriteTableVector(0, value.Advisories, (w, v) => AdvisoryDto.Serializer.WriteFields(w, v));
        }

        public AdvisorySetDto Deserialize(FlatBufferReader reader)
        {
            var value = new AdvisorySetDto();
            // A missing vector becomes an empty list, so Advisories is never null after decoding.
            value.Advisories = reader.ReadTableVector<AdvisoryDto>(0, r => AdvisoryDto.Serializer.Deserialize(r)) ?? new List<AdvisoryDto>();
            return value;
        }
    }
}
