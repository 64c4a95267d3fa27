/*
 * Answers profile requests for the signed-in user from the credentials held in CredentialsConfig,
 * calling the API gateway with the stored access token for most operations. Each public method
 * reads the token first and, when it is empty, returns a fixed "Not logged in" result or a
 * provider-only profile without contacting the gateway. Results travel as three DTOs, each with a
 * nested serializer that writes fields into numbered flat-buffer slots and reads the same slots
 * back, so write and read slot numbers must stay in step. ChangeEmail and VerifyEmail form a
 * two-step sequence: the first submits the new address and reports where a code was delivered, and
 * the second confirms the email attribute with that code.
 */
using MiviDex.Common.Auth.Config;
using MiviDex.Rpc;
using MiviDex.Web.Services;

using Microsoft.Extensions.Logging;

namespace MiviDex.Web.Rpc;

/// <summary>
/// Keeps no state between calls; each method reads AccessToken and AuthProvider from the shared
/// config object at call time.
/// </summary>
public class ProfileRpcImpl: IProfileRpc {
    private readonly ILogger<ProfileRpcImpl> _logger;
    private readonly CredentialsConfig _credentialsConfig;
    private readonly ApiGatewayService _apiGateway;
    private const string EmailProvider = "email";
    private const string GoogleProvider = "google";

    public ProfileRpcImpl(
        ILogger<ProfileRpcImpl> logger,
        CredentialsConfig credentialsConfig,
        ApiGatewayService apiGateway) {
        _logger = logger;
        _credentialsConfig = credentialsConfig;
        _apiGateway = apiGateway;
    }

    /// <summary>
    /// Email accounts are recognised by an exact, case-sensitive match of the configured provider
    /// against one user-pool identifier.
    /// </summary>
    private bool IsEmailProvider => string.Equals(_credentialsConfig.AuthProvider, "cognito-idp.eu-central-1.amazonaws.com/USER_POOL_ID", StringComparison.Ordinal);

    /// <summary>
    /// Maps the provider to a short name: email pool gives "email", Google gives "google", any
    /// other value passes through, missing gives null.
    /// </summary>
    private string? ProviderName => _credentialsConfig.AuthProvider switch {
        null or "" => null,
        _ when IsEmailProvider => EmailProvider,
        "accounts.google.com" => GoogleProvider,
        var p => p
    };

    /// <summary>
    /// Picks one of three paths: no token, an account outside the email pool, or an email-pool
    /// account that is looked up through the gateway.
    /// </summary>
    public async Task<ProfileDto> GetProfile() {
        var accessToken = _credentialsConfig.AccessToken;
        // Without a token only the provider is reported, with every other field left unset.
        if (string.IsNullOrEmpty(accessToken))
            return new ProfileDto { AuthProvider = ProviderName };

        // Accounts not in the email pool are served from locally stored user data and always
        // reported as verified.
        if (!IsEmailProvider)
            return new ProfileDto {
                Email = _credentialsConfig.User?.Email,
                EmailVerified = true,
                GivenName = _credentialsConfig.User?.Name,
                AuthProvider = ProviderName
            };

        // Any exception from the gateway is logged and answered with the same fallback as a null
        // result, so the caller gets a partial profile instead of an error.
        try {
            var result = await _apiGateway.EmailGetUserAsync(accessToken);
            // A null gateway result falls back to the locally stored email, with EmailVerified
            // left false.
            if (result is null)
                return new ProfileDto { Email = _credentialsConfig.User?.Email, AuthProvider = ProviderName };

            // ReferralCode and ReferralRewardCount are not filled on any path here, so they go out
            // as null and 0.
            return new ProfileDto {
                Email = result.Email,
                EmailVerified = result.EmailVerified,
                GivenName = result.GivenName,
                FamilyName = result.FamilyName,
                AuthProvider = ProviderName
            };
        }
        catch (Exception ex) {
            _logger.LogError(ex, "Failed to get profile");
            return new ProfileDto { Email = _credentialsConfig.User?.Email, AuthProvider = ProviderName };
        }
    }

