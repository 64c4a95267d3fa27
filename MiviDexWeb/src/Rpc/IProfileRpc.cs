using System.Threading.Tasks;
using MiviDex.Rpc;

namespace MiviDex.Web.Rpc;

/// <summary>
/// Desktop RPCs for the user-initiated profile surface: read + mutate the signed-in
/// member's profile. Every method is a user-click consequence; none fires on the
/// automatic login/profile hydration path.
/// </summary>
[FlatBuffersRpc("profile")]
[RpcDispatch(RpcDispatch.Priority)]
public interface IProfileRpc
{
    /// <summary>Joined profile + identity read. Refreshes the advisory identity only when the server handed back a token.</summary>
    Task<ProfileDto> GetProfile();

    /// <summary>Edit the person's names. Blank names surface as the server's validation
    /// result rather than a JS validation variant per owner.</summary>
    Task<ProfileUpdateResultDto> UpdateName(string givenName, string familyName);

    /// <summary>Start an email change; the outcome says which confirmation delivery happened.</summary>
    Task<EmailChangeResultDto> ChangeEmail(string newEmail);

    /// <summary>Confirm the code emailed for a pending change of this app's own email.</summary>
    Task<ProfileUpdateResultDto> VerifyEmail(string code);

    /// <summary>Change the account password (Cognito requires the session to be live).</summary>
    Task<ProfileUpdateResultDto> ChangePassword(string oldPassword, string newPassword);
}
