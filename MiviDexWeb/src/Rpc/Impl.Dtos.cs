/*
 * Defines the data objects passed over RPC, each with a nested serializer exposed through a static
 * Serializer property. Serialize creates a FlatBufferWriter, fills numbered field slots through
 * WriteFields and calls Finish with the slot count. Deserialize starts from a fresh object and
 * reads the same slot indices back from a FlatBufferReader. A parent embeds a child by passing the
 * child serializer's WriteFields to WriteTable or WriteTableVector and reads it back through the
 * child's Deserialize, so all nested data goes into one buffer. Missing collections come back as
 * empty lists, while missing nested objects come back as null.
 */
using MiviDex.Common.Config;
using MiviDex.Rpc;
using MiviDex.Web.Rpc;
namespace MiviDex.Web.Rpc
{
    /// <summary><inheritdoc cref="ReleaseHistory"/></summary>
    public class ReleaseHistoryDto : IRpcSerializable<ReleaseHistoryDto>
    {
        /// <summary>
        /// Starts as an empty list, and Deserialize also falls back to an empty list, so the
        /// property is non-null on both paths unless a caller assigns null.
        /// </summary>
        public IList<ReleaseNoteEntryDto> Releases { get; set; } = new List<ReleaseNoteEntryDto>();

        /// <summary>
        /// One serializer instance per type is created once and shared; the serializer classes
        /// declare no fields, so a call works only on the writer or reader passed to it.
        /// </summary>
        public static IRpcSerializer<ReleaseHistoryDto> Serializer { get; } = new ReleaseHistoryDto__Serializer();

        sealed class ReleaseHistoryDto__Serializer : IRpcSerializer<ReleaseHistoryDto>
        {
            public RpcBuffer Serialize(ReleaseHistoryDto value)
            {
                // A new writer per call makes each Serialize produce its own buffer. WriteFields
                // is kept as a separate method so that a parent serializer can run the same field
                // logic on the parent's writer.
                var writer = new FlatBufferWriter();
                WriteFields(writer, value);
                // tableSize must equal the number of field slots written in WriteFields; adding a
                // field means raising it and giving the new field the next unused index.
                return writer.Finish(fieldCount: 1);
            }

            public void WriteFields(FlatBufferWriter writer, ReleaseHistoryDto value)
            {
                // Each entry is written inline through its own serializer's WriteFields, so nested
                // tables share this writer instead of producing separate buffers.
                writer.WriteTableVector(0, value.Releases, (w, v) => ReleaseNoteEntryDto.Serializer.WriteFields(w, v));
            }

            /// <summary>
            /// The reader is supplied by the caller, either for a top-level buffer or as the
            /// per-element reader that a parent's ReadTableVector or ReadTable passes to its
            /// lambda.
            /// </summary>
            public ReleaseHistoryDto Deserialize(FlatBufferReader reader)
            {
                var msg = new ReleaseHistoryDto();
                // A missing vector is read as null and replaced by an empty list, so Releases is
                // never null after deserializing.
                msg.Releases = reader.ReadTableVector(0, r => ReleaseNoteEntryDto.Serializer.Deserialize(r)) ?? new List<ReleaseNoteEntryDto>();
                return msg;
            }
        }
    }


    /// <summary><inheritdoc cref="UpdateSettings"/></summary>
    public class UpdateSettingsDto : IRpcSerializable<UpdateSettingsDto>
    {
        /// <summary>
        /// Defaults apply only when constructing the object directly; Deserialize overwrites every
        /// field with whatever the reader returns.
        /// </summary>
        public string CurrentChannel { get; set; } = "stable";
        /// <summary>
        /// Empty rather than null by default, so a freshly constructed object writes an empty
        /// string into slot 1.
        /// </summary>
        public string CurrentVersion { get; set; } = "";
        public bool IsInstalled { get; set; }
        /// <summary>
        /// Written as a string vector in slot 3 even when it is empty, because WriteFields applies
        /// no null or count check to it.
        /// </summary>
        public IList<string> AvailableChannels { get; set; } = new List<string>();
        public bool AnalyticsEnabled { get; set; }

        public static IRpcSerializer<UpdateSettingsDto> Serializer { get; } = new UpdateSettingsDto__Serializer();

