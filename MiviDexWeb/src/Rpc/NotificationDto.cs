/*
 * Describes a notification with a title, message, button labels, text arguments and an id, plus a
 * nested serializer. The serializer writes these as FlatBuffer fields 1 to 6 and reads them back.
 * `HybridRpcSerializerProvider` finds it through the static `Serializer` property and calls its
 * `Deserialize(FlatBufferReader)`.
 */
using System;
using System.Collections.Generic;
using MiviDex.Rpc;

namespace MiviDex.Web.Rpc;

public class NotificationDto : IRpcSerializable<NotificationDto>
{
    public string Title { get; set; } = "";
    public string Message { get; set; } = "";
    public string AcceptLabel { get; set; } = "button.continue";
    /// <summary>
    /// When this is null, field 4 is not written, and reading it back yields null again.
    /// </summary>
    public string? DeclineLabel { get; set; }
    public IList<string> Args { get; set; } = new List<string>();
    public Guid Id { get; set; }

    /// <summary>
    /// The provider looks up this public static property by reflection.
    /// </summary>
    public static IRpcSerializer<NotificationDto> Serializer { get; } = new NotificationDto__Serializer();

    /// <summary>
    /// Field indices 1 to 6 must match between WriteFields and Deserialize.
    /// </summary>
    sealed class NotificationDto__Serializer : IRpcSerializer<NotificationDto>
    {
        public RpcBuffer Serialize(NotificationDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // 7 is one past the highest field index written, so it covers fields 1 to 6.
            return writer.Finish(7);
        }

        public void WriteFields(FlatBufferWriter writer, NotificationDto value)
        {
            writer.WriteString(1, value.Title);
            writer.WriteString(2, value.Message);
            writer.WriteString(3, value.AcceptLabel);
            if (value.DeclineLabel != null)
            {
                writer.WriteString(4, value.DeclineLabel);
            }
            writer.WriteStringVector(5, value.Args);
            // The id travels as text: the client answers Respond with it.
            writer.WriteString(6, value.Id.ToString());
        }

        public NotificationDto Deserialize(FlatBufferReader reader)
        {
            var obj = new NotificationDto();
            obj.Title = reader.ReadString(1)!;
            obj.Message = reader.ReadString(2)!;
            obj.AcceptLabel = reader.ReadString(3)!;
            obj.DeclineLabel = reader.ReadString(4);
            // A missing argument vector becomes an empty list rather than null.
            obj.Args = reader.ReadStringVector(5) ?? new List<string>();
            // A missing or unparseable id becomes `Guid.Empty` instead of throwing.
            obj.Id = Guid.TryParse(reader.ReadString(6), out var id) ? id : Guid.Empty;
            return obj;
        }
    }
}
