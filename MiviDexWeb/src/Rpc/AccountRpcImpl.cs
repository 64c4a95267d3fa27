/*
 * Implements the account RPC service by turning each call into work on the shared credential state
 * and the auth services, then packing the outcome into the DTOs. The login methods first run a
 * provider (the Google coordinator or email/password auth). They then check
 * CredentialsConfig.IsValid and, if it holds, call ValidateAndRefreshAsync before reporting the
 * email from that same config. Sign-up, confirmation and password calls go straight to
 * ApiGatewayService and pass its Success and Error through. Methods with a try block catch every
 * exception and return a failure DTO carrying the message, and every call passes
 * CancellationToken.None.
 */
using MiviDex.Common.Abstractions;
using MiviDex.Common.Auth.Config;
using MiviDex.Common.Auth.Providers;
using MiviDex.Common.Auth.Services;
using MiviDex.Web.Services;
using MiviDex.Web.Services.Login;
using Microsoft.Extensions.Logging;

namespace MiviDex.Web.Rpc;

public class AccountRpcImpl : IAccountRpc
{
    private readonly ILogger<AccountRpcImpl> _logger;
    /// <summary>
    /// Shared credential state. EmailPasswordAuth receives it as an argument, and each login result
    /// is decided by reading it after the provider call returns.
    /// </summary>
    private readonly CredentialsConfig _credentialsConfig;
    private readonly ICredentialsValidationService _credentialsValidationService;
    private readonly GoogleLoginCoordinator _googleLoginCoordinator;
    private readonly EmailPasswordAuth _emailPasswordAuth;
    private readonly ApiGatewayService _apiGatewayService;
    private readonly ILoginUIProvider _loginUIProvider;

    public AccountRpcImpl(
        ILogger<AccountRpcImpl> logger,
        CredentialsConfig credentialsConfig,
        ICredentialsValidationService credentialsValidationService,
        GoogleLoginCoordinator googleLoginCoordinator,
        EmailPasswordAuth emailPasswordAuth,
        ApiGatewayService apiGatewayService,
        ILoginUIProvider loginUIProvider)
    {
        _logger = logger;
        _credentialsConfig = credentialsConfig;
        _credentialsValidationService = credentialsValidationService;
        _googleLoginCoordinator = googleLoginCoordinator;
        _emailPasswordAuth = emailPasswordAuth;
        _apiGatewayService = apiGatewayService;
        _loginUIProvider = loginUIProvider;
    }

    /// <summary>
    /// Builds a snapshot synchronously from CredentialsConfig and wraps it in a completed task,
    /// with features sent as strings via ToString. When User is null the DTO's User stays null and
    /// slot 2 is not written.
    /// </summary>
    public Task<AccountStatusDto> GetStatus()
    {
        var status = new AccountStatusDto
        {
            IsLoggedIn = _credentialsConfig.IsValid(),
            NeedsRefresh = _credentialsConfig.NeedsRefresh(),
            AuthProvider = _credentialsConfig.AuthProvider,
            Features = _credentialsConfig.GetCurrentFeatures().Select(f => f.ToString()).ToList()
        };

        var user = _credentialsConfig.User;
        if (user != null)
        {
            // Only Email, Name and Picture are copied; the DTO's ReferralCode is left unset.
            status.User = new AccountUserDto
            {
                Email = user.Email,
                Name = user.Name,
                Picture = user.Picture
            };
        }

        return Task.FromResult(status);
    }

    public async Task<LoginResultDto> LoginGoogle()
    {
        _logger.LogInformation("Google login requested via RPC");
        try
        {
            // Because this awaits the coordinator and then reads IsValid, success is judged by the
            // credential state rather than by any value returned from the coordinator.
            await _googleLoginCoordinator.RequestLoginAsync();
            if (_credentialsConfig.IsValid())
            {
                // Runs validate-and-refresh before answering, so the email returned is read after
                // it; the boolean it returns is not checked here.
                await _credentialsValidationService.ValidateAndRefreshAsync(CancellationToken.None);
                return new LoginResultDto { Success = true, Email = _credentialsConfig.User?.Email };
            }

            return new LoginResultDto { Success = false, Error = "Login failed" };
        }
        catch (OperationCanceledException)
        {
            // Cancellation is reported as a plain failure with no error log. This catch must stay
            // ahead of the general one, which C# would otherwise reject as unreachable.
            return new LoginResultDto { Success = false, Error = "Login cancelled" };
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Google login failed");
            return new LoginResultDto { Success = false, Error = ex.Message };
        }
    }