    /// <summary>
    /// Unlike GetProfile, this does not check IsEmailProvider, and gateway exceptions are not
    /// caught, so they reach the caller.
    /// </summary>
    public async Task<ProfileUpdateResultDto> UpdateName(string givenName, string familyName) {
        var accessToken = _credentialsConfig.AccessToken;
        if (string.IsNullOrEmpty(accessToken))
            return new ProfileUpdateResultDto { Success = false, Error = "Not logged in" };

        // Both name attributes are always sent together, even when only one changed.
        var attributes = new Dictionary<string, string> {
            ["given_name"] = givenName,
            ["family_name"] = familyName
        };

        // The names are not validated here; empty strings are forwarded to the gateway as given,
        // and the gateway's Success and Error are copied unchanged.
        var result = await _apiGateway.EmailUpdateAttributesAsync(accessToken, attributes);
        return new ProfileUpdateResultDto { Success = result.Success, Error = result.Error };
    }

    public async Task<EmailChangeResultDto> ChangeEmail(string newEmail) {
        var accessToken = _credentialsConfig.AccessToken;
        if (string.IsNullOrEmpty(accessToken))
            return new EmailChangeResultDto { Success = false, Error = "Not logged in" };

        // The "email" constant doubles as the attribute name here, not as a provider label.
        var attributes = new Dictionary<string, string> {
            [EmailProvider] = newEmail
        };

        var result = await _apiGateway.EmailUpdateAttributesAsync(accessToken, attributes);
        // CodeDestination is null whenever the gateway result carries no CodeDelivery.
        return new EmailChangeResultDto {
            Success = result.Success,
            Error = result.Error,
            CodeDestination = result.CodeDelivery?.Destination
        };
    }

    public async Task<ProfileUpdateResultDto> VerifyEmail(string code) {
        var accessToken = _credentialsConfig.AccessToken;
        if (string.IsNullOrEmpty(accessToken))
            return new ProfileUpdateResultDto { Success = false, Error = "Not logged in" };

        // Confirms the "email" attribute with the code sent by ChangeEmail.
        var result = await _apiGateway.EmailVerifyAttributeAsync(accessToken, EmailProvider, code);
        return new ProfileUpdateResultDto { Success = result.Success, Error = result.Error };
    }

    /// <summary>
    /// Both passwords are passed straight to the gateway with no local comparison or length check.
    /// </summary>
    public async Task<ProfileUpdateResultDto> ChangePassword(string oldPassword, string newPassword) {
        var accessToken = _credentialsConfig.AccessToken;
        if (string.IsNullOrEmpty(accessToken))
            return new ProfileUpdateResultDto { Success = false, Error = "Not logged in" };

        var result = await _apiGateway.EmailChangePasswordAsync(accessToken, oldPassword, newPassword);
        return new ProfileUpdateResultDto { Success = result.Success, Error = result.Error };
    }
}

/// <summary>
/// Each property maps to a fixed serializer slot: Email 0, EmailVerified 1, GivenName 2, FamilyName
/// 3, AuthProvider 4, ReferralCode 5, ReferralRewardCount 7.
/// </summary>
public class ProfileDto: IRpcSerializable<ProfileDto> {
    public string? Email { get; set; }
    public bool EmailVerified { get; set; }
    public string? GivenName { get; set; }
    public string? FamilyName { get; set; }
    public string? AuthProvider { get; set; }
    public string? ReferralCode { get; set; }
    /// <summary>
    /// This property is neither written nor read by the serializer, so it never crosses the wire.
    /// </summary>
    public DateTime? ReferralBasicUntil { get; set; }
    public int ReferralRewardCount { get; set; }

    /// <summary>
    /// A single serializer instance is created once and shared by every ProfileDto.
    /// </summary>
    public static IRpcSerializer<ProfileDto> Serializer { get; } = new ProfileDto__Serializer();

    private sealed class ProfileDto__Serializer : IRpcSerializer<ProfileDto> {
        public RpcBuffer Serialize(ProfileDto value) {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // Finish receives 8, one more than the highest field slot used (7).
            return writer.Finish(8);
        }

