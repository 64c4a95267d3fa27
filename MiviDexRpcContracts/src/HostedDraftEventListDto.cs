/*
 * Wraps a list of draft events so it can be sent as one RPC buffer. WriteFields writes the whole
 * list as a table vector in slot 0, using HostedDraftEventDto's serializer for each element, and
 * Deserialize rebuilds each element the same way.
 */
using System.Collections.Generic;
using MiviDex.Rpc;

namespace MiviDex.Rpc.Contracts;

/// <summary>List draft events.</summary>
public class HostedDraftEventListDto : IRpcSerializable<HostedDraftEventListDto>
{
    public IList<HostedDraftEventDto> Events { get; set; } = new List<HostedDraftEventDto>();

    private sealed class HostedDraftEventListDto__Serializer : IRpcSerializer<HostedDraftEventListDto>
    {
        public RpcBuffer Serialize(HostedDraftEventListDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(1);
        }

        public void WriteFields(FlatBufferWriter writer, HostedDraftEventListDto value)
        {
            writer.WriteTableVector(0, value.Events, (w, v) => HostedDraftEventDto.Serializer.WriteFields(w, v));
        }

        public HostedDraftEventListDto Deserialize(FlatBufferReader reader) => new HostedDraftEventListDto
        {
            Events = reader.ReadTableVector(0, r => HostedDraftEventDto.Serializer.Deserialize(r)) ?? new List<HostedDraftEventDto>(),
        };
    }

    public static IRpcSerializer<HostedDraftEventListDto> Serializer { get; } = new HostedDraftEventListDto__Serializer();
}