    public async Task<LoginResultDto> LoginEmail(string email, string password)
    {
        // Blank input is rejected before any logging or auth call, and whitespace-only input
        // counts as blank, e.g. an email of "  " returns the required-fields error.
        if (string.IsNullOrWhiteSpace(email) || string.IsNullOrWhiteSpace(password))
        {
            return new LoginResultDto { Success = false, Error = "Email and password are required" };
        }

        _logger.LogInformation("Email login requested via RPC");
        try
        {
            var result = await _emailPasswordAuth.RequestLogin(_credentialsConfig, email, password, CancellationToken.None);
            // The provider's result and the credential state must both agree; a true result with
            // invalid credentials still reports Invalid credentials.
            if (result && _credentialsConfig.IsValid())
            {
                await _credentialsValidationService.ValidateAndRefreshAsync(CancellationToken.None);
                return new LoginResultDto { Success = true, Email = _credentialsConfig.User?.Email };
            }

            return new LoginResultDto { Success = false, Error = "Invalid credentials" };
        }
        catch (Amazon.CognitoIdentityProvider.Model.UserNotConfirmedException)
        {
            // Cognito's UserNotConfirmedException becomes a NotConfirmed result carrying the typed
            // email, so the caller can route to confirmation. It is caught before the general
            // handler for the same ordering reason as in LoginGoogle.
            _logger.LogInformation("Email login: account not confirmed; routing to confirmation.");
            return new LoginResultDto { Success = false, NotConfirmed = true, Email = email };
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Email login failed");
            return new LoginResultDto { Success = false, Error = ex.Message };
        }
    }

    public async Task<RefreshResultDto> Refresh()
    {
        try
        {
            // Success is exactly the service's boolean; only an exception fills Error.
            var refreshed = await _credentialsValidationService.ValidateAndRefreshAsync(CancellationToken.None);
            return new RefreshResultDto { Success = refreshed };
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Credential refresh failed");
            return new RefreshResultDto { Success = false, Error = ex.Message };
        }
    }

    public Task Logout()
    {
        _logger.LogInformation("Logout requested via RPC");
        // Delegates to the validation service's Invalidate with no try block, so anything it
        // throws reaches the RPC caller.
        _credentialsValidationService.Invalidate();
        return Task.CompletedTask;
    }

    public async Task<SignUpResultDto> SignUp(string email, string password, string? referralCode = null)
    {
        _logger.LogInformation("Sign-up requested via RPC for {Email}", email);
        try
        {
            var result = await _apiGatewayService.EmailSignUpAsync(email, password, referralCode, CancellationToken.None);
            // AlreadyExists is inferred from the error text by a case-insensitive search for
            // "already" or "exists". For example, "User already exists" gives true and "Password
            // too short" gives false. A null Error makes both Contains results null, which the ==
            // true comparisons turn into false.
            return new SignUpResultDto
            {
                Success = result.Success,
                AlreadyExists = result.Error?.Contains("already", StringComparison.OrdinalIgnoreCase) == true
                    || result.Error?.Contains("exists", StringComparison.OrdinalIgnoreCase) == true,
                Error = result.Error
            };
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Sign-up failed for {Email}", email);
            return new SignUpResultDto { Success = false, Error = ex.Message };
        }
    }

    public async Task<SignUpResultDto> ConfirmSignUp(string email, string code)
    {
        _logger.LogInformation("Confirm sign-up requested via RPC for {Email}", email);
        try
        {
            var result = await _apiGatewayService.EmailConfirmAsync(email, code, CancellationToken.None);
            // Reuses SignUpResultDto but never sets AlreadyExists, so it always travels as false.
            return new SignUpResultDto { Success = result.Success, Error = result.Error };
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Confirm sign-up failed for {Email}", email);
            return new SignUpResultDto { Success = false, Error = ex.Message };
        }
    }

    public async Task<SignUpResultDto> ResendConfirmationCode(string email)
    {
        _logger.LogInformation("Resend confirmation code requested via RPC for {Email}", email);
        try
        {
            var result = await _apiGatewayService.EmailResendCodeAsync(email, CancellationToken.None);
            return new SignUpResultDto { Success = result.Success, Error = result.Error };
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Resend code failed for {Email}", email);
            return new SignUpResultDto { Success = false, Error = ex.Message };
        }
    }

    public async Task<PasswordResetResultDto> ForgotPassword(string email)
    {
        _logger.LogInformation("Forgot-password requested via RPC for {Email}", email);
        try
        {
            var result = await _apiGatewayService.EmailForgotPasswordAsync(email, CancellationToken.None);
            return new PasswordResetResultDto { Success = result.Success, Error = result.Error };
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Forgot-password failed for {Email}", email);
            return new PasswordResetResultDto { Success = false, Error = ex.Message };
        }
    }

    public async Task<PasswordResetResultDto> ResetPassword(string email, string code, string newPassword)
    {
        _logger.LogInformation("Password reset requested via RPC for {Email}", email);
        try
        {
            var result = await _apiGatewayService.EmailResetPasswordAsync(email, code, newPassword, CancellationToken.None);
            return new PasswordResetResultDto { Success = result.Success, Error = result.Error };
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Password reset failed for {Email}", email);
            return new PasswordResetResultDto { Success = false, Error = ex.Message };
        }
    }

    public Task ShowPurchasePage()
    {
        _logger.LogInformation("Dev: navigating to purchase page");
        // The navigation task is not awaited, so this returns before navigation finishes and its
        // outcome is not observed here; the relative path "../purchase" is passed as is.
        _loginUIProvider.NavigateToPageAsync("../purchase", CancellationToken.None);
        return Task.CompletedTask;
    }
}