        sealed class UpdateSettingsDto__Serializer : IRpcSerializer<UpdateSettingsDto>
        {
            public RpcBuffer Serialize(UpdateSettingsDto value)
            {
                var writer = new FlatBufferWriter();
                WriteFields(writer, value);
                // Five slots, indexed 0 to 4; the indices form the wire contract with the reader,
                // so existing fields must keep their numbers when new ones are added.
                return writer.Finish(fieldCount: 5);
            }

            /// <summary>
            /// Slot layout: 0 channel, 1 version, 2 installed flag, 3 channel list, 4 analytics
            /// flag. Every field is written unconditionally, unlike the null-checked optional
            /// strings in SubscriptionStatusDto.
            /// </summary>
            public void WriteFields(FlatBufferWriter writer, UpdateSettingsDto value)
            {
                writer.WriteString(0, value.CurrentChannel);
                writer.WriteString(1, value.CurrentVersion);
                writer.WriteBool(2, value.IsInstalled);
                writer.WriteStringVector(3, value.AvailableChannels);
                writer.WriteBool(4, value.AnalyticsEnabled);
            }

            public UpdateSettingsDto Deserialize(FlatBufferReader reader)
            {
                var msg = new UpdateSettingsDto();
                msg.CurrentChannel = reader.ReadString(0);
                msg.CurrentVersion = reader.ReadString(1);
                msg.IsInstalled = reader.ReadBool(2);
                // An absent channel list becomes an empty list rather than null.
                msg.AvailableChannels = reader.ReadStringVector(3) ?? new List<string>();
                msg.AnalyticsEnabled = reader.ReadBool(4);
                return msg;
            }
        }
    }


    /// <summary><inheritdoc cref="ReleaseNoteEntry"/></summary>
    public class ReleaseNoteEntryDto : IRpcSerializable<ReleaseNoteEntryDto>
    {
        public string Version { get; set; } = "";
        /// <summary>
        /// The notes markup is stored as plain text and passed through unchanged; this serializer
        /// does no escaping or validation.
        /// </summary>
        public string NotesHtml { get; set; } = "";
        /// <summary>
        /// Only the flag is stored on each entry; nothing in this code ensures that at most one
        /// entry in a list is marked current.
        /// </summary>
        public bool IsCurrent { get; set; }

        public static IRpcSerializer<ReleaseNoteEntryDto> Serializer { get; } = new ReleaseNoteEntryDto__Serializer();

        sealed class ReleaseNoteEntryDto__Serializer : IRpcSerializer<ReleaseNoteEntryDto>
        {
            public RpcBuffer Serialize(ReleaseNoteEntryDto value)
            {
                // When an entry sits inside ReleaseHistoryDto, this method is not used; the parent
                // calls WriteFields on its own writer instead, so fieldCount 3 here applies only
                // to a standalone entry buffer.
                var writer = new FlatBufferWriter();
                WriteFields(writer, value);
                return writer.Finish(fieldCount: 3);
            }

            /// <summary>
            /// Three slots: 0 version, 1 notes, 2 flag. These indices must match Deserialize below
            /// and the count of 3 passed to Finish.
            /// </summary>
            public void WriteFields(FlatBufferWriter writer, ReleaseNoteEntryDto value)
            {
                writer.WriteString(0, value.Version);
                writer.WriteString(1, value.NotesHtml);
                writer.WriteBool(2, value.IsCurrent);
            }

            public ReleaseNoteEntryDto Deserialize(FlatBufferReader reader)
            {
                var msg = new ReleaseNoteEntryDto();
                msg.Version = reader.ReadString(0);
                msg.NotesHtml = reader.ReadString(1);
                msg.IsCurrent = reader.ReadBool(2);
                return msg;
            }
        }
    }



    /// <summary><inheritdoc cref="SubscriptionStatus"/></summary>
    public class SubscriptionStatusDto : IRpcSerializable<SubscriptionStatusDto>
    {
        public string? Plan { get; set; }
        public string? Status { get; set; }
        /// <summary>
        /// Cost and NextBillingDate are carried as strings, so no number, currency or date parsing
        /// happens in this layer.
        /// </summary>
        public string? Cost { get; set; }
        public string? Currency { get; set; }
        public string? NextBillingDate { get; set; }
        public IList<string> Features { get; set; } = new List<string>();
        /// <summary>
        /// Lives in nested slot 6 and stays null when the slot is absent, so callers must
        /// null-check it.
        /// </summary>
        public BillingCycleDto? BillingCycle { get; set; }
        public ScheduledChangeDto? ScheduledChange { get; set; }

