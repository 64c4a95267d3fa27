/*
 * Defines the account data objects that cross the RPC boundary, each with a private serializer
 * exposed through a static Serializer property. Serialize creates a FlatBufferWriter, hands it to
 * WriteFields and then finishes the buffer. Deserialize reads the same numbered slots back from a
 * FlatBufferReader into a new instance. The slot numbers are the wire contract: a type's writer
 * and reader must use the same index for the same property, so reordering or reusing an index
 * breaks data that is already encoded. AccountStatusDto nests AccountUserDto by calling that
 * type's WriteFields and Deserialize inside its own table.
 */
using MiviDex.Rpc;

namespace MiviDex.Web.Rpc;

public class AccountUserDto : IRpcSerializable<AccountUserDto>
{
    public string? Email { get; set; }
    public string? Name { get; set; }
    public string? Picture { get; set; }
    public string? ReferralCode { get; set; }

    /// <summary>
    /// Created once when the class is initialized and then shared; the serializer has no fields, so
    /// one instance serves every call.
    /// </summary>
    public static IRpcSerializer<AccountUserDto> Serializer { get; } =
        new AccountUserDto__Serializer();

    private sealed class AccountUserDto__Serializer : IRpcSerializer<AccountUserDto>
    {
        public RpcBuffer Serialize(AccountUserDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // The argument matches the four slots (0 to 3) that WriteFields can use, and every
            // serializer here passes its own slot count, so keep the two in step when adding a
            // property.
            return writer.Finish(4);
        }

        public void WriteFields(FlatBufferWriter writer, AccountUserDto value)
        {
            // Null strings are skipped rather than written, so null travels as an absent slot;
            // Deserialize then assigns whatever ReadString returns for that slot.
            if (value.Email != null)
            {
                writer.WriteString(0, value.Email);
            }
            if (value.Name != null)
            {
                writer.WriteString(1, value.Name);
            }
            if (value.Picture != null)
            {
                writer.WriteString(2, value.Picture);
            }
            if (value.ReferralCode != null)
            {
                writer.WriteString(3, value.ReferralCode);
            }
        }

        /// <summary>
        /// Builds a fresh object and fills every property from its slot, so the indexes must match
        /// WriteFields exactly, e.g. Email at 0 and ReferralCode at 3.
        /// </summary>
        public AccountUserDto Deserialize(FlatBufferReader reader)
        {
            var value = new AccountUserDto();
            value.Email = reader.ReadString(0);
            value.Name = reader.ReadString(1);
            value.Picture = reader.ReadString(2);
            value.ReferralCode = reader.ReadString(3);
            return value;
        }
    }
}

public class AccountStatusDto : IRpcSerializable<AccountStatusDto>
{
    public bool IsLoggedIn { get; set; }
    public bool NeedsRefresh { get; set; }
    public AccountUserDto? User { get; set; }
    public string? AuthProvider { get; set; }
    /// <summary>
    /// Initialized to an empty list so a newly built status never starts with null Features; the
    /// fallback in Deserialize keeps the same rule.
    /// </summary>
    public IList<string> Features { get; set; } = new List<string>();

    public static IRpcSerializer<AccountStatusDto> Serializer { get; } =
        new AccountStatusDto__Serializer();

    private sealed class AccountStatusDto__Serializer : IRpcSerializer<AccountStatusDto>
    {
        public RpcBuffer Serialize(AccountStatusDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(5);
        }

        public void WriteFields(FlatBufferWriter writer, AccountStatusDto value)
        {
            // Booleans are written unconditionally, so false is encoded explicitly, unlike the
            // nullable fields.
            writer.WriteBool(0, value.IsLoggedIn);
            writer.WriteBool(1, value.NeedsRefresh);
            if (value.User != null)
            {
                // Writes the user as a nested table in this same writer by reusing
                // AccountUserDto's WriteFields. Calling its Serialize instead would start a
                // separate writer and finish a separate buffer.
                writer.WriteTable(2, value.User, (w, v) => AccountUserDto.Serializer.WriteFields(w, v));
            }
            if (value.AuthProvider != null)
            {
                writer.WriteString(3, value.AuthProvider);
            }
            // Unlike the other reference fields, this one is written with no null check; the
            // property initializer and the fallback in Deserialize keep it a list.
            writer.WriteStringVector(4, value.Features);
        }

        public AccountStatusDto Deserialize(FlatBufferReader reader)
        {
            var value = new AccountStatusDto();
            value.IsLoggedIn = reader.ReadBool(0);
            value.NeedsRefresh = reader.ReadBool(1);
            // ReadTable gets a callback that decodes the nested table with AccountUserDto's own
            // serializer, mirroring the write to slot 2.
            value.User = reader.ReadTable<AccountUserDto>(2, r => AccountUserDto.Serializer.Deserialize(r));
            value.AuthProvider = reader.ReadString(3);
            // A missing or null vector becomes an empty list, so callers can enumerate Features
            // without checking for null.
            value.Features = reader.ReadStringVector(4) ?? new List<string>();
            return value;
        }
    }
}

