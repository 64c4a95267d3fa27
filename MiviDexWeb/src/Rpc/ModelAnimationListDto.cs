/*
 * Carries a list of animation names for a model as a single string vector in slot 0. A missing
 * vector comes back as an empty list.
 */
using System.Collections.Generic;

using MiviDex.Rpc;

namespace MiviDex.Web.Rpc;

public class ModelAnimationListDto : IRpcSerializable<ModelAnimationListDto>
{
    /// <summary>
    /// Starts as an empty list, so WriteStringVector always gets a non-null list unless a caller
    /// assigns null.
    /// </summary>
    public IList<string> Animations { get; set; } = new List<string>();

    private sealed class ModelAnimationListDto__Serializer : IRpcSerializer<ModelAnimationListDto>
    {
        public RpcBuffer Serialize(ModelAnimationListDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(1);
        }

        public void WriteFields(FlatBufferWriter writer, ModelAnimationListDto value)
        {
            writer.WriteStringVector(0, value.Animations);
        }

        public ModelAnimationListDto Deserialize(FlatBufferReader reader)
        {
            var value = new ModelAnimationListDto();
            // A null result from ReadStringVector is replaced by an empty list, so Animations is
            // non-null after Deserialize.
            value.Animations = reader.ReadStringVector(0) ?? new List<string>();
            return value;
        }
    }

    public static IRpcSerializer<ModelAnimationListDto> Serializer { get; } = new ModelAnimationListDto__Serializer();
}
