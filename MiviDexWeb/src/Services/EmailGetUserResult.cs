/*
 * Plain settable data classes for a user profile, referral details and where a code was delivered.
 */
using System.Text.Json.Serialization;

namespace MiviDex.Web.Services;

public class EmailGetUserResult
{
    public string Username { get; set; }
    public string Email { get; set; }
    public bool EmailVerified { get; set; }
    public string GivenName { get; set; }
    public string FamilyName { get; set; }
}

public class ReferralInfo
{
    public string ReferralCode { get; set; }

    /// <summary>
    /// Binds the JSON key referralFeaturesUntil to this differently named property; null means no
    /// date.
    /// </summary>
    [JsonPropertyName("referralFeaturesUntil")]
    public DateTime? ReferralBasicUntil { get; set; }

    public int ReferralRewardCount { get; set; } = 0;

    /// <summary>
    /// Starts as an empty array, so an absent list reads as empty, not null.
    /// </summary>
    public string[] ReferralRewardFeatures { get; set; } = [];

    public bool Provisioned { get; set; } = false;
}

public class CodeDeliveryDetails
{
    public string Destination { get; set; }
    public string Medium { get; set; }
    public string AttributeName { get; set; }
}
