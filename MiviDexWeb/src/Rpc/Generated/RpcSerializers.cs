/*
 * Defines single-property argument DTOs for RPC methods, each paired with a serializer that moves
 * its property to and from a flat-buffer table. Every DTO stores its property in field slot 0 and
 * exposes a static Serializer backed by a private nested class. Serialize creates a fresh
 * FlatBufferWriter, delegates to WriteFields and finishes the buffer. WriteFields is public so an
 * enclosing type can write a DTO into a writer it already owns, as SendEvent_Args does with
 * DrawingEventDto. Deserialize mirrors WriteFields by reading the same slot with the matching
 * typed call, so the write and read sides must always change together.
 */
using MiviDex.Rpc;
using MiviDex.Rpc.Contracts;

namespace MiviDex.Web.Rpc.Generated
{
    /// <summary>
    /// Wraps a nested DrawingEventDto; unlike every other DTO here, its slot 0 holds a sub-table
    /// rather than a scalar or a string.
    /// </summary>
    public sealed class SendEvent_Args : IRpcSerializable<SendEvent_Args>
    {
        public DrawingEventDto Evt { get; set; }

        /// <summary>
        /// Created once by the static initializer; the serializer class has no fields, so the
        /// single instance can be shared across all calls.
        /// </summary>
        public static IRpcSerializer<SendEvent_Args> Serializer { get; } = new SendEvent_Args_Serializer();

        private sealed class SendEvent_Args_Serializer : IRpcSerializer<SendEvent_Args>
        {
            /// <summary>
            /// Each call builds its own writer, so concurrent Serialize calls share no buffer
            /// state. A null value throws NullReferenceException inside WriteFields when its
            /// property is read.
            /// </summary>
            public RpcBuffer Serialize(SendEvent_Args value)
            {
                var writer = new FlatBufferWriter();
                WriteFields(writer, value);
                // Finish receives 1 here, the same argument passed by every Serialize in this
                // file.
                return writer.Finish(1);
            }

            /// <summary>
            /// Writes into a writer owned by the caller without finishing it; this is what lets one
            /// DTO's fields be embedded inside another DTO's table.
            /// </summary>
            public void WriteFields(FlatBufferWriter writer, SendEvent_Args value)
            {
                // The lambda forwards to DrawingEventDto's own WriteFields, so the event's fields
                // are written into a table nested under slot 0 of this one, not into a separately
                // finished buffer.
                writer.WriteTable(0, value.Evt, (w, v) => MiviDex.Rpc.Contracts.DrawingEventDto.Serializer.WriteFields(w, v));
            }

            /// <summary>
            /// Takes an already positioned reader rather than a raw RpcBuffer, which is the shape
            /// the nested ReadTable callback below relies on.
            /// </summary>
            public SendEvent_Args Deserialize(FlatBufferReader reader)
            {
                var result = new SendEvent_Args();
                // ReadTable hands the sub-table found at slot 0 to DrawingEventDto's Deserialize.
                // The slot must match the one WriteFields used, or a different field is read.
                result.Evt = reader.ReadTable(0, r => MiviDex.Rpc.Contracts.DrawingEventDto.Serializer.Deserialize(r));
                return result;
            }
        }
    }
    public sealed class GetState_Args : IRpcSerializable<GetState_Args>
    {
        public string RoomName { get; set; }

        public static IRpcSerializer<GetState_Args> Serializer { get; } = new GetState_Args_Serializer();

        private sealed class GetState_Args_Serializer : IRpcSerializer<GetState_Args>
        {
            public RpcBuffer Serialize(GetState_Args value)
            {
                var writer = new FlatBufferWriter();
                WriteFields(writer, value);
                return writer.Finish(1);
            }

            public void WriteFields(FlatBufferWriter writer, GetState_Args value)
            {
                // RoomName goes into slot 0 as a string, with no trimming or validation applied in
                // between.
                writer.WriteString(0, value.RoomName);
            }