        public void WriteFields(FlatBufferWriter writer, ProfileDto value) {
            // Null strings are skipped, so they read back as absent.
            if (value.Email is not null) writer.WriteString(0, value.Email);
            // Bool and int fields are written unconditionally, so false or 0 is still present on
            // the wire, unlike null strings.
            writer.WriteBool(1, value.EmailVerified);
            if (value.GivenName is not null) writer.WriteString(2, value.GivenName);
            if (value.FamilyName is not null) writer.WriteString(3, value.FamilyName);
            if (value.AuthProvider is not null) writer.WriteString(4, value.AuthProvider);
            if (value.ReferralCode is not null) writer.WriteString(5, value.ReferralCode);
            // Slot 6 is left unused; slot numbers must match the reader below.
            writer.WriteInt(7, value.ReferralRewardCount);
        }

        /// <summary>
        /// Reads every slot into a fresh object; a profile sent with ReferralBasicUntil set arrives
        /// with it null, because no slot carries it.
        /// </summary>
        public ProfileDto Deserialize(FlatBufferReader reader) {
            var value = new ProfileDto();
            value.Email = reader.ReadString(0);
            value.EmailVerified = reader.ReadBool(1);
            value.GivenName = reader.ReadString(2);
            value.FamilyName = reader.ReadString(3);
            value.AuthProvider = reader.ReadString(4);
            value.ReferralCode = reader.ReadString(5);
            value.ReferralRewardCount = reader.ReadInt(7);
            return value;
        }
    }
}

/// <summary>
/// Shared result shape for UpdateName, VerifyEmail, ChangePassword and the "Not logged in" early
/// returns.
/// </summary>
public class ProfileUpdateResultDto: IRpcSerializable<ProfileUpdateResultDto> {
    public bool Success { get; set; }
    public string? Error { get; set; }

    public static IRpcSerializer<ProfileUpdateResultDto> Serializer { get; } = new ProfileUpdateResultDto__Serializer();

    private sealed class ProfileUpdateResultDto__Serializer : IRpcSerializer<ProfileUpdateResultDto> {
        public RpcBuffer Serialize(ProfileUpdateResultDto value) {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // Two field slots: 0 and 1.
            return writer.Finish(2);
        }

        public void WriteFields(FlatBufferWriter writer, ProfileUpdateResultDto value) {
            writer.WriteBool(0, value.Success);
            // A null Error leaves slot 1 empty, and the reader then yields null for it.
            if (value.Error is not null) writer.WriteString(1, value.Error);
        }

        /// <summary>
        /// Slots read here must match those written in WriteFields; a Success of false reads back
        /// as false, not as absent.
        /// </summary>
        public ProfileUpdateResultDto Deserialize(FlatBufferReader reader) {
            var value = new ProfileUpdateResultDto();
            value.Success = reader.ReadBool(0);
            value.Error = reader.ReadString(1);
            return value;
        }
    }
}

/// <summary>
/// Uses the same slots 0 and 1 as ProfileUpdateResultDto for Success and Error, adding
/// CodeDestination in slot 2.
/// </summary>
public class EmailChangeResultDto: IRpcSerializable<EmailChangeResultDto> {
    public bool Success { get; set; }
    public string? Error { get; set; }
    public string? CodeDestination { get; set; }

    public static IRpcSerializer<EmailChangeResultDto> Serializer { get; } = new EmailChangeResultDto__Serializer();

    private sealed class EmailChangeResultDto__Serializer : IRpcSerializer<EmailChangeResultDto> {
        public RpcBuffer Serialize(EmailChangeResultDto value) {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // Three field slots: 0 to 2.
            return writer.Finish(3);
        }

        public void WriteFields(FlatBufferWriter writer, EmailChangeResultDto value) {
            writer.WriteBool(0, value.Success);
            if (value.Error is not null) writer.WriteString(1, value.Error);
            // Skipped when null, so a result without code delivery reads back with CodeDestination
            // null.
            if (value.CodeDestination is not null) writer.WriteString(2, value.CodeDestination);
        }

        /// <summary>
        /// Reads the same three slots that WriteFields writes, into a new object.
        /// </summary>
        public EmailChangeResultDto Deserialize(FlatBufferReader reader) {
            var value = new EmailChangeResultDto();
            value.Success = reader.ReadBool(0);
            value.Error = reader.ReadString(1);
            value.CodeDestination = reader.ReadString(2);
            return value;
        }
    }
}
