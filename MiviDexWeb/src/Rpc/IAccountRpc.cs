using System.Threading.Tasks;
using MiviDex.Rpc;

namespace MiviDex.Web.Rpc;

/// <summary>
/// Registered under "account"; GetStatus alone is marked for priority dispatch.
/// </summary>
[FlatBuffersRpc("account")]
public interface IAccountRpc
{
    /// <summary>
    /// Dispatched at priority, so account status is not queued behind slower calls.
    /// </summary>
    [RpcDispatch(RpcDispatch.Priority)]
    Task<AccountStatusDto> GetStatus();

    /// <summary>Login with Google. Desktop starts an auth-code + PKCE flow: opens the system
    /// browser to the IdP, listens on loopback `http://127.0.0.1:{port}/callback`, exchanges
    /// the code + verifier (+ optional `client_secret`) via `/token_proxy`, wraps the resulting
    /// id_token in `account.pb` at `%AppData%\BlueBottle\auth\<machineId>.dat`, and hands the
    /// returned <see cref="LoginResultDto.IdToken"/> to the in-band
    /// <c>window.__BB_CONSUME_LOGIN__</c> channel for the WebView1 LB-side register. MockUser
    /// remains a fallback if Cognito/OAuth config is unavailable.</summary>
    Task<LoginResultDto> LoginGoogle();

    /// <summary>Login with email + password. Desktop does the InitiateAuth USER_PASSWORD_AUTH
    /// against Cognito, handles NEW_PASSWORD_REQUIRED / MFA challenges by prompting the user
    /// in the login panel, wraps the AccessToken in `account.pb`, and hands the result to
    /// the in-band <c>window.__BB_CONSUME_LOGIN__</c> channel. MockUser remains a fallback if
    /// Cognito signup is unavailable, which keeps the mock/dev path usable.</summary>
    Task<LoginResultDto> LoginEmail(string email, string password);

    /// <summary>Renew the Cognito session from its stored refresh token (`account.pb`).
    /// Fails when no refresh token is stored or Cognito rejects it, so the caller can fall
    /// back to opening the desktop login window.</summary>
    Task<RefreshResultDto> Refresh();

    /// <summary>Log the user out. Clears the token from disk, resets the smallAuthChecker slot,
    /// notifies LB via `OnLogout` so the two main menu buttons flip back.</summary>
    Task Logout();

    /// <summary>Cognito self-service signup. Desktop handles the in-desktop verification flow:
    /// if Cognito requires a confirmation step (the common case, since the user pool uses
    /// `auto_verified_attributes = ["email"]`), the returned
    /// <see cref="SignUpResultDto.ConfirmationRequired"/> flag lets LB decide whether to call
    /// ConfirmSignUp with the code next or fall back to the old "check your email and sign
    /// in" copy.</summary>
    Task<SignUpResultDto> SignUp(string email, string password, string? referralCode = null);

    /// <summary>Cognito ConfirmSignUp + auto-login flow: hit `ConfirmSignUp` with the
    /// 6-digit email code, then immediately do a `USER_PASSWORD_AUTH` with the same
    /// email + password to populate the `account.pb` token and drive <see cref="OnLoginSuccess"/>.
    /// On success the desktop hands the JWT to the LB-side login controller without forcing the
    /// user to leave the desktop.</summary>
    Task<SignUpResultDto> ConfirmSignUp(string email, string code);

    /// <summary>Cognito ResendConfirmationCode: triggers a new verification email for the
    /// given username. Desktop calls this when the user clicks "resend code" in the
    /// confirmation panel.</summary>
    Task<SignUpResultDto> ResendConfirmationCode(string email);

    /// <summary>Start a password reset by requesting a verification code for the email.</summary>
    Task<PasswordResetResultDto> ForgotPassword(string email);

    /// <summary>Complete a password reset with the emailed verification code.</summary>
    Task<PasswordResetResultDto> ResetPassword(string email, string code, string newPassword);

    /// <summary>Reopen the external purchase page for the signed-in member, if there is one
    /// available for their current account state. Bounces to login when signed out.</summary>
    Task ShowPurchasePage();
}