/// <summary>
/// Outcome of a login attempt. When NotConfirmed is true, Email carries the address the user typed,
/// not one read from stored credentials.
/// </summary>
public class LoginResultDto : IRpcSerializable<LoginResultDto>
{
    public bool Success { get; set; }
    public string? Email { get; set; }
    public string? Error { get; set; }
    public bool NotConfirmed { get; set; }

    public static IRpcSerializer<LoginResultDto> Serializer { get; } =
        new LoginResultDto__Serializer();

    private sealed class LoginResultDto__Serializer : IRpcSerializer<LoginResultDto>
    {
        public RpcBuffer Serialize(LoginResultDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(4);
        }

        public void WriteFields(FlatBufferWriter writer, LoginResultDto value)
        {
            writer.WriteBool(0, value.Success);
            if (value.Email != null)
            {
                writer.WriteString(1, value.Email);
            }
            if (value.Error != null)
            {
                writer.WriteString(2, value.Error);
            }
            writer.WriteBool(3, value.NotConfirmed);
        }

        public LoginResultDto Deserialize(FlatBufferReader reader)
        {
            var value = new LoginResultDto();
            value.Success = reader.ReadBool(0);
            value.Email = reader.ReadString(1);
            value.Error = reader.ReadString(2);
            value.NotConfirmed = reader.ReadBool(3);
            return value;
        }
    }
}

/// <summary>
/// Result of a credential refresh. Success mirrors the boolean returned by the validation service,
/// and Error is set only when that call threw.
/// </summary>
public class RefreshResultDto : IRpcSerializable<RefreshResultDto>
{
    public bool Success { get; set; }
    public string? Error { get; set; }

    public static IRpcSerializer<RefreshResultDto> Serializer { get; } =
        new RefreshResultDto__Serializer();

    private sealed class RefreshResultDto__Serializer : IRpcSerializer<RefreshResultDto>
    {
        public RpcBuffer Serialize(RefreshResultDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(2);
        }

        public void WriteFields(FlatBufferWriter writer, RefreshResultDto value)
        {
            writer.WriteBool(0, value.Success);
            if (value.Error != null)
            {
                writer.WriteString(1, value.Error);
            }
        }

        public RefreshResultDto Deserialize(FlatBufferReader reader)
        {
            var value = new RefreshResultDto();
            value.Success = reader.ReadBool(0);
            value.Error = reader.ReadString(1);
            return value;
        }
    }
}

/// <summary>
/// Shared by the sign-up, confirmation and code-resend calls; only sign-up sets AlreadyExists, so
/// it stays false for the other two.
/// </summary>
public class SignUpResultDto : IRpcSerializable<SignUpResultDto>
{
    public bool Success { get; set; }
    public bool AlreadyExists { get; set; }
    public string? Error { get; set; }

    public static IRpcSerializer<SignUpResultDto> Serializer { get; } =
        new SignUpResultDto__Serializer();

    private sealed class SignUpResultDto__Serializer : IRpcSerializer<SignUpResultDto>
    {
        public RpcBuffer Serialize(SignUpResultDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(3);
        }

        public void WriteFields(FlatBufferWriter writer, SignUpResultDto value)
        {
            writer.WriteBool(0, value.Success);
            writer.WriteBool(1, value.AlreadyExists);
            if (value.Error != null)
            {
                writer.WriteString(2, value.Error);
            }
        }

        public SignUpResultDto Deserialize(FlatBufferReader reader)
        {
            var value = new SignUpResultDto();
            value.Success = reader.ReadBool(0);
            value.AlreadyExists = reader.ReadBool(1);
            value.Error = reader.ReadString(2);
            return value;
        }
    }
}

/// <summary>
/// Shared by the forgot-password and reset-password calls, carrying the gateway's Success and Error
/// unchanged.
/// </summary>
public class PasswordResetResultDto : IRpcSerializable<PasswordResetResultDto>
{
    public bool Success { get; set; }
    public string? Error { get; set; }

    public static IRpcSerializer<PasswordResetResultDto> Serializer { get; } =
        new PasswordResetResultDto__Serializer();

    private sealed class PasswordResetResultDto__Serializer : IRpcSerializer<PasswordResetResultDto>
    {
        public RpcBuffer Serialize(PasswordResetResultDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(2);
        }

        public void WriteFields(FlatBufferWriter writer, PasswordResetResultDto value)
        {
            writer.WriteBool(0, value.Success);
            if (value.Error != null)
            {
                writer.WriteString(1, value.Error);
            }
        }

        public PasswordResetResultDto Deserialize(FlatBufferReader reader)
        {
            var value = new PasswordResetResultDto();
            value.Success = reader.ReadBool(0);
            value.Error = reader.ReadString(1);
            return value;
        }
    }
}
