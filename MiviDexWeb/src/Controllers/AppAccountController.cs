/*
 * Serves the HTTP endpoints under api/account that the app's UI calls for signing in, email
 * account management, profile edits, referral data, plan checkout, the billing portal, and linking
 * Twitch and Discord. The signed-in state lives in the injected credentialsConfig, and the
 * interactive login state machine lives in loginService; endpoints that act for the user call
 * ValidateAndRefreshAsync first and return 401 when it fails. Email login makes sure a login flow
 * exists, records the credentials, signs in through emailPasswordAuth, and marks the flow complete
 * unless the user still has to pick a plan. A paid checkout opens the payment page in the system
 * browser; CompleteCheckout then polls the subscription status and pushes the server's features
 * into loginService. Name, email and password changes are allowed only when AuthProvider equals
 * the email user-pool provider string.
 */
using System.Runtime.InteropServices;
using Amazon.CognitoIdentityProvider.Model;
using MiviDex.Common;
using MiviDex.Common.Auth.Config;
using MiviDex.Common.Auth.Providers;
using MiviDex.Common.Auth.Services;
using MiviDex.Common.Auth.Services.Login;
using MiviDex.Common.Config;
using MiviDex.Web.Api.Dto;
using MiviDex.Web.Config;
using MiviDex.Web.Services;
using MiviDex.Web.Services.Login;
using NordeTecIPC.LeagueBroadcast.Commands;
using Farsight.Auth;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.WebUtilities;
using System.Diagnostics;
using System.Globalization;
using System.Net;
using System.Text.Json.Serialization;

namespace MiviDex.Web.Controllers;

