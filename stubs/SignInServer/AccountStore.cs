// Stand-in for the sign-in service: the user pool (sign-up with a confirmation code, password
// sign-in, tokens), the identity pool (an identity and temporary AWS credentials for a signed-in
// user's id token) and the account records of the auth API gateway. Codes that an e-mail would carry
// are written to the mail writer (the server's output). Every account is Free: nothing here grants
// a feature, a tier or a paid plan.
using System.Security.Cryptography;
using System.Text;

namespace SignInServer;

public sealed class AccountStore(TextWriter mail)
{
    private static readonly TimeSpan TokenLifetime = TimeSpan.FromHours(1);

    private readonly Lock _gate = new();
    private readonly byte[] _challengeKey = RandomNumberGenerator.GetBytes(32);
    private readonly Dictionary<string, PoolUser> _usersByEmail = new(StringComparer.OrdinalIgnoreCase);
    private readonly Dictionary<string, (PoolUser User, DateTime Expires)> _idTokens = new();
    private readonly Dictionary<string, (PoolUser User, DateTime Expires)> _accessTokens = new();
    private readonly Dictionary<string, PoolUser> _refreshTokens = new();
    private readonly Dictionary<string, PoolUser> _usersByAccessKey = new();

    // ---- the gateway's public e-mail routes ----

    public object SignUp(string? email, string? password)
    {
        using var _ = _gate.EnterScope();
        if (string.IsNullOrWhiteSpace(email) || !email.Contains('@'))
            throw new SignInError("InvalidParameterException", "A valid email is required.");
        CheckPasswordPolicy(password);
        if (_usersByEmail.ContainsKey(email))
            throw new SignInError("UsernameExistsException", "An account with the given email already exists.");
        var user = new PoolUser { Email = email, Password = password!, ConfirmationCode = NewCode() };
        _usersByEmail[email] = user;
        Mail($"Confirmation code for {email}: {user.ConfirmationCode}");
        return new { userConfirmed = false };
    }

    public object Confirm(string? email, string? code)
    {
        using var _ = _gate.EnterScope();
        var user = FindUser(email);
        if (user.Confirmed)
            throw new SignInError("NotAuthorizedException", "User cannot be confirmed. Current status is CONFIRMED.");
        if (code != user.ConfirmationCode)
            throw new SignInError("CodeMismatchException", "Invalid verification code provided, please try again.");
        user.Confirmed = true;
        user.ConfirmationCode = null;
        return new { };
    }

    public object ResendCode(string? email)
    {
        using var _ = _gate.EnterScope();
        var user = FindUser(email);
        if (user.Confirmed)
            throw new SignInError("InvalidParameterException", "User is already confirmed.");
        user.ConfirmationCode = NewCode();
        Mail($"Confirmation code for {user.Email}: {user.ConfirmationCode}");
        return new { };
    }

    public object ForgotPassword(string? email)
    {
        using var _ = _gate.EnterScope();
        var user = FindUser(email);
        user.ResetCode = NewCode();
        Mail($"Password reset code for {user.Email}: {user.ResetCode}");
        return new { };
    }

    public object ResetPassword(string? email, string? code, string? newPassword)
    {
        using var _ = _gate.EnterScope();
        var user = FindUser(email);
        if (user.ResetCode is null || code != user.ResetCode)
            throw new SignInError("CodeMismatchException", "Invalid verification code provided, please try again.");
        CheckPasswordPolicy(newPassword);
        user.Password = newPassword!;
        user.ResetCode = null;
        return new { };
    }

    public object ChangePassword(string? accessToken, string? oldPassword, string? newPassword)
    {
        using var _ = _gate.EnterScope();
        var user = UserOfAccessToken(accessToken);
        if (oldPassword != user.Password)
            throw new SignInError("NotAuthorizedException", "Incorrect username or password.");
        CheckPasswordPolicy(newPassword);
        user.Password = newPassword!;
        return new { };
    }