        public static IRpcSerializer<SubscriptionStatusDto> Serializer { get; } = new SubscriptionStatusDto__Serializer();

        sealed class SubscriptionStatusDto__Serializer : IRpcSerializer<SubscriptionStatusDto>
        {
            public RpcBuffer Serialize(SubscriptionStatusDto value)
            {
                var writer = new FlatBufferWriter();
                WriteFields(writer, value);
                // Eight slots, indexed 0 to 7, matching the indices used in WriteFields and
                // Deserialize.
                return writer.Finish(fieldCount: 8);
            }

            public void WriteFields(FlatBufferWriter writer, SubscriptionStatusDto value)
            {
                // Null optional strings are left unwritten, so the reader sees an absent field and
                // returns null, keeping "not set" distinct from an empty string.
                if (value.Plan != null)
                    writer.WriteString(0, value.Plan);
                if (value.Status != null)
                    writer.WriteString(1, value.Status);
                if (value.Cost != null)
                    writer.WriteString(2, value.Cost);
                if (value.Currency != null)
                    writer.WriteString(3, value.Currency);
                if (value.NextBillingDate != null)
                    writer.WriteString(4, value.NextBillingDate);
                // Features is always written, even when empty, because the property is never null.
                writer.WriteStringVector(5, value.Features);
                // Nested tables are written only when present; on reading, an absent slot comes
                // back as null through ReadTable.
                if (value.BillingCycle != null)
                    writer.WriteTable(6, value.BillingCycle, (w, v) => BillingCycleDto.Serializer.WriteFields(w, v));
                if (value.ScheduledChange != null)
                    writer.WriteTable(7, value.ScheduledChange, (w, v) => ScheduledChangeDto.Serializer.WriteFields(w, v));
            }

            public SubscriptionStatusDto Deserialize(FlatBufferReader reader)
            {
                // For example, a status with only Plan set writes slot 0 plus an empty vector in
                // slot 5. Deserializing that buffer gives Plan set, Status through NextBillingDate
                // null, Features empty, and BillingCycle and ScheduledChange both null.
                var msg = new SubscriptionStatusDto();
                msg.Plan = reader.ReadString(0);
                msg.Status = reader.ReadString(1);
                msg.Cost = reader.ReadString(2);
                msg.Currency = reader.ReadString(3);
                msg.NextBillingDate = reader.ReadString(4);
                // Features falls back to an empty list, but the nested objects read below have no
                // fallback and remain null when their slots are absent.
                msg.Features = reader.ReadStringVector(5) ?? new List<string>();
                msg.BillingCycle = reader.ReadTable(6, r => BillingCycleDto.Serializer.Deserialize(r));
                msg.ScheduledChange = reader.ReadTable(7, r => ScheduledChangeDto.Serializer.Deserialize(r));
                return msg;
            }
        }
    }


    /// <summary><inheritdoc cref="BillingCycle"/></summary>
    public class BillingCycleDto : IRpcSerializable<BillingCycleDto>
    {
        public string Interval { get; set; } = "monthly";
        /// <summary>
        /// The default of 1 applies only to direct construction; after Deserialize, the value is
        /// whatever ReadInt returns for slot 1.
        /// </summary>
        public int Frequency { get; set; } = 1;

        public static IRpcSerializer<BillingCycleDto> Serializer { get; } = new BillingCycleDto__Serializer();

        sealed class BillingCycleDto__Serializer : IRpcSerializer<BillingCycleDto>
        {
            public RpcBuffer Serialize(BillingCycleDto value)
            {
                var writer = new FlatBufferWriter();
                WriteFields(writer, value);
                return writer.Finish(fieldCount: 2);
            }

            public void WriteFields(FlatBufferWriter writer, BillingCycleDto value)
            {
                writer.WriteString(0, value.Interval);
                // Frequency is written as a plain int with no range check, so zero or negative
                // values pass through unchanged.
                writer.WriteInt(1, value.Frequency);
            }

