namespace MiviDex.Common.Config;

/// <summary>
/// Raised after any telestrator setting changed and was written; listeners read the new values
/// from the config.
/// </summary>
public class TelestratorConfigChangedEventArgs : EventArgs
{
}
