using Farsight.Auth;

namespace MiviDex.Common.Auth.Services.Login;

/// <summary>
/// The feature set after an update. IsStartup is set by the raiser; server updates pass false.
/// </summary>
public class UserFeaturesUpdatedEventArgs(bool isStartup, FeatureSet features) : EventArgs
{
    public bool IsStartup { get; } = isStartup;
    public FeatureSet Features { get; } = features;
}
