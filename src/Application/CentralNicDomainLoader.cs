using Hostpanel.Sdk.Plugins.Registrar;
using Renrelia.Hostpanel.Plugins.CentralNic.Application.Interfaces;
using Renrelia.Hostpanel.Plugins.CentralNic.Domain;
using Renrelia.Hostpanel.Plugins.CentralNic.Domain.Enums;

namespace Renrelia.Hostpanel.Plugins.CentralNic.Application;

/// <summary>
///     The connection and the domain, checked before anything else runs, so no command reaches the API
///     with an unusable account or an unnormalisable name.
/// </summary>
internal sealed class CentralNicDomainLoader(ICentralNicApi api)
{
    /// <summary>
    /// Checks run in order: connection, then name, then the API. The first two fail before any
    /// request is sent. An unusable connection maps to AccessDenied and an unnormalisable name to
    /// NotFound.
    /// </summary>
    public async Task<CentralNicResult<CentralNicLoaded>> LoadAsync(RegistrarConnection connection, string name, CancellationToken ct)
    {
        CentralNicConnection? checkedConnection = CentralNicConnection.TryCreate(connection);
        if (checkedConnection is null) return CentralNicResult<CentralNicLoaded>.Refused(CentralNicFailure.AccessDenied);

        string? normalized = CentralNicDomainName.Normalize(name);
        if (normalized is null) return CentralNicResult<CentralNicLoaded>.Refused(CentralNicFailure.NotFound);

        CentralNicResult<CentralNicDomainInfo> info = await api.StatusDomainAsync(checkedConnection, normalized, ct);
        // A lookup that returns no domain and no failure is refused as Other.
        return info.Value is { } domain
            ? CentralNicResult<CentralNicLoaded>.Of(new CentralNicLoaded(checkedConnection, domain))
            : CentralNicResult<CentralNicLoaded>.Refused(info.Failure ?? CentralNicFailure.Other);
    }
}
