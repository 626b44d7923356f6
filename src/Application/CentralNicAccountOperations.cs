using Renrelia.Hostpanel.Plugins.CentralNic.Application.Interfaces;
using Renrelia.Hostpanel.Plugins.CentralNic.Domain;
using Renrelia.Hostpanel.Plugins.CentralNic.Domain.Enums;
using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Provisioning;
using Hostpanel.Sdk.Plugins.Registrar;
using Microsoft.Extensions.Logging;
using Outcome = Hostpanel.Sdk.Plugins.Enums.PanelConnectionOutcome;

namespace Renrelia.Hostpanel.Plugins.CentralNic.Application;

// Everything that is not about one domain: proving a stored login reaches
// CentralNic Reseller. Counting the account's domains is the probe, as it
// changes nothing.
internal sealed class CentralNicAccountOperations
{
    private readonly ICentralNicApi _api;
    private readonly ILogger _logger;

    public CentralNicAccountOperations(ICentralNicApi api, ILogger logger)
    {
        _api = api;
        _logger = logger;
    }

    public async Task<PanelConnectionTestResult> TestConnectionAsync(
        RegistrarTestConnectionContext context, CancellationToken ct)
    {
        // A stored connection that cannot become a CentralNic login is reported as a bad request,
        // and no call is made.
        var connection = CentralNicConnection.TryCreate(context.Connection);
        if (connection is null)
        {
            return PanelConnectionTestResult.Failed(Outcome.BadRequest);
        }

        // Only CentralNicUnavailableException is caught; any other exception from the count,
        // including an unreadable reply, leaves this method.
        try
        {
            var counted = await _api.CountDomainsAsync(connection, ct);
            // A result with neither a value nor a failure is treated as Other, which reports as
            // unreachable.
            return counted.Value is { } c
                ? PanelConnectionTestResult.Connected(null, c.Total)
                : PanelConnectionTestResult.Failed(OutcomeOf(counted.Failure ?? CentralNicFailure.Other));
        }
        catch (CentralNicUnavailableException ex)
        {
            // An unknown outcome is logged with its kind and code, then reported as unreachable
            // rather than as a login problem.
            _logger.LogWarning(
                "The CentralNic Reseller connection test got no answer ({Kind}, code {Code}).",
                ex.Kind, ex.Code);
            return PanelConnectionTestResult.Failed(Outcome.Unreachable);
        }
    }

    // A refused login or a denied session means the login is wrong or lacks
    // access; any other refusal is reported as the reseller not being reached.
    private static Outcome OutcomeOf(CentralNicFailure failure) => failure switch
    {
        CentralNicFailure.AccessDenied => Outcome.Forbidden,
        CentralNicFailure.AuthenticationFailed => Outcome.Forbidden,
        _ => Outcome.Unreachable,
    };
}
