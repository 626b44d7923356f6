/*
 * Pairs the registrar connection with the loaded domain info, exposing the domain's name as
 * Domain.
 */
using Renrelia.Hostpanel.Plugins.CentralNic.Domain;

namespace Renrelia.Hostpanel.Plugins.CentralNic.Application;

internal sealed record CentralNicLoaded(CentralNicConnection Connection, CentralNicDomainInfo Info)
{
    public string Domain => Info.Name;
}