            public GetState_Args Deserialize(FlatBufferReader reader)
            {
                var result = new GetState_Args();
                // Slot 0 and ReadString pair with WriteString(0, ...) above; changing either side
                // alone makes the reader look at a different field.
                result.RoomName = reader.ReadString(0);
                return result;
            }
        }
    }
    public sealed class SetTool_Args : IRpcSerializable<SetTool_Args>
    {
        /// <summary>
        /// Tool is a plain int. The serializer passes any int value through without a range or
        /// membership check.
        /// </summary>
        public int Tool { get; set; }

        public static IRpcSerializer<SetTool_Args> Serializer { get; } = new SetTool_Args_Serializer();

        private sealed class SetTool_Args_Serializer : IRpcSerializer<SetTool_Args>
        {
            public RpcBuffer Serialize(SetTool_Args value)
            {
                var writer = new FlatBufferWriter();
                WriteFields(writer, value);
                return writer.Finish(1);
            }

            public void WriteFields(FlatBufferWriter writer, SetTool_Args value)
            {
                writer.WriteInt(0, value.Tool);
            }

            public SetTool_Args Deserialize(FlatBufferReader reader)
            {
                var result = new SetTool_Args();
                result.Tool = reader.ReadInt(0);
                return result;
            }
        }
    }
    public sealed class SetActive_Args : IRpcSerializable<SetActive_Args>
    {
        /// <summary>
        /// The typed calls come in matched pairs, WriteBool with ReadBool here, in the same way the
        /// slot numbers must match.
        /// </summary>
        public bool IsActive { get; set; }

        public static IRpcSerializer<SetActive_Args> Serializer { get; } = new SetActive_Args_Serializer();

        private sealed class SetActive_Args_Serializer : IRpcSerializer<SetActive_Args>
        {
            public RpcBuffer Serialize(SetActive_Args value)
            {
                var writer = new FlatBufferWriter();
                WriteFields(writer, value);
                return writer.Finish(1);
            }

            public void WriteFields(FlatBufferWriter writer, SetActive_Args value)
            {
                writer.WriteBool(0, value.IsActive);
            }

            public SetActive_Args Deserialize(FlatBufferReader reader)
            {
                var result = new SetActive_Args();
                result.IsActive = reader.ReadBool(0);
                return result;
            }
        }
    }
    public sealed class SetColor_Args : IRpcSerializable<SetColor_Args>
    {
        /// <summary>
        /// ColorHex travels as an unparsed string. Neither serialization nor deserialization checks
        /// its format, so a malformed value reaches whatever consumes the DTO.
        /// </summary>
        public string ColorHex { get; set; }

        public static IRpcSerializer<SetColor_Args> Serializer { get; } = new SetColor_Args_Serializer();

        private sealed class SetColor_Args_Serializer : IRpcSerializer<SetColor_Args>
        {
            public RpcBuffer Serialize(SetColor_Args value)
            {
                var writer = new FlatBufferWriter();
                WriteFields(writer, value);
                return writer.Finish(1);
            }

            public void WriteFields(FlatBufferWriter writer, SetColor_Args value)
            {
                writer.WriteString(0, value.ColorHex);
            }

            public SetColor_Args Deserialize(FlatBufferReader reader)
            {
                var result = new SetColor_Args();
                result.ColorHex = reader.ReadString(0);
                return result;
            }
        }
    }
    /// <summary>
    /// Same layout as SetColor_Args (a string in slot 0), but a distinct type. An as-cast to one of
    /// the two types rejects an instance of the other.
    /// </summary>
    public sealed class SetFillColor_Args : IRpcSerializable<SetFillColor_Args>
    {
        public string ColorHex { get; set; }

        public static IRpcSerializer<SetFillColor_Args> Serializer { get; } = new SetFillColor_Args_Serializer();

        private sealed class SetFillColor_Args_Serializer : IRpcSerializer<SetFillColor_Args>
        {
            public RpcBuffer Serialize(SetFillColor_Args value)
            {
                var writer = new FlatBufferWriter();
                WriteFields(writer, value);
                return writer.Finish(1);
            }

            public void WriteFields(FlatBufferWriter writer, SetFillColor_Args value)
            {
                writer.WriteString(0, value.ColorHex);
            }

