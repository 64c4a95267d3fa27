/*
 * Bundles a list of hosted games into one RPC buffer. The list goes into a table vector in slot 0,
 * and HostedGameDto's WriteFields lays out each game, including that game's nested Teams vector.
 */
using System.Collections.Generic;
using MiviDex.Rpc;

namespace MiviDex.Rpc.Contracts;

/// <summary>List hosted games.</summary>
public class HostedGameListDto : IRpcSerializable<HostedGameListDto>
{
    public IList<HostedGameDto> Games { get; set; } = new List<HostedGameDto>();

    private sealed class HostedGameListDto__Serializer : IRpcSerializer<HostedGameListDto>
    {
        public RpcBuffer Serialize(HostedGameListDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(1);
        }

        public void WriteFields(FlatBufferWriter writer, HostedGameListDto value)
        {
            writer.WriteTableVector(0, value.Games, (w, v) => HostedGameDto.Serializer.WriteFields(w, v));
        }

        /// <summary>
        /// A null vector from the reader becomes an empty list, so Games is never null here.
        /// </summary>
        public HostedGameListDto Deserialize(FlatBufferReader reader) => new HostedGameListDto
        {
            Games = reader.ReadTableVector(0, r => HostedGameDto.Serializer.Deserialize(r)) ?? new List<HostedGameDto>(),
        };
    }

    public static IRpcSerializer<HostedGameListDto> Serializer { get; } = new HostedGameListDto__Serializer();
}
