/*
 * Carries an asset name, an SDP offer and an optional ICE-server JSON string, and converts them to
 * and from a flat buffer. WriteFields fills slot 0 and slot 1 unconditionally and slot 2 only when
 * IceServersJson is set. Serialize then finishes with 3. Deserialize reads all three slots into a
 * new instance.
 */
using MiviDex.Rpc;

namespace MiviDex.Web.Rpc.Generated
{
    public sealed class SendStreamOffer_Args : IRpcSerializable<SendStreamOffer_Args>
    {
        public string AssetName { get; set; }
        
        public string SdpOffer { get; set; }
        
        public string IceServersJson { get; set; }
        
        public static IRpcSerializer<SendStreamOffer_Args> Serializer { get; } = new SendStreamOffer_Args__Serializer();
        private sealed class SendStreamOffer_Args__Serializer : IRpcSerializer<SendStreamOffer_Args>
        {
            public RpcBuffer Serialize(SendStreamOffer_Args value)
            {
                var writer = new FlatBufferWriter();
                WriteFields(writer, value);
                // Finish gets 3, one per slot index (0 to 2), even when slot 2 is left unwritten.
                return writer.Finish(3);
            }
            
            public void WriteFields(FlatBufferWriter writer, SendStreamOffer_Args value)
            {
                writer.WriteString(0, value.AssetName);
                writer.WriteString(1, value.SdpOffer);
                // Only this field is guarded. A null IceServersJson leaves slot 2 unwritten
                // instead of passing null to WriteString, whereas AssetName and SdpOffer are
                // passed whatever they hold.
                if (value.IceServersJson != null)
                {
                    writer.WriteString(2, value.IceServersJson);
                }
            }
            
            public SendStreamOffer_Args Deserialize(FlatBufferReader reader)
            {
                var instance = new SendStreamOffer_Args();
                instance.AssetName = reader.ReadString(0);
                instance.SdpOffer = reader.ReadString(1);
                // Slot 2 is read even though WriteFields may have skipped it. The result for an
                // absent slot is whatever ReadString yields.
                instance.IceServersJson = reader.ReadString(2);
                return instance;
            }
        }
    }
}