            public SetFillColor_Args Deserialize(FlatBufferReader reader)
            {
                var result = new SetFillColor_Args();
                result.ColorHex = reader.ReadString(0);
                return result;
            }
        }
    }
    public sealed class SetHasOutline_Args : IRpcSerializable<SetHasOutline_Args>
    {
        /// <summary>
        /// Bool flag in slot 0, handled the same way as SetActive_Args and SetAnchorMode_Args.
        /// </summary>
        public bool HasOutline { get; set; }

        public static IRpcSerializer<SetHasOutline_Args> Serializer { get; } = new SetHasOutline_Args_Serializer();

        private sealed class SetHasOutline_Args_Serializer : IRpcSerializer<SetHasOutline_Args>
        {
            public RpcBuffer Serialize(SetHasOutline_Args value)
            {
                var writer = new FlatBufferWriter();
                WriteFields(writer, value);
                return writer.Finish(1);
            }

            public void WriteFields(FlatBufferWriter writer, SetHasOutline_Args value)
            {
                writer.WriteBool(0, value.HasOutline);
            }

            public SetHasOutline_Args Deserialize(FlatBufferReader reader)
            {
                var result = new SetHasOutline_Args();
                result.HasOutline = reader.ReadBool(0);
                return result;
            }
        }
    }
    public sealed class SetAnchorMode_Args : IRpcSerializable<SetAnchorMode_Args>
    {
        public bool Enabled { get; set; }

        public static IRpcSerializer<SetAnchorMode_Args> Serializer { get; } = new SetAnchorMode_Args_Serializer();

        private sealed class SetAnchorMode_Args_Serializer : IRpcSerializer<SetAnchorMode_Args>
        {
            public RpcBuffer Serialize(SetAnchorMode_Args value)
            {
                var writer = new FlatBufferWriter();
                WriteFields(writer, value);
                return writer.Finish(1);
            }

            public void WriteFields(FlatBufferWriter writer, SetAnchorMode_Args value)
            {
                writer.WriteBool(0, value.Enabled);
            }

            public SetAnchorMode_Args Deserialize(FlatBufferReader reader)
            {
                var result = new SetAnchorMode_Args();
                result.Enabled = reader.ReadBool(0);
                return result;
            }
        }
    }
    public sealed class SetAnchorTarget_Args : IRpcSerializable<SetAnchorTarget_Args>
    {
        /// <summary>
        /// NetworkId is unsigned and uses the WriteUInt/ReadUInt pair end to end. No signed
        /// conversion happens in this code, even for values above int.MaxValue such as 3000000000.
        /// </summary>
        public uint NetworkId { get; set; }

        public static IRpcSerializer<SetAnchorTarget_Args> Serializer { get; } = new SetAnchorTarget_Args_Serializer();

        private sealed class SetAnchorTarget_Args_Serializer : IRpcSerializer<SetAnchorTarget_Args>
        {
            public RpcBuffer Serialize(SetAnchorTarget_Args value)
            {
                var writer = new FlatBufferWriter();
                WriteFields(writer, value);
                return writer.Finish(1);
            }

            public void WriteFields(FlatBufferWriter writer, SetAnchorTarget_Args value)
            {
                writer.WriteUInt(0, value.NetworkId);
            }

            public SetAnchorTarget_Args Deserialize(FlatBufferReader reader)
            {
                var result = new SetAnchorTarget_Args();
                result.NetworkId = reader.ReadUInt(0);
                return result;
            }
        }
    }
    /// <summary>
    /// Shares the uint NetworkId layout with SetAnchorTarget_Args, so a buffer written for one
    /// decodes field for field as the other; only the C# type tells them apart.
    /// </summary>
    public sealed class SetCameraLock_Args : IRpcSerializable<SetCameraLock_Args>
    {
        public uint NetworkId { get; set; }

        public static IRpcSerializer<SetCameraLock_Args> Serializer { get; } = new SetCameraLock_Args_Serializer();