    public object UpdateAttributes(string? accessToken, Dictionary<string, string>? attributes)
    {
        using var _ = _gate.EnterScope();
        var user = UserOfAccessToken(accessToken);
        object? codeDelivery = null;
        foreach (var (name, value) in attributes ?? [])
        {
            switch (name)
            {
                case "given_name":
                    user.GivenName = value;
                    break;
                case "family_name":
                    user.FamilyName = value;
                    break;
                case "email":
                    if (_usersByEmail.TryGetValue(value, out var holder) && holder != user)
                        throw new SignInError("AliasExistsException", "An account with the given email already exists.");
                    // The address changes once the code sent to it is verified.
                    user.PendingEmail = value;
                    user.PendingEmailCode = NewCode();
                    Mail($"Verification code for {value}: {user.PendingEmailCode}");
                    codeDelivery = new { destination = value[0] + "***@" + value.Split('@')[^1], medium = "EMAIL", attributeName = "email" };
                    break;
                default:
                    throw new SignInError("InvalidParameterException", $"Attribute {name} is not in the schema.");
            }
        }

        return new { codeDelivery };
    }

    public object VerifyAttribute(string? accessToken, string? attributeName, string? code)
    {
        using var _ = _gate.EnterScope();
        var user = UserOfAccessToken(accessToken);
        if (attributeName != "email" || user.PendingEmail is null || code != user.PendingEmailCode)
            throw new SignInError("CodeMismatchException", "Invalid verification code provided, please try again.");
        _usersByEmail.Remove(user.Email);
        user.Email = user.PendingEmail;
        _usersByEmail[user.Email] = user;
        user.PendingEmail = user.PendingEmailCode = null;
        return new { };
    }

    public object GetUser(string? accessToken)
    {
        using var _ = _gate.EnterScope();
        var user = UserOfAccessToken(accessToken);
        return new { username = user.Sub, email = user.Email, emailVerified = true, givenName = user.GivenName, familyName = user.FamilyName };
    }

    // ---- the user pool ----

    public object InitiateAuth(string? authFlow, IReadOnlyDictionary<string, string> parameters)
    {
        using var _ = _gate.EnterScope();
        PoolUser? user;
        string? refreshToken = null;
        switch (authFlow)
        {
            case "USER_PASSWORD_AUTH":
                _usersByEmail.TryGetValue(parameters.GetValueOrDefault("USERNAME") ?? "", out user);
                if (user is null || user.Password != parameters.GetValueOrDefault("PASSWORD"))
                    throw new SignInError("NotAuthorizedException", "Incorrect username or password.");
                if (!user.Confirmed)
                    throw new SignInError("UserNotConfirmedException", "User is not confirmed.");
                refreshToken = NewToken();
                _refreshTokens[refreshToken] = user;
                break;
            case "REFRESH_TOKEN_AUTH":
                if (!_refreshTokens.TryGetValue(parameters.GetValueOrDefault("REFRESH_TOKEN") ?? "", out user))
                    throw new SignInError("NotAuthorizedException", "Invalid Refresh Token.");
                break;
            default:
                throw new SignInError("InvalidParameterException", $"Auth flow {authFlow} is not supported.");
        }

        var idToken = NewToken();
        var accessToken = NewToken();
        _idTokens[idToken] = (user, DateTime.UtcNow + TokenLifetime);
        _accessTokens[accessToken] = (user, DateTime.UtcNow + TokenLifetime);
        return new
        {
            AuthenticationResult = new
            {
                IdToken = idToken,
                AccessToken = accessToken,
                RefreshToken = refreshToken,
                ExpiresIn = (int)TokenLifetime.TotalSeconds,
                TokenType = "Bearer"
            }
        };
    }

    // ---- the identity pool ----

    public object GetId(IReadOnlyDictionary<string, string> logins)
    {
        using var _ = _gate.EnterScope();
        var (user, provider) = UserOfLogins(logins);
        user.IdentityId ??= Guid.NewGuid().ToString();
        user.LoginProvider = provider;
        return new { IdentityId = user.IdentityId };
    }

    public object GetCredentialsForIdentity(string? identityId, IReadOnlyDictionary<string, string> logins)
    {
        using var _ = _gate.EnterScope();
        var (user, _) = UserOfLogins(logins);
        if (user.IdentityId is null || user.IdentityId != identityId)
            throw new SignInError("NotAuthorizedException", "The logins do not belong to this identity.");
        if (user.Credentials is not { } credentials || credentials.Expiration <= DateTime.UtcNow)
        {
            if (user.Credentials is { } expired)
                _usersByAccessKey.Remove(expired.AccessKeyId);
            credentials = new IssuedCredentials("ASIA" + Convert.ToHexString(RandomNumberGenerator.GetBytes(8)),
                NewToken(), NewToken(), DateTime.UtcNow + TokenLifetime);
            user.Credentials = credentials;
            _usersByAccessKey[credentials.AccessKeyId] = user;
        }