            public BillingCycleDto Deserialize(FlatBufferReader reader)
            {
                var msg = new BillingCycleDto();
                // Interval is kept as free text; nothing here checks it against a fixed set of
                // values such as the "monthly" default.
                msg.Interval = reader.ReadString(0);
                msg.Frequency = reader.ReadInt(1);
                return msg;
            }
        }
    }


    /// <summary><inheritdoc cref="ScheduledChange"/></summary>
    public class ScheduledChangeDto : IRpcSerializable<ScheduledChangeDto>
    {
        /// <summary>
        /// Always written in slot 0, even when it is the empty default, so the action slot is
        /// present in every buffer this serializer produces.
        /// </summary>
        public string Action { get; set; } = string.Empty;
        /// <summary>
        /// Stored as a string with no date parsing; a null value leaves slot 1 absent in the
        /// buffer.
        /// </summary>
        public string? EffectiveAt { get; set; }

        public static IRpcSerializer<ScheduledChangeDto> Serializer { get; } = new ScheduledChangeDto__Serializer();

        sealed class ScheduledChangeDto__Serializer : IRpcSerializer<ScheduledChangeDto>
        {
            public RpcBuffer Serialize(ScheduledChangeDto value)
            {
                var writer = new FlatBufferWriter();
                WriteFields(writer, value);
                return writer.Finish(fieldCount: 2);
            }

            public void WriteFields(FlatBufferWriter writer, ScheduledChangeDto value)
            {
                writer.WriteString(0, value.Action);
                // EffectiveAt is optional and omitted when null, while Action is always written.
                if (value.EffectiveAt != null)
                    writer.WriteString(1, value.EffectiveAt);
            }

            public ScheduledChangeDto Deserialize(FlatBufferReader reader)
            {
                var msg = new ScheduledChangeDto();
                msg.Action = reader.ReadString(0);
                // A buffer written while EffectiveAt was null has no slot 1, so the property reads
                // back as null, matching the optional-string handling used in
                // SubscriptionStatusDto.
                msg.EffectiveAt = reader.ReadString(1);
                return msg;
            }
        }
    }


    /// <summary><inheritdoc cref="PricingCatalog"/></summary>
    public class PricingCatalogDto : IRpcSerializable<PricingCatalogDto>
    {
        public IList<PlanPricingDto> Plans { get; set; } = new List<PlanPricingDto>();

        public static IRpcSerializer<PricingCatalogDto> Serializer { get; } = new PricingCatalogDto__Serializer();

        sealed class PricingCatalogDto__Serializer : IRpcSerializer<PricingCatalogDto>
        {
            public RpcBuffer Serialize(PricingCatalogDto value)
            {
                var writer = new FlatBufferWriter();
                WriteFields(writer, value);
                return writer.Finish(fieldCount: 1);
            }

            public void WriteFields(FlatBufferWriter writer, PricingCatalogDto value)
            {
                // Plans keep their list order on the wire; no sorting happens here.
                writer.WriteTableVector(0, value.Plans, (w, v) => PlanPricingDto.Serializer.WriteFields(w, v));
            }

            public PricingCatalogDto Deserialize(FlatBufferReader reader)
            {
                var msg = new PricingCatalogDto();
                // Each element is decoded by PlanPricingDto's Deserialize through the reader
                // handed to the lambda, and an absent vector yields an empty Plans list.
                msg.Plans = reader.ReadTableVector(0, r => PlanPricingDto.Serializer.Deserialize(r)) ?? new List<PlanPricingDto>();
                return msg;
            }
        }
    }


    /// <summary><inheritdoc cref="PlanPricing"/></summary>
    public class PlanPricingDto : IRpcSerializable<PlanPricingDto>
    {
        public string Plan { get; set; } = string.Empty;
        /// <summary>
        /// Prices are strings, so any formatting or currency symbols are passed through untouched
        /// and no arithmetic is done on them here.
        /// </summary>
        public string MonthlyPrice { get; set; } = string.Empty;
        public string YearlyPrice { get; set; } = string.Empty;
        public IList<string> Features { get; set; } = new List<string>();

        public static IRpcSerializer<PlanPricingDto> Serializer { get; } = new PlanPricingDto__Serializer();

        sealed class PlanPricingDto__Serializer : IRpcSerializer<PlanPricingDto>
        {
            public RpcBuffer Serialize(PlanPricingDto value)
            {
                var writer = new FlatBufferWriter();
                WriteFields(writer, value);
                return writer.Finish(fieldCount: 4);
            }