        private sealed class SetCameraLock_Args_Serializer : IRpcSerializer<SetCameraLock_Args>
        {
            public RpcBuffer Serialize(SetCameraLock_Args value)
            {
                var writer = new FlatBufferWriter();
                WriteFields(writer, value);
                return writer.Finish(1);
            }

            public void WriteFields(FlatBufferWriter writer, SetCameraLock_Args value)
            {
                writer.WriteUInt(0, value.NetworkId);
            }

            public SetCameraLock_Args Deserialize(FlatBufferReader reader)
            {
                var result = new SetCameraLock_Args();
                result.NetworkId = reader.ReadUInt(0);
                return result;
            }
        }
    }
    public sealed class SetThickness_Args : IRpcSerializable<SetThickness_Args>
    {
        /// <summary>
        /// Thickness is serialized exactly as given; zero or negative values are not rejected here.
        /// </summary>
        public int Thickness { get; set; }

        public static IRpcSerializer<SetThickness_Args> Serializer { get; } = new SetThickness_Args_Serializer();

        private sealed class SetThickness_Args_Serializer : IRpcSerializer<SetThickness_Args>
        {
            public RpcBuffer Serialize(SetThickness_Args value)
            {
                var writer = new FlatBufferWriter();
                WriteFields(writer, value);
                return writer.Finish(1);
            }

            public void WriteFields(FlatBufferWriter writer, SetThickness_Args value)
            {
                writer.WriteInt(0, value.Thickness);
            }

            public SetThickness_Args Deserialize(FlatBufferReader reader)
            {
                var result = new SetThickness_Args();
                result.Thickness = reader.ReadInt(0);
                return result;
            }
        }
    }
    public sealed class SetLayer_Args : IRpcSerializable<SetLayer_Args>
    {
        /// <summary>
        /// Layer is written as a raw int; any ordering or bounds on layer numbers are not enforced
        /// by this serializer.
        /// </summary>
        public int Layer { get; set; }

        public static IRpcSerializer<SetLayer_Args> Serializer { get; } = new SetLayer_Args_Serializer();

        private sealed class SetLayer_Args_Serializer : IRpcSerializer<SetLayer_Args>
        {
            public RpcBuffer Serialize(SetLayer_Args value)
            {
                var writer = new FlatBufferWriter();
                WriteFields(writer, value);
                return writer.Finish(1);
            }

            public void WriteFields(FlatBufferWriter writer, SetLayer_Args value)
            {
                writer.WriteInt(0, value.Layer);
            }

            public SetLayer_Args Deserialize(FlatBufferReader reader)
            {
                var result = new SetLayer_Args();
                result.Layer = reader.ReadInt(0);
                return result;
            }
        }
    }
    /// <summary>
    /// SetStartTip_Args and SetEndTip_Args have identical layouts (an int Tip in slot 0). Which end
    /// the value applies to is carried only by the DTO type the caller chooses.
    /// </summary>
    public sealed class SetStartTip_Args : IRpcSerializable<SetStartTip_Args>
    {
        public int Tip { get; set; }

        public static IRpcSerializer<SetStartTip_Args> Serializer { get; } = new SetStartTip_Args_Serializer();

        private sealed class SetStartTip_Args_Serializer : IRpcSerializer<SetStartTip_Args>
        {
            public RpcBuffer Serialize(SetStartTip_Args value)
            {
                var writer = new FlatBufferWriter();
                WriteFields(writer, value);
                return writer.Finish(1);
            }

            public void WriteFields(FlatBufferWriter writer, SetStartTip_Args value)
            {
                writer.WriteInt(0, value.Tip);
            }

            public SetStartTip_Args Deserialize(FlatBufferReader reader)
            {
                var result = new SetStartTip_Args();
                result.Tip = reader.ReadInt(0);
                return result;
            }
        }
    }
    public sealed class SetEndTip_Args : IRpcSerializable<SetEndTip_Args>
    {
        public int Tip { get; set; }

        public static IRpcSerializer<SetEndTip_Args> Serializer { get; } = new SetEndTip_Args_Serializer();

