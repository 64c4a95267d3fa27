/*
 * Disposable contract over Makaretu.Dns service profiles: probing, which returns a bool, plus
 * advertising, announcing and unadvertising.
 */
using Makaretu.Dns;

namespace MiviDex.Web.Services;

internal interface IMdnsServiceRegistration : IDisposable
{
    bool Probe(ServiceProfile serviceProfile);
    void Advertise(ServiceProfile serviceProfile);
    void Announce(ServiceProfile serviceProfile);
    void Unadvertise(ServiceProfile serviceProfile);
}