        return new
        {
            IdentityId = user.IdentityId,
            Credentials = new
            {
                credentials.AccessKeyId,
                credentials.SecretKey,
                credentials.SessionToken,
                Expiration = new DateTimeOffset(credentials.Expiration).ToUnixTimeSeconds()
            }
        };
    }

    // ---- the signed account routes of the gateway ----

    /// <summary>
    /// The user whose credentials signed the request: the access key of the SigV4 Authorization
    /// header and the session token must be ones this server issued and that have not expired.
    /// </summary>
    public PoolUser? Caller(string? authorization, string? sessionToken)
    {
        using var _ = _gate.EnterScope();
        var credential = authorization?.Split(' ', ',').FirstOrDefault(p => p.StartsWith("Credential=", StringComparison.Ordinal));
        var accessKeyId = credential?["Credential=".Length..].Split('/')[0];
        return accessKeyId is not null && _usersByAccessKey.TryGetValue(accessKeyId, out var user)
               && user.Credentials is { } issued && issued.SessionToken == sessionToken && issued.Expiration > DateTime.UtcNow
            ? user
            : null;
    }

    public object Lookup(PoolUser user)
    {
        using var _ = _gate.EnterScope();
        return new { found = user.AccountProvider is not null, authProvider = user.AccountProvider };
    }

    public object ProvisionAccount(PoolUser user, string? referralCode)
    {
        using var _ = _gate.EnterScope();
        if (user.AccountProvider is null)
        {
            user.AccountProvider = user.LoginProvider;
            user.ReferralCode = Convert.ToHexString(RandomNumberGenerator.GetBytes(4));
            user.ReferredBy = string.IsNullOrWhiteSpace(referralCode) ? null : referralCode.Trim();
        }

        return new { success = true };
    }

    public object ReferralInfo(PoolUser user)
    {
        using var _ = _gate.EnterScope();
        if (user.ReferralCode is null)
            throw new SignInError("NotFoundException", "The account is not provisioned.");
        var referred = _usersByEmail.Values.Count(u => u.ReferredBy == user.ReferralCode);
        return new { referralCode = user.ReferralCode, referralRewardCount = referred, referralRewardFeatures = Array.Empty<string>(), provisioned = true };
    }

    /// <summary>
    /// Signs the challenge together with the feature bits of the account, which are all clear:
    /// every account is Free.
    /// </summary>
    public object SignCodeChallenge(string? challenge)
    {
        if (string.IsNullOrEmpty(challenge))
            throw new SignInError("BadRequestException", "A challenge is required.");
        uint[] featureBits = [0];
        var signed = Encoding.UTF8.GetBytes(challenge).Concat(featureBits.SelectMany(BitConverter.GetBytes)).ToArray();
        return new { isSuccess = true, signatureBase64 = Convert.ToBase64String(HMACSHA256.HashData(_challengeKey, signed)), featureBits };
    }

    private PoolUser FindUser(string? email) =>
        _usersByEmail.GetValueOrDefault(email?.Trim() ?? "")
        ?? throw new SignInError("UserNotFoundException", "User does not exist.");

    private PoolUser UserOfAccessToken(string? accessToken) =>
        accessToken is not null && _accessTokens.TryGetValue(accessToken, out var entry) && entry.Expires > DateTime.UtcNow
            ? entry.User
            : throw new SignInError("NotAuthorizedException", "Invalid Access Token.");

    private (PoolUser User, string Provider) UserOfLogins(IReadOnlyDictionary<string, string> logins)
    {
        foreach (var (provider, token) in logins)
        {
            if (_idTokens.TryGetValue(token, out var entry) && entry.Expires > DateTime.UtcNow)
                return (entry.User, provider);
        }

        throw new SignInError("NotAuthorizedException", "Invalid login token.");
    }

    private static void CheckPasswordPolicy(string? password)
    {
        if (password is null || password.Length < 8)
            throw new SignInError("InvalidPasswordException", "Password did not conform with policy: Password not long enough.");
    }

    private void Mail(string line)
    {
        lock (mail)
        {
            mail.WriteLine(line);
            mail.Flush();
        }
    }

    private static string NewCode() => RandomNumberGenerator.GetInt32(0, 1_000_000).ToString("D6");

    private static string NewToken() => Convert.ToBase64String(RandomNumberGenerator.GetBytes(32));
}