        private sealed class SetEndTip_Args_Serializer : IRpcSerializer<SetEndTip_Args>
        {
            public RpcBuffer Serialize(SetEndTip_Args value)
            {
                var writer = new FlatBufferWriter();
                WriteFields(writer, value);
                return writer.Finish(1);
            }

            public void WriteFields(FlatBufferWriter writer, SetEndTip_Args value)
            {
                writer.WriteInt(0, value.Tip);
            }

            public SetEndTip_Args Deserialize(FlatBufferReader reader)
            {
                var result = new SetEndTip_Args();
                result.Tip = reader.ReadInt(0);
                return result;
            }
        }
    }
    public sealed class SetLineStyle_Args : IRpcSerializable<SetLineStyle_Args>
    {
        /// <summary>
        /// LineStyle is an int like Tool and TimeMode, so any integer passes through without being
        /// mapped to a known style.
        /// </summary>
        public int LineStyle { get; set; }

        public static IRpcSerializer<SetLineStyle_Args> Serializer { get; } = new SetLineStyle_Args_Serializer();

        private sealed class SetLineStyle_Args_Serializer : IRpcSerializer<SetLineStyle_Args>
        {
            public RpcBuffer Serialize(SetLineStyle_Args value)
            {
                var writer = new FlatBufferWriter();
                WriteFields(writer, value);
                return writer.Finish(1);
            }

            public void WriteFields(FlatBufferWriter writer, SetLineStyle_Args value)
            {
                writer.WriteInt(0, value.LineStyle);
            }

            public SetLineStyle_Args Deserialize(FlatBufferReader reader)
            {
                var result = new SetLineStyle_Args();
                result.LineStyle = reader.ReadInt(0);
                return result;
            }
        }
    }
    public sealed class SetVanishTime_Args : IRpcSerializable<SetVanishTime_Args>
    {
        /// <summary>
        /// Seconds is a float written with WriteFloat, so fractional values such as 1.5 are kept.
        /// Nothing here rejects negative or NaN values.
        /// </summary>
        public float Seconds { get; set; }

        public static IRpcSerializer<SetVanishTime_Args> Serializer { get; } = new SetVanishTime_Args_Serializer();

        private sealed class SetVanishTime_Args_Serializer : IRpcSerializer<SetVanishTime_Args>
        {
            public RpcBuffer Serialize(SetVanishTime_Args value)
            {
                var writer = new FlatBufferWriter();
                WriteFields(writer, value);
                return writer.Finish(1);
            }

            public void WriteFields(FlatBufferWriter writer, SetVanishTime_Args value)
            {
                writer.WriteFloat(0, value.Seconds);
            }

            public SetVanishTime_Args Deserialize(FlatBufferReader reader)
            {
                var result = new SetVanishTime_Args();
                result.Seconds = reader.ReadFloat(0);
                return result;
            }
        }
    }
    public sealed class SetTimeMode_Args : IRpcSerializable<SetTimeMode_Args>
    {
        /// <summary>
        /// Single int TimeMode in slot 0, serialized without validation like the other int-valued
        /// DTOs.
        /// </summary>
        public int TimeMode { get; set; }

        public static IRpcSerializer<SetTimeMode_Args> Serializer { get; } = new SetTimeMode_Args_Serializer();

        private sealed class SetTimeMode_Args_Serializer : IRpcSerializer<SetTimeMode_Args>
        {
            public RpcBuffer Serialize(SetTimeMode_Args value)
            {
                var writer = new FlatBufferWriter();
                WriteFields(writer, value);
                return writer.Finish(1);
            }

            /// <summary>
            /// Slot 0 is the only slot used by any DTO here. A second property on one of these
            /// types needs its own slot number, for example slot 1, in both WriteFields and
            /// Deserialize.
            /// </summary>
            public void WriteFields(FlatBufferWriter writer, SetTimeMode_Args value)
            {
                writer.WriteInt(0, value.TimeMode);
            }

            public SetTimeMode_Args Deserialize(FlatBufferReader reader)
            {
                var result = new SetTimeMode_Args();
                result.TimeMode = reader.ReadInt(0);
                return result;
            }
        }
    }
}
