namespace MiviDex.Common.Database.Model.Match;

/// <summary>
/// Series length; the value is the number of games the series holds.
/// </summary>
public enum BestOfType
{
    BO1 = 1,
    BO2 = 2,
    BO3 = 3,
    BO5 = 5,
    BO7 = 7,
}