/// <summary>
/// Controller whose injected services are captured by the primary constructor. ASP.NET Core creates
/// a controller for each request, so anything that must outlast a request lives in these services,
/// mainly credentialsConfig and loginService.
/// </summary>
[ApiController]
[Route("api/account/")]
public class AppAccountController(
    ILogger<AppAccountController> logger,
    ICredentialsValidationService credentialsValidationService,
    AppConfig appConfig,
    ILoginService loginService,
    ITwitchAuthService twitchAuthService,
    IDiscordAuthService discordAuthService,
    ApiGatewayService apiGatewayService,
    PendingReferralCodeService pendingReferralCodeService,
    IWindowService windowService,
    IFeatureProvider featureProvider,
    CredentialsConfig credentialsConfig,
    EmailPasswordAuth emailPasswordAuth) : Controller
{
    /// <summary>
    /// Public copy of the injected AppConfig. Of the methods here, only StartCheckout reads it, to
    /// pick the theme passed to the checkout page.
    /// </summary>
    public AppConfig _appConfig = appConfig;

    [HttpGet("status")]
    [ProducesResponseType(200)]
    public IActionResult GetStatus()
    {
        // Builds an anonymous snapshot from credentialsConfig. When User is null, both email and
        // user serialize as null. Features go out as strings through ToString, so the UI sees
        // names rather than numbers.
        return Ok(new
        {
            isAuthenticated = credentialsConfig.IsValid(),
            needsRefresh = credentialsConfig.NeedsRefresh(),
            email = credentialsConfig.User?.Email,
            user = credentialsConfig.User is { } user
                ? new { user.Email, user.Name, user.Picture }
                : null,
            authProvider = credentialsConfig.AuthProvider,
            features = credentialsConfig.GetCurrentFeatures()
                .Select(f => f.ToString())
                .ToArray()
        });
    }

    [HttpPost("logout")]
    [ProducesResponseType(200)]
    public ActionResult Logout()
    {
        // Runs BeginRestart first, then invalidates and saves the credentials. This order means
        // the cleared state is on disk before the new process reads it.
        logger.LogInformation("Logout & restart requested: clearing credentials and relaunching.");
        windowService.BeginRestart();
        credentialsValidationService.Invalidate();
        credentialsConfig.SaveConfig();
        // The relaunch is deferred to Response.OnCompleted so the 200 reaches the caller before
        // windowService.Restart tears the app down. Calling Restart inline could drop the
        // response.
        Response.OnCompleted(() =>
        {
            windowService.Restart();
            return Task.CompletedTask;
        });

        return Ok();
    }

    [HttpPost("login/restart")]
    [ProducesResponseType(200)]
    public async Task<IActionResult> RestartLogin()
    {
        logger.LogTrace("Restart login requested");

        // RestartLoginFlowAsync reports success as a bool. A false result becomes a 500 with a
        // plain-text message.
        var restartResult = await loginService.RestartLoginFlowAsync();
        if (restartResult)
            return Ok("Login flow restarted");
        return StatusCode(500, "Could not restart login flow");
    }

    [HttpPost("oauth2/login/{authProvider}")]
    [ProducesResponseType(200)]
    [ProducesResponseType(400)]
    public IActionResult SelectAuthProvider([FromRoute] AuthProvider authProvider)
    {
        // A route value that doesn't bind to the AuthProvider enum fails model validation, and
        // [ApiController] answers 400 before this body runs.
        logger.LogTrace("{provider} login requested. ", authProvider);
        // SubmitAuthType returns false when loginService won't accept the choice. The 400 text
        // suggests that no login flow is active.
        var selectAuthProvider = loginService.SubmitAuthType(authProvider);
        if (selectAuthProvider)
            return Ok("Auth provider selected");
        return BadRequest("Could not select auth provider. Is login flow active?");
    }

    /// <summary>
    /// JSON bodies for the email endpoints. Each string is initialised to empty, so a field left
    /// out of the JSON keeps that empty value.
    /// </summary>
    public class EmailLoginRequest
    {
        public string Email { get; set; } = string.Empty;
        public string Password { get; set; } = string.Empty;
    }

    public class EmailSignUpRequest
    {
        public string Email { get; set; } = string.Empty;
        public string Password { get; set; } = string.Empty;
        public string? ReferralCode { get; set; }
    }

    public class EmailConfirmRequest
    {
        public string Email { get; set; } = string.Empty;
        public string Code { get; set; } = string.Empty;
    }

    public class EmailResendCodeRequest
    {
        public string Email { get; set; } = string.Empty;
    }

    public class EmailForgotPasswordRequest
    {
        public string Email { get; set; } = string.Empty;
    }

    public class EmailResetPasswordRequest
    {
        public string Email { get; set; } = string.Empty;
        public string Code { get; set; } = string.Empty;
        public string NewPassword { get; set; } = string.Empty;
    }

    /// <summary>
    /// Response shape for GetProfile. CanEditProfile and CanChangePassword both carry the same
    /// email-provider test. The referral fields come from a best-effort lookup and may be null,
    /// with the count falling back to 0.
    /// </summary>
    public class ProfileResponse
    {
        public string AuthProvider { get; set; } = string.Empty;
        public string? Email { get; set; }
        public string? FirstName { get; set; }
        public string? LastName { get; set; }
        public string? Name { get; set; }
        public string? Picture { get; set; }
        public string? ReferralCode { get; set; }
        public DateTime? ReferralBasicUntil { get; set; }
        public int ReferralRewardCount { get; set; }
        public bool CanEditProfile { get; set; }
        public bool CanChangePassword { get; set; }
    }

    public class ChangePasswordRequest
    {
        public string OldPassword { get; set; } = string.Empty;
        public string NewPassword { get; set; } = string.Empty;
    }

    public class UpdateNameRequest
    {
        public string FirstName { get; set; } = string.Empty;
        public string LastName { get; set; } = string.Empty;
    }

    public class ChangeEmailRequest
    {
        public string NewEmail { get; set; } = string.Empty;
    }

    public class ChangeEmailResponse
    {
        public string? CodeDestination { get; set; }
    }

    public class VerifyEmailRequest
    {
        public string Code { get; set; } = string.Empty;
    }

    /// <summary>
    /// Response for referral/me. Unlike ProfileResponse, it renames ReferralBasicUntil to
    /// referralFeaturesUntil in JSON, so the same value reaches the UI under two different keys.
    /// </summary>
    public class ReferralInfoResponse
    {
        public string? ReferralCode { get; set; }

        /// <summary>
        /// Only this class gets the rename. ProfileResponse keeps the default serialized name for
        /// the same property.
        /// </summary>
        [JsonPropertyName("referralFeaturesUntil")]
        public DateTime? ReferralBasicUntil { get; set; }

        public int ReferralRewardCount { get; set; }
        public bool Provisioned { get; set; }
        public string[] ReferralRewardFeatures { get; set; } = [];
    }

    /// <summary>
    /// Code may be null or missing. Either way it is handed to SetPending as null.
    /// </summary>
    public class PendingReferralRequest
    {
        public string? Code { get; set; }
    }

    [HttpPost("email/login")]
    [ProducesResponseType(200)]
    [ProducesResponseType(400)]
    [ProducesResponseType(401)]
    [ProducesResponseType(409)]
    public async Task<IActionResult> EmailLogin([FromBody] EmailLoginRequest body)
    {
        logger.LogTrace("Email/password login credentials received.");
        // Blank or whitespace-only input is rejected before anything touches loginService. Only
        // the email is trimmed later; the password is always passed exactly as sent.
        if (string.IsNullOrWhiteSpace(body.Email) || string.IsNullOrWhiteSpace(body.Password))
        {
            return BadRequest("Email and password are required.");
        }

        // If the UI posts here without starting a flow, a new flow is started and Email is chosen
        // as its provider. Restart must come before SubmitAuthType so the choice lands in the
        // fresh flow.
        if (!loginService.IsLoginFlowActive)
        {
            await loginService.RestartLoginFlowAsync();
            loginService.SubmitAuthType(AuthProvider.Email);
        }

        // The credentials are recorded in loginService before the network sign-in. The flow
        // therefore holds them whatever RequestLogin returns.
        loginService.SubmitEmailCredentials(body.Email.Trim(), body.Password);
        try
        {
            // Signs in through emailPasswordAuth, which writes into credentialsConfig.
            // RequestAborted ties the call to the client connection, so a disconnect can cancel
            // it.
            var success = await emailPasswordAuth.RequestLogin(
                credentialsConfig,
                body.Email.Trim(),
                body.Password,
                HttpContext.RequestAborted);
            // The flow is marked complete only after a successful sign-in, while the flow is still
            // active, and when no plan choice is pending. With a pending plan choice the flow
            // stays open and nextStep becomes "plans".
            if (success && loginService.IsLoginFlowActive && !loginService.IsAwaitingPlanSelection)
            {
                loginService.SubmitLoginCompleted(true);
            }

            // A false result maps to 401. Success returns ok plus nextStep, which is "plans" when
            // a plan must still be chosen and "processing" otherwise, so the UI knows where to
            // route.
            return !success
                ? Unauthorized("Incorrect email or password.")
                : Ok(new
                {
                    ok = true,
                    nextStep = loginService.IsAwaitingPlanSelection ? "plans" : "processing"
                });
        }
        catch (UserNotConfirmedException)
        {
            // A Cognito account that exists but hasn't been confirmed gets a 409, letting the UI
            // offer the confirm-code step. Any other exception is not caught here and leaves the
            // method.
            return Conflict("Account not confirmed. Please check your email for a confirmation code.");
        }
    }

    [HttpPost("email/sign-up")]
    [ProducesResponseType(201)]
    [ProducesResponseType(400)]
    [ProducesResponseType(409)]
    public async Task<IActionResult> EmailSignUp([FromBody] EmailSignUpRequest body, CancellationToken cancellationToken)
    {
        logger.LogTrace("Email sign-up requested.");
        if (string.IsNullOrWhiteSpace(body.Email) || string.IsNullOrWhiteSpace(body.Password))
        {
            return BadRequest("Email and password are required.");
        }

        // The email is trimmed, while the password and referral code are forwarded exactly as
        // sent. The gateway returns a result with Success and an optional Error text.
        var result = await apiGatewayService.EmailSignUpAsync(body.Email.Trim(), body.Password, body.ReferralCode, cancellationToken);
        if (!result.Success)
        {
            // The status code is chosen by a case-insensitive search of the error text. For
            // example, "User already exists" contains both words and becomes 409, "Password too
            // short" becomes 400, and a null Error gives 400 with "Sign-up failed.".
            if (result.Error?.Contains("already", StringComparison.OrdinalIgnoreCase) == true
                || result.Error?.Contains("exists", StringComparison.OrdinalIgnoreCase) == true)
                return Conflict(result.Error);
            return BadRequest(result.Error ?? "Sign-up failed.");
        }

        // The referral code is stored as pending only after a successful sign-up, so a rejected
        // sign-up leaves any earlier pending code in place. A null code is passed through
        // unchanged.
        pendingReferralCodeService.SetPending(body.ReferralCode);

        // Returns 201 with a plain message and no Location header. The account still has to be
        // confirmed through email/confirm before EmailLogin stops answering 409.
        return StatusCode(201, "Confirmation code sent to email.");
    }

    [HttpPost("email/confirm")]
    [ProducesResponseType(200)]
    [ProducesResponseType(400)]
    public async Task<IActionResult> EmailConfirm([FromBody] EmailConfirmRequest body, CancellationToken cancellationToken)
    {
        logger.LogTrace("Email confirm requested.");
        // Email and code are both trimmed before they are sent. On failure, the gateway's error
        // text or a fixed fallback goes back as a 400.
        var result = await apiGatewayService.EmailConfirmAsync(body.Email.Trim(), body.Code.Trim(), cancellationToken);
        if (!result.Success)
        {
            return BadRequest(result.Error ?? "Confirmation failed.");
        }

        return Ok();
    }

    [HttpPost("email/resend-code")]
    [ProducesResponseType(200)]
    [ProducesResponseType(400)]
    public async Task<IActionResult> EmailResendCode([FromBody] EmailResendCodeRequest body, CancellationToken cancellationToken)
    {
        logger.LogTrace("Email resend code requested.");
        // Sends a new confirmation code for the trimmed email. It uses the same error mapping as
        // confirm: backend text or a fallback, always 400.
        var result = await apiGatewayService.EmailResendCodeAsync(body.Email.Trim(), cancellationToken);
        if (!result.Success)
        {
            return BadRequest(result.Error ?? "Resend failed.");
        }

        return Ok();
    }

    [HttpPost("email/forgot-password")]
    [ProducesResponseType(200)]
    [ProducesResponseType(400)]
    public async Task<IActionResult> EmailForgotPassword([FromBody] EmailForgotPasswordRequest body, CancellationToken cancellationToken)
    {
        logger.LogTrace("Email forgot-password requested.");
        // Starts the reset-code email for the trimmed address. The code it sends is later used by
        // email/reset-password.
        var result = await apiGatewayService.EmailForgotPasswordAsync(body.Email.Trim(), cancellationToken);
        if (!result.Success)
        {
            return BadRequest(result.Error ?? "Forgot-password request failed.");
        }

        return Ok();
    }

    [HttpPost("email/reset-password")]
    [ProducesResponseType(200)]
    [ProducesResponseType(400)]
    public async Task<IActionResult> EmailResetPassword([FromBody] EmailResetPasswordRequest body, CancellationToken cancellationToken)
    {
        logger.LogTrace("Email reset-password requested.");
        // Email and code are trimmed, but the new password is forwarded as sent, matching how
        // sign-up treats passwords.
        var result = await apiGatewayService.EmailResetPasswordAsync(body.Email.Trim(), body.Code.Trim(), body.NewPassword, cancellationToken);
        if (!result.Success)
        {
            return BadRequest(result.Error ?? "Password reset failed.");
        }

        return Ok();
    }

    [HttpGet("profile")]
    [ProducesResponseType(typeof(ProfileResponse), 200)]
    [ProducesResponseType(401)]
    public async Task<IActionResult> GetProfile(CancellationToken cancellationToken)
    {
        // Uses the stored validity check without refreshing, unlike the edit endpoints below,
        // which call ValidateAndRefreshAsync.
        if (!credentialsConfig.IsValid())
            return Unauthorized();

        // An exact, case-sensitive match against the email user-pool provider string. Any other
        // provider, such as an OAuth login, gets false for both edit flags.
        var isEmailProvider = string.Equals(
            credentialsConfig.AuthProvider,
            "cognito-idp.eu-central-1.amazonaws.com/USER_POOL_ID",
            StringComparison.Ordinal);

        // A failed referral lookup doesn't fail the profile request. TryGetReferralInfoAsync logs
        // it and yields null, which leaves the referral fields empty.
        var referralInfo = await TryGetReferralInfoAsync(cancellationToken);

        return Ok(new ProfileResponse
        {
            AuthProvider = credentialsConfig.AuthProvider,
            Email = credentialsConfig.User?.Email,
            FirstName = credentialsConfig.User?.FirstName,
            LastName = credentialsConfig.User?.LastName,
            Name = credentialsConfig.User?.Name,
            Picture = credentialsConfig.User?.Picture,
            ReferralCode = referralInfo?.ReferralCode,
            ReferralBasicUntil = referralInfo?.ReferralBasicUntil,
            ReferralRewardCount = referralInfo?.ReferralRewardCount ?? 0,
            CanEditProfile = isEmailProvider,
            CanChangePassword = isEmailProvider
        });
    }

    [HttpPost("referral/pending")]
    [ProducesResponseType(200)]
    public IActionResult SetPendingReferral([FromBody] PendingReferralRequest body)
    {
        // Needs no credentials, so the UI can store a code before the user signs in or signs up.
        // body?.Code copes with a missing body.
        pendingReferralCodeService.SetPending(body?.Code);
        return Ok();
    }

    [HttpGet("referral/me")]
    [ProducesResponseType(typeof(ReferralInfoResponse), 200)]
    [ProducesResponseType(401)]
    [ProducesResponseType(404)]
    [ProducesResponseType(500)]
    public async Task<IActionResult> GetReferralInfo(CancellationToken cancellationToken)
    {
        if (!credentialsConfig.IsValid())
        {
            logger.LogWarning("Referral info requested before credentials were valid.");
            return Unauthorized();
        }

        try
        {
            // Provisioned is true if the backend says so or if a referral code already exists. For
            // example, Provisioned false with code "ABC" is reported as true.
            var info = await apiGatewayService.GetReferralInfoAsync(cancellationToken);
            return Ok(new ReferralInfoResponse
            {
                ReferralCode = info.ReferralCode,
                ReferralBasicUntil = info.ReferralBasicUntil,
                ReferralRewardFeatures = info.ReferralRewardFeatures,
                ReferralRewardCount = info.ReferralRewardCount,
                Provisioned = info.Provisioned || !string.IsNullOrEmpty(info.ReferralCode)
            });
        }
        catch (UnauthorizedAccessException ex)
        {
            logger.LogWarning(ex, "Referral info rejected: AWS credentials could not be validated.");
            return Unauthorized("Unauthorized or missing user identity.");
        }
        catch (HttpRequestException ex) when (ex.StatusCode == HttpStatusCode.NotFound)
        {
            logger.LogInformation("Account has no referral record yet: {Error}", ex.Message);
            return Ok(new ReferralInfoResponse());
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "Failed to get referral info.");
            return StatusCode(500, "Failed to get referral info.");
        }
    }

    [HttpPost("profile/password")]
    [ProducesResponseType(200)]
    [ProducesResponseType(400)]
    [ProducesResponseType(401)]
    public async Task<IActionResult> ChangePassword([FromBody] ChangePasswordRequest body, CancellationToken cancellationToken)
    {
        // Checks run in this order: valid or refreshed credentials, then email provider, then
        // input, then access token. Each failure returns before the backend is called.
        var isValid = await credentialsValidationService.ValidateAndRefreshAsync(cancellationToken);
        if (!isValid)
            return Unauthorized();

        if (!string.Equals(
            credentialsConfig.AuthProvider,
            "cognito-idp.eu-central-1.amazonaws.com/USER_POOL_ID",
            StringComparison.Ordinal))
        {
            return BadRequest("Password change is not available for this account type.");
        }

        if (string.IsNullOrWhiteSpace(body.OldPassword) || string.IsNullOrWhiteSpace(body.NewPassword))
            return BadRequest("Both oldPassword and newPassword are required.");

        // The gateway call authenticates with the user's own access token, so a missing token is
        // treated as not signed in rather than as bad input.
        if (string.IsNullOrEmpty(credentialsConfig.AccessToken))
            return Unauthorized();

        var result = await apiGatewayService.EmailChangePasswordAsync(
            credentialsConfig.AccessToken,
            body.OldPassword,
            body.NewPassword,
            cancellationToken);

        if (!result.Success)
            return BadRequest(result.Error ?? "Password change failed.");

        return Ok();
    }

    [HttpPut("profile/name")]
    [ProducesResponseType(200)]
    [ProducesResponseType(400)]
    [ProducesResponseType(401)]
    public async Task<IActionResult> UpdateName([FromBody] UpdateNameRequest body, CancellationToken cancellationToken)
    {
        var isValid = await credentialsValidationService.ValidateAndRefreshAsync(cancellationToken);
        if (!isValid)
            return Unauthorized();

        if (!string.Equals(
            credentialsConfig.AuthProvider,
            "cognito-idp.eu-central-1.amazonaws.com/USER_POOL_ID",
            StringComparison.Ordinal))
        {
            return BadRequest("Name change is not available for this account type.");
        }

        // Null-tolerant trim. A field that is null or only spaces becomes empty, and at least one
        // of the two must remain non-empty.
        var firstName = body.FirstName?.Trim() ?? string.Empty;
        var lastName = body.LastName?.Trim() ?? string.Empty;

        if (firstName.Length == 0 && lastName.Length == 0)
            return BadRequest("At least one of firstName or lastName must be provided.");

        if (string.IsNullOrEmpty(credentialsConfig.AccessToken))
            return Unauthorized();

        // Only non-empty names become attributes, so an empty field leaves that attribute
        // unchanged on the server instead of clearing it. For example, FirstName "Ann" and
        // LastName "  " send only given_name = Ann.
        var attributes = new Dictionary<string, string>();
        if (firstName.Length > 0)
            attributes["given_name"] = firstName;
        if (lastName.Length > 0)
            attributes["family_name"] = lastName;

        var result = await apiGatewayService.EmailUpdateAttributesAsync(
            credentialsConfig.AccessToken,
            attributes,
            cancellationToken);

        if (!result.Success)
            return BadRequest(result.Error ?? "Name update failed.");

        // Re-reads the user from the backend so that credentialsConfig.User, and therefore status
        // and profile, show the new name.
        await RefreshUserInfoAsync(cancellationToken);

        return Ok();
    }

    [HttpPost("profile/email")]
    [ProducesResponseType(typeof(ChangeEmailResponse), 200)]
    [ProducesResponseType(400)]
    [ProducesResponseType(401)]
    public async Task<IActionResult> ChangeEmail([FromBody] ChangeEmailRequest body, CancellationToken cancellationToken)
    {
        var isValid = await credentialsValidationService.ValidateAndRefreshAsync(cancellationToken);
        if (!isValid)
            return Unauthorized();

        if (!string.Equals(
            credentialsConfig.AuthProvider,
            "cognito-idp.eu-central-1.amazonaws.com/USER_POOL_ID",
            StringComparison.Ordinal))
        {
            return BadRequest("Email change is not available for this account type.");
        }

        var newEmail = body.NewEmail?.Trim().ToLowerInvariant() ?? string.Empty;
        if (newEmail.Length == 0 || !newEmail.Contains('@'))
            return BadRequest("A valid newEmail is required.");

        if (string.IsNullOrEmpty(credentialsConfig.AccessToken))
            return Unauthorized();

        // Asks the backend to change the email attribute. Local user info is not refreshed here;
        // that happens after VerifyEmail confirms the code.
        var result = await apiGatewayService.EmailUpdateAttributesAsync(
            credentialsConfig.AccessToken,
            new Dictionary<string, string> { ["email"] = newEmail },
            cancellationToken);

        if (!result.Success)
            return BadRequest(result.Error ?? "Email change failed.");

        // CodeDestination passes on where the backend says the verification code went. It is null
        // when the result carries no CodeDelivery.
        return Ok(new ChangeEmailResponse { CodeDestination = result.CodeDelivery?.Destination });
    }

    [HttpPost("profile/email/verify")]
    [ProducesResponseType(200)]
    [ProducesResponseType(400)]
    [ProducesResponseType(401)]
    public async Task<IActionResult> VerifyEmail([FromBody] VerifyEmailRequest body, CancellationToken cancellationToken)
    {
        var isValid = await credentialsValidationService.ValidateAndRefreshAsync(cancellationToken);
        if (!isValid)
            return Unauthorized();

        if (!string.Equals(
            credentialsConfig.AuthProvider,
            "cognito-idp.eu-central-1.amazonaws.com/USER_POOL_ID",
            StringComparison.Ordinal))
        {
            return BadRequest("Email change is not available for this account type.");
        }

        if (string.IsNullOrWhiteSpace(body.Code))
            return BadRequest("A verification code is required.");

        if (string.IsNullOrEmpty(credentialsConfig.AccessToken))
            return Unauthorized();

        // Verifies the same "email" attribute that ChangeEmail updated, using the trimmed code the
        // user entered.
        var result = await apiGatewayService.EmailVerifyAttributeAsync(
            credentialsConfig.AccessToken,
            "email",
            body.Code.Trim(),
            cancellationToken);

        if (!result.Success)
            return BadRequest(result.Error ?? "Email verification failed.");

        // The email is refreshed only after verification succeeds, so credentialsConfig.User keeps
        // the old address until then.
        await RefreshUserInfoAsync(cancellationToken);

        return Ok();
    }

    /// <summary>
    /// Copies fresh user attributes from the backend into credentialsConfig.User. It returns
    /// quietly when there is no access token, and keeps the current user when the lookup returns
    /// null.
    /// </summary>
    private async Task RefreshUserInfoAsync(CancellationToken cancellationToken)
    {
        if (string.IsNullOrEmpty(credentialsConfig.AccessToken))
            return;

        var user = await apiGatewayService.EmailGetUserAsync(credentialsConfig.AccessToken, cancellationToken);
        if (user is null)
        {
            logger.LogWarning("Could not refresh user info from Cognito after profile update.");
            return;
        }

        // Updates the existing UserInfo object when there is one, and otherwise starts a new one.
        var user_info = credentialsConfig.User ?? new UserInfo();
        // The email is overwritten only when the backend returned one.
        user_info.Email = user.Email ?? user_info.Email;
        // Both names are replaced together if either is present. For example, GivenName "Ann" with
        // FamilyName null sets LastName to null, and both null leaves the old names alone.
        if (user.GivenName is not null || user.FamilyName is not null)
        {
            user_info.FirstName = user.GivenName;
            user_info.LastName = user.FamilyName;
        }

        // Joins the non-blank names with one space. For example, "Ann" and "Lee" give "Ann Lee",
        // "Ann" and null give "Ann", and two blanks give an empty string, so Name falls back to
        // Email.
        var resolvedName = string.Join(
            ' ',
            new[] { user_info.FirstName, user_info.LastName }
                .Where(s => !string.IsNullOrWhiteSpace(s)));
        user_info.Name = resolvedName.Length > 0 ? resolvedName : user_info.Email;

        credentialsConfig.User = user_info;
    }

    /// <summary>
    /// Best-effort wrapper for GetProfile. Every exception, including cancellation, is logged as a
    /// warning and turned into null.
    /// </summary>
    private async Task<ReferralInfo?> TryGetReferralInfoAsync(CancellationToken cancellationToken)
    {
        try
        {
            return await apiGatewayService.GetReferralInfoAsync(cancellationToken);
        }
        catch (Exception ex)
        {
            logger.LogWarning(ex, "Could not load referral info for profile response.");
            return null;
        }
    }

    [HttpGet("features")]
    [HttpGet("plan")]
    [HttpGet("tier")]
    [ProducesResponseType(typeof(string[]), 200)]
    public IActionResult GetUserFeatures()
    {
        // All three routes return the same list. It comes from featureProvider, while GetStatus
        // reads its features from credentialsConfig, and no credential check is made.
        return Ok(featureProvider
            .GetCurrentFeatures()
            .Select(f => f.ToString())
            .ToArray());
    }

    [HttpGet("features/plans")]
    [ProducesResponseType(typeof(PlanCatalog.PlanDescriptorRecord[]), 200)]
    public IActionResult GetPlanCatalog()
    {
        // Returns the static plan catalog as it stands, with no credential check.
        return Ok(PlanCatalog.All);
    }

    [HttpPost("plan/open")]
    [ProducesResponseType(200)]
    [ProducesResponseType(500)]
    public IActionResult OpenPlans()
    {
        // Asks windowService for a window using the Login and Home window types. A null window
        // becomes a 500; otherwise the window is sent to the plans page.
        var window = windowService.OpenWebWindow(
            MiviDex.Web.Services.WindowType.Login,
            MiviDex.Web.Services.WindowType.Home
        );
        if (window == null)
            return StatusCode(500, "Could not start plan window");

        window?.Navigate("webui/login/plans");
        return Ok();
    }

    /// <summary>
    /// Checkout request. Plan is compared case-insensitively with "Enterprise" and "Free" in
    /// StartCheckout, and any other value goes to the backend along with Interval and ReferralCode.
    /// </summary>
    public class CheckoutRequestDTO
    {
        public string Plan { get; set; } = string.Empty;
        public PaymentInterval Interval { get; set; }
        public string? ReferralCode { get; set; }
    }

    /// <summary>
    /// Both flags default to true. Only the Free path sets RequiresRedirect to false, telling the
    /// UI that no browser step will follow.
    /// </summary>
    public class StartCheckoutResponse
    {
        public bool CheckoutStarted { get; set; } = true;
        public bool RequiresRedirect { get; set; } = true;
    }

    /// <summary>
    /// Subscription status with an added Redirect flag.
    /// </summary>
    public class CheckoutCompleteResponse : SubscriptionStatusResponse
    {
        public bool Redirect { get; set; }
    }

    [HttpPost("plan/checkout")]
    [ProducesResponseType(typeof(StartCheckoutResponse), 200)]
    [ProducesResponseType(401)]
    [ProducesResponseType(500)]
    public async Task<IActionResult> StartCheckout([FromBody] CheckoutRequestDTO requestBody)
    {
        logger.LogTrace("Checkout requested for {Plan} | {Interval}", requestBody.Plan, requestBody.Interval);
        var isValid = await credentialsValidationService.ValidateAndRefreshAsync();
        if (!isValid)
        {
            logger.LogWarning("User not logged in, cannot start checkout");
            return Unauthorized("User not logged in");
        }

        // Enterprise skips provisioning and payment and opens a contact page in the default
        // browser. UseShellExecute is needed on .NET so the URL opens through the shell's default
        // handler instead of being run as a program.
        if (string.Equals(requestBody.Plan, "Enterprise", StringComparison.OrdinalIgnoreCase))
        {
            Process.Start(new ProcessStartInfo("https://vendor.example/contact")
            {
                UseShellExecute = true
            });

            return Ok();
        }

        // The account must be provisioned before a Free or paid plan is set up. A wrong-provider
        // outcome becomes 409 and any other failure 500, using the service's message when there is
        // one.
        var provisionOutcome = await loginService.EnsureAccountProvisionedAsync();
        if (!provisionOutcome.Success)
        {
            logger.LogWarning("Aborting checkout: {Reason}", provisionOutcome.UserMessage);
            return StatusCode(
                provisionOutcome.IsWrongProvider ? 409 : 500,
                provisionOutcome.UserMessage ?? "Could not prepare your account. Please try again.");
        }

        // Free needs no payment session. The choice is recorded in loginService straight away, and
        // the UI is told not to expect a browser redirect.
        if (string.Equals(requestBody.Plan, "Free", StringComparison.OrdinalIgnoreCase))
        {
            loginService.SubmitSelectedPlan("Free");
            var freeResponse = new StartCheckoutResponse
            {
                CheckoutStarted = true,
                RequiresRedirect = false
            };
            return Ok(freeResponse);
        }

        var checkout = await apiGatewayService.CreateCheckoutSessionAsync(
            requestBody.Plan,
            requestBody.Interval,
            requestBody.ReferralCode);
        // Failures are checked in order. A null response gives 500, an Error text from the backend
        // gives 409 with that text, and a response without a checkout URL gives 500.
        if (checkout == null)
        {
            logger.LogError("Could not start checkout session, response is null");
            return StatusCode(500, "Could not start checkout session");
        }

        if (!string.IsNullOrEmpty(checkout.Error))
        {
            logger.LogWarning("Checkout rejected by backend: {Error}", checkout.Error);
            return StatusCode(409, checkout.Error);
        }

        if (string.IsNullOrEmpty(checkout?.CheckoutUrl))
        {
            logger.LogError("Could not start checkout session, checkout is empty");
            return StatusCode(500, "Could not start checkout session");
        }

        var checkoutUrl = checkout.CheckoutUrl;
        // Light and Dark map to their names. Any other theme value, for example one that follows
        // the system, falls back to "light".
        var theme = _appConfig.AppTheme switch
        {
            AppTheme.Light => "light",
            AppTheme.Dark => "dark",
            _ => "light"
        };
        // Two-letter language of the UI culture. For example, de-DE gives "de".
        var locale = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
        // AddQueryString encodes the value and appends it with ? or &. For example, a URL that
        // already ends in ?s=1 gets &theme=dark&locale=de added.
        checkoutUrl = QueryHelpers.AddQueryString(checkoutUrl, "theme", theme);
        checkoutUrl = QueryHelpers.AddQueryString(checkoutUrl, "locale", locale);

        // Opens the payment page in the system browser. The UI then calls plan/checkout/complete
        // once the user returns.
        Process.Start(new ProcessStartInfo(checkoutUrl)
        {
            UseShellExecute = true
        });

        var response = new StartCheckoutResponse
        {
            CheckoutStarted = true,
            RequiresRedirect = true
        };
        return Ok(response);
    }

    [HttpPost("plan/checkout/complete")]
    [ProducesResponseType(200)]
    [ProducesResponseType(401)]
    [ProducesResponseType(500)]
    public async Task<IActionResult> CompleteCheckout()
    {
        logger.LogTrace("Completing checkout requested");
        var isValid = await credentialsValidationService.ValidateAndRefreshAsync();
        if (!isValid)
        {
            logger.LogWarning("User not logged in, cannot complete checkout");
            return Unauthorized("User not logged in");
        }

        // The loop makes up to 5 attempts and waits 2 seconds after each one that fails, the last
        // included. A status that never arrives therefore costs 10 seconds of waiting plus the
        // five calls.
        SubscriptionStatusResponse? status = null;
        string? plan = null;
        // We sometimes get here before the webhook has applied; poll briefly so the UI
        // doesn't drop the user back onto the plan selection screen.
        for (int attempt = 0; attempt < 5; attempt++)
        {
            status = await apiGatewayService.GetSubscriptionStatus();
            // Prefers the backend's EffectivePlan. Without one, a label is derived from the
            // feature list; a null label counts as not ready and triggers another attempt.
            plan = status?.EffectivePlan ?? PlanLabelFromFeatures(status?.Features);
            if (status != null && plan != null)
                break;
            await Task.Delay(TimeSpan.FromSeconds(2));
        }

        // Either the status or a plan label was still missing after the last attempt.
        if (status == null || plan == null)
        {
            logger.LogError("Could not get subscription status after checkout (webhook may not have propagated)");
            return StatusCode(500, "Could not get subscription status");
        }

        logger.LogInformation(
            "Subscription updated: {Status} | {PlanId} | {EndDate} | {Plan}",
            status.Status,
            status.PlanId,
            status.EndDate,
            plan);

        // Apply server truth immediately - don't wait for the next heartbeat,
        // routing decisions here need up-to-date features.
        loginService.ApplyServerFeatures(status.Features);

        return Ok();
    }

    /// <summary>
    /// Picks the highest tier present, checking Enterprise, then Pro, then Basic. For example,
    /// BasicTier with ProTier gives "Pro", and a list with no tier entries, or a null or empty one,
    /// gives null.
    /// </summary>
    private static string? PlanLabelFromFeatures(string[]? features)
    {
        if (features is null || features.Length == 0)
            return null;
        if (Array.IndexOf(features, "EnterpriseTier") >= 0)
            return "Enterprise";
        if (Array.IndexOf(features, "ProTier") >= 0)
            return "Pro";
        if (Array.IndexOf(features, "BasicTier") >= 0)
            return "Basic";
        return null;
    }

    [HttpGet("plan/pricing")]
    [ProducesResponseType(typeof(Dictionary<string, Dictionary<string, LocalizedPriceData>>), 200)]
    [ProducesResponseType(401)]
    public async Task<IActionResult> GetAllPricing()
    {
        logger.LogTrace("All pricing requested");
        var isValid = await credentialsValidationService.ValidateAndRefreshAsync();
        if (!isValid)
        {
            logger.LogWarning("User not logged in, cannot get pricing");
            return Unauthorized("User not logged in");
        }

        // Returns the whole global price table, keyed first by plan, once the credentials check
        // passes.
        return Ok(WebAppGlobals.LocalizedPrice);


    }

    [HttpGet("plan/pricing/{plan}")]
    [ProducesResponseType(typeof(Dictionary<string, LocalizedPriceData>), 200)]
    [ProducesResponseType(401)]
    [ProducesResponseType(400)]
    public async Task<IActionResult> GetPricing([FromRoute] string plan)
    {
        logger.LogTrace("Pricing requested for {Plan}", plan);
        var isValid = await credentialsValidationService.ValidateAndRefreshAsync();
        if (!isValid)
        {
            logger.LogWarning("User not logged in, cannot get pricing");
            return Unauthorized("User not logged in");
        }

        // Looks up the route value in the global price table. A plan with no entry gives 400, and
        // a found plan returns only its inner dictionary.
        if (!WebAppGlobals.LocalizedPrice.TryGetValue(plan, out var pricing))
        {
            logger.LogWarning("Invalid plan requested: {Plan}", plan);
            return BadRequest("Invalid plan");
        }

        return Ok(pricing);


    }

    [HttpGet("plan/details")]
    [ProducesResponseType(typeof(PlanDetails), 200)]
    [ProducesResponseType(401)]
    [ProducesResponseType(500)]
    public async Task<IActionResult> GetPlanDetails()
    {
        logger.LogTrace("Plan details requested");
        var isValid = await credentialsValidationService.ValidateAndRefreshAsync();
        if (!isValid)
        {
            logger.LogWarning("User not logged in, cannot get plan details");
            return Unauthorized("User not logged in");
        }

        // An exception and a null result both end in a bare 500 with no body, but they are logged
        // at different levels.
        PlanDetails? details;
        try
        {
            details = await apiGatewayService.GetPlanDetailsAsync();
        }
        catch (Exception e)
        {
            logger.LogError(e, "Error getting plan details");
            return new StatusCodeResult(500);
        }

        if (details is null)
        {
            logger.LogWarning("Could not get plan details on request");
            return new StatusCodeResult(500);
        }

        return Ok(details);
    }

    public class PortalSessionResponse
    {
        public string Url { get; set; } = string.Empty;
    }

    [HttpGet("portal/session")]
    [ProducesResponseType(typeof(PortalSessionResponse), 200)]
    [ProducesResponseType(401)]
    [ProducesResponseType(500)]
    public async Task<IActionResult> CreatePortalSession()
    {
        logger.LogTrace("Portal session requested");
        var isValid = await credentialsValidationService.ValidateAndRefreshAsync();
        if (!isValid)
        {
            logger.LogWarning("User not logged in, cannot create portal session");
            return Unauthorized("User not logged in");
        }

        try
        {
            // The GET form returns the portal URL for the UI to open itself. The POST below opens
            // the same kind of URL in the system browser instead.
            var url = await apiGatewayService.CreatePortalSessionAsync();
            if (string.IsNullOrEmpty(url))
            {
                logger.LogError("Could not create portal session, url is empty");
                return StatusCode(500, "Could not create portal session");
            }

            return Ok(new PortalSessionResponse { Url = url });
        }
        catch (Exception e)
        {
            logger.LogError(e, "Could not create portal session");
            return StatusCode(500, "Could not create portal session");
        }
    }

    [HttpPost("portal/session")]
    [ProducesResponseType(200)]
    [ProducesResponseType(500)]
    public async Task<IActionResult> OpenPortalSessionInBrowser()
    {
        logger.LogTrace("Portal session requested");
        var isValid = await credentialsValidationService.ValidateAndRefreshAsync();
        if (!isValid)
        {
            logger.LogWarning("User not logged in, cannot create portal session");
            return Unauthorized("User not logged in");
        }

        try
        {
            // Same lookup and error mapping as the GET handler. The only difference is that the
            // URL is opened with the shell rather than returned.
            var url = await apiGatewayService.CreatePortalSessionAsync();
            if (string.IsNullOrEmpty(url))
            {
                logger.LogError("Could not create portal session, url is empty");
                return StatusCode(500, "Could not create portal session");
            }

            Process.Start(new ProcessStartInfo(url)
            {
                UseShellExecute = true
            });

            return Ok();
        }
        catch (Exception e)
        {
            logger.LogError(e, "Could not create portal session");
            return StatusCode(500, "Could not create portal session");
        }
    }


    [HttpGet("twitch/status")]
    [ProducesResponseType(typeof(TwitchStatusDTO), 200)]
    [ProducesResponseType(401)]
    public async Task<IActionResult> GetTwitchStatus()
    {
        logger.LogTrace("Twitch status requested");
        try
        {
            // A null status is returned through Ok(null). The default output formatters write a
            // null value as 204 No Content.
            var twitchStatus = await twitchAuthService.GetConnectedStatus();
            if (twitchStatus != null)
            {
                return Ok(twitchStatus);
            }

            return Ok(null);
        }
        catch (Exception e)
        {
            logger.LogError(e, "Error fetching Twitch status");
            return StatusCode(500, "Error checking Twitch status");
        }
    }

    [HttpPost("twitch/disconnect")]
    [ProducesResponseType(200)]
    public async Task<IActionResult> DisconnectTwitch()
    {
        logger.LogTrace("Twitch disconnect requested");
        // Disconnect reports a bool. False is logged and answered with 500.
        var success = await twitchAuthService.Disconnect();

        if (success)
            return Ok();

        logger.LogError("Error disconnecting twitch account");
        return StatusCode(500, "Error checking Twitch status");
    }

    [HttpGet("twitch/callback")]
    public async Task<IActionResult> TwitchCallback([FromQuery] string code, [FromQuery] string state)
    {
        logger.LogInformation("Received Twitch callback");
        // This is the browser's redirect target after Twitch authorization. The code query value
        // is handed to twitchAuthService to exchange.
        var success = await twitchAuthService.StartCodeExchange(code);
        if (success)
        {
            // The $$ raw string treats single braces as literal text, so the CSS and script braces
            // need no escaping. The page's script tries to close the tab 2000 ms after it loads.
            return Content($$"""
                             <!DOCTYPE html>
                             <html lang="en">
                             <head>
                                 <meta charset="UTF-8">
                                 <meta name="viewport" content="width=device-width, initial-scale=1.0">
                                 <title>Login Successful</title>
                                 <link rel="preconnect" href="https://fonts.googleapis.com">
                                 <link rel="preconnect" href="https://fonts.gstatic.com" crossorigin>
                                 <link href="https://fonts.googleapis.com/css2?family=Inter:wght@500;700&display=swap" rel="stylesheet">
                                 <style>
                                     * { margin: 0; padding: 0; box-sizing: border-box; }
                                     body, html { width: 100%; height: 100%; overflow: hidden; font-family: 'Inter', sans-serif; }
                                     body { display: flex; justify-content: center; align-items: center; background-color: #141416; background: radial-gradient(circle at 50% 40%, rgba(96,81,255,0.25) 0%, #141416 70%); }
                                     .card { text-align: center; padding: 3rem 4rem; border-radius: 16px; background: rgba(38,38,40,0.8); border: 1px solid rgba(237,237,240,0.08); box-shadow: 0 25px 50px rgba(0,0,0,0.5); backdrop-filter: blur(16px); -webkit-backdrop-filter: blur(16px); }
                                     .icon { width: 56px; height: 56px; margin: 0 auto 1.5rem; background: #6051FF; border-radius: 50%; display: flex; align-items: center; justify-content: center; }
                                     .icon svg { width: 28px; height: 28px; stroke: white; stroke-width: 2.5; fill: none; stroke-linecap: round; stroke-linejoin: round; }
                                     h1 { font-size: 1.75rem; font-weight: 700; color: #EDEDF0; margin-bottom: 0.5rem; }
                                     p { font-size: 0.95rem; color: rgba(237,237,240,0.6); }
                                 </style>
                                 <script>
                                     window.addEventListener('DOMContentLoaded', function() { setTimeout(function() { window.close(); }, 2000); });
                                 </script>
                             </head>
                             <body>
                                 <div class="card">
                                     <div class="icon"><svg viewBox="0 0 24 24"><polyline points="20 6 9 17 4 12"/></svg></div>
                                     <h1>Success!</h1>
                                     <p>Redirecting back to the app...</p>
                                 </div>
                             </body>
                             </html>
                             """, "text/html");
        }

        // A failed exchange shows the browser a plain-text 400 instead of the success page.
        return BadRequest("Failed to link Twitch account.");
    }

    [HttpGet("discord/client-id")]
    [ProducesResponseType(typeof(string), 200)]
    public async Task<IActionResult> GetDiscordClientId()
    {
        // Returned as text/plain rather than JSON, so the caller gets the bare client id without
        // quotes.
        var clientId = await discordAuthService.GetClientId();
        return Content(clientId, "text/plain");
    }

    [HttpGet("discord/status")]
    [ProducesResponseType(typeof(DiscordStatusDTO), 200)]
    [ProducesResponseType(500)]
    public async Task<IActionResult> GetDiscordStatus()
    {
        logger.LogTrace("Discord status requested");
        try
        {
            // Unlike the Twitch status handler, the status object is passed to Ok directly,
            // whatever its value.
            var status = await discordAuthService.GetConnectedStatus();
            return Ok(status);
        }
        catch (Exception e)
        {
            logger.LogError(e, "Error fetching Discord status");
            return StatusCode(500, "Error checking Discord status");
        }
    }

    [HttpPost("discord/disconnect")]
    [ProducesResponseType(200)]
    public async Task<IActionResult> DisconnectDiscord()
    {
        logger.LogTrace("Discord disconnect requested");
        // Same contract as the Twitch disconnect: the service's bool maps to 200 or 500.
        var success = await discordAuthService.Disconnect();

        if (success)
            return Ok();

        logger.LogError("Error disconnecting Discord account");
        return StatusCode(500, "Error disconnecting Discord account");
    }

    [HttpGet("discord/callback")]
    public async Task<IActionResult> DiscordCallback([FromQuery] string code, [FromQuery] string state)
    {
        logger.LogInformation("Received Discord callback");
        // Browser redirect target after Discord authorization. Only the code query value is used
        // for the exchange.
        var success = await discordAuthService.StartCodeExchange(code);
        if (success)
        {
            // Serves the same self-closing success page as the Twitch callback, built from a $$
            // raw string so the literal braces need no escaping.
            return Content($$"""
                             <!DOCTYPE html>
                             <html lang="en">
                             <head>
                                 <meta charset="UTF-8">
                                 <meta name="viewport" content="width=device-width, initial-scale=1.0">
                                 <title>Login Successful</title>
                                 <link rel="preconnect" href="https://fonts.googleapis.com">
                                 <link rel="preconnect" href="https://fonts.gstatic.com" crossorigin>
                                 <link href="https://fonts.googleapis.com/css2?family=Inter:wght@500;700&display=swap" rel="stylesheet">
                                 <style>
                                     * { margin: 0; padding: 0; box-sizing: border-box; }
                                     body, html { width: 100%; height: 100%; overflow: hidden; font-family: 'Inter', sans-serif; }
                                     body { display: flex; justify-content: center; align-items: center; background-color: #141416; background: radial-gradient(circle at 50% 40%, rgba(96,81,255,0.25) 0%, #141416 70%); }
                                     .card { text-align: center; padding: 3rem 4rem; border-radius: 16px; background: rgba(38,38,40,0.8); border: 1px solid rgba(237,237,240,0.08); box-shadow: 0 25px 50px rgba(0,0,0,0.5); backdrop-filter: blur(16px); -webkit-backdrop-filter: blur(16px); }
                                     .icon { width: 56px; height: 56px; margin: 0 auto 1.5rem; background: #6051FF; border-radius: 50%; display: flex; align-items: center; justify-content: center; }
                                     .icon svg { width: 28px; height: 28px; stroke: white; stroke-width: 2.5; fill: none; stroke-linecap: round; stroke-linejoin: round; }
                                     h1 { font-size: 1.75rem; font-weight: 700; color: #EDEDF0; margin-bottom: 0.5rem; }
                                     p { font-size: 0.95rem; color: rgba(237,237,240,0.6); }
                                 </style>
                                 <script>
                                     window.addEventListener('DOMContentLoaded', function() { setTimeout(function() { window.close(); }, 2000); });
                                 </script>
                             </head>
                             <body>
                                 <div class="card">
                                     <div class="icon"><svg viewBox="0 0 24 24"><polyline points="20 6 9 17 4 12"/></svg></div>
                                     <h1>Success!</h1>
                                     <p>Redirecting back to the app...</p>
                                 </div>
                             </body>
                             </html>
                             """,
                "text/html");
        }

        // The failure text names the Discord settings the exchange relies on, so a misconfigured
        // install shows the user what to check.
        return BadRequest("Failed to link Discord account. Make sure DiscordClientId, DiscordClientSecret, and the Discord redirect URI are configured.");
    }
}
