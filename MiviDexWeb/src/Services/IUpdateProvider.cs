/*
 * Contract for checking for an update and showing it, and for reporting whether updating is
 * possible.
 */
namespace MiviDex.Web.Services;

public interface IUpdateProvider
{
    Task CheckForAndDisplayUpdate();
    bool CanUpdate();
}