            /// <summary>
            /// All four slots are written unconditionally, including an empty Features vector,
            /// because every property here starts non-null.
            /// </summary>
            public void WriteFields(FlatBufferWriter writer, PlanPricingDto value)
            {
                writer.WriteString(0, value.Plan);
                writer.WriteString(1, value.MonthlyPrice);
                writer.WriteString(2, value.YearlyPrice);
                writer.WriteStringVector(3, value.Features);
            }

            public PlanPricingDto Deserialize(FlatBufferReader reader)
            {
                var msg = new PlanPricingDto();
                msg.Plan = reader.ReadString(0);
                msg.MonthlyPrice = reader.ReadString(1);
                msg.YearlyPrice = reader.ReadString(2);
                msg.Features = reader.ReadStringVector(3) ?? new List<string>();
                return msg;
            }
        }
    }


    /// <summary><inheritdoc cref="CheckoutResult"/></summary>
    public class CheckoutResultDto : IRpcSerializable<CheckoutResultDto>
    {
        public bool Success { get; set; }
        /// <summary>
        /// Written in slot 1 only when non-null; a caller that reads a success result should still
        /// check this for null, because the serializer does not enforce its presence.
        /// </summary>
        public string? CheckoutUrl { get; set; }
        public string? Error { get; set; }

        public static IRpcSerializer<CheckoutResultDto> Serializer { get; } = new CheckoutResultDto__Serializer();

        sealed class CheckoutResultDto__Serializer : IRpcSerializer<CheckoutResultDto>
        {
            public RpcBuffer Serialize(CheckoutResultDto value)
            {
                var writer = new FlatBufferWriter();
                WriteFields(writer, value);
                return writer.Finish(fieldCount: 3);
            }

            public void WriteFields(FlatBufferWriter writer, CheckoutResultDto value)
            {
                // Success is always written, so a reader can tell the outcome even when neither
                // the URL nor the error is present.
                writer.WriteBool(0, value.Success);
                if (value.CheckoutUrl != null)
                    writer.WriteString(1, value.CheckoutUrl);
                if (value.Error != null)
                    writer.WriteString(2, value.Error);
            }

            public CheckoutResultDto Deserialize(FlatBufferReader reader)
            {
                // All three properties are overwritten from the reader, so the null defaults of
                // the optional strings only matter for objects built directly in code.
                var msg = new CheckoutResultDto();
                msg.Success = reader.ReadBool(0);
                msg.CheckoutUrl = reader.ReadString(1);
                msg.Error = reader.ReadString(2);
                return msg;
            }
        }
    }


    /// <summary><inheritdoc cref="PortalResult"/></summary>
    public class PortalResultDto : IRpcSerializable<PortalResultDto>
    {
        public bool Success { get; set; }
        public string? PortalUrl { get; set; }
        public string? Error { get; set; }

        public static IRpcSerializer<PortalResultDto> Serializer { get; } = new PortalResultDto__Serializer();

        sealed class PortalResultDto__Serializer : IRpcSerializer<PortalResultDto>
        {
            public RpcBuffer Serialize(PortalResultDto value)
            {
                var writer = new FlatBufferWriter();
                WriteFields(writer, value);
                // Three slots, matching the indices 0 to 2 used in WriteFields and Deserialize.
                return writer.Finish(fieldCount: 3);
            }

            public void WriteFields(FlatBufferWriter writer, PortalResultDto value)
            {
                // Same layout as the checkout result: slot 0 holds the flag, slot 1 the URL and
                // slot 2 the error, each string written only when non-null.
                writer.WriteBool(0, value.Success);
                if (value.PortalUrl != null)
                    writer.WriteString(1, value.PortalUrl);
                if (value.Error != null)
                    writer.WriteString(2, value.Error);
            }

            public PortalResultDto Deserialize(FlatBufferReader reader)
            {
                // Reads the flag from slot 0 and the two optional strings from slots 1 and 2,
                // leaving each string null when its slot was not written.
                var msg = new PortalResultDto();
                msg.Success = reader.ReadBool(0);
                msg.PortalUrl = reader.ReadString(1);
                msg.Error = reader.ReadString(2);
                return msg;
            }
        }
    }
}
