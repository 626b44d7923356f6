/*
 * Declares the asynchronous operations the plugin runs against the CentralNic service. These cover
 * domain checks, registration, transfer, renewal and changes, contact creation and lookup, account
 * counts and zone prices, DNS zones and mail forwarding. Every method takes a CentralNicConnection
 * and a CancellationToken and returns a CentralNicResult. The result is generic where data comes
 * back, so callers read success, failure and payload from one result type.
 */
using Renrelia.Hostpanel.Plugins.CentralNic.Domain;
using Hostpanel.Sdk.Plugins.Registrar;

namespace Renrelia.Hostpanel.Plugins.CentralNic.Application.Interfaces;

/// <summary>
/// Being internal, the interface can be implemented and called only inside this assembly.
/// </summary>
internal interface ICentralNicApi
{
    Task<CentralNicResult<CentralNicAvailability>> CheckDomainAsync(CentralNicConnection connection, string domain, CancellationToken ct);

    Task<CentralNicResult<CentralNicDomainInfo>> StatusDomainAsync(CentralNicConnection connection, string domain, CancellationToken ct);

    /// <summary>
    /// The result here is not generic, so callers learn only whether the transfer status call
    /// succeeded and get no transfer details back.
    /// </summary>
    Task<CentralNicResult> StatusDomainTransferAsync(CentralNicConnection connection, string domain, CancellationToken ct);

    /// <summary>
    /// On success a string comes back. StatusContactAsync below looks a contact up by a string
    /// handle and returns the host SDK's RegistrarContact.
    /// </summary>
    Task<CentralNicResult<string>> AddContactAsync(CentralNicConnection connection, RegistrarContact contact, CancellationToken ct);

    Task<CentralNicResult<RegistrarContact>> StatusContactAsync(CentralNicConnection connection, string handle, CancellationToken ct);

    Task<CentralNicResult> AddDomainAsync(CentralNicConnection connection, CentralNicRegistration registration, CancellationToken ct);

    Task<CentralNicResult> RequestTransferAsync(CentralNicConnection connection, CentralNicTransferOrder order, CancellationToken ct);

    Task<CentralNicResult> CancelTransferAsync(CentralNicConnection connection, string domain, CancellationToken ct);

    /// <summary>
    /// The number of years and the expiration year are passed as separate integers, so the caller
    /// supplies both rather than one being derived from the other.
    /// </summary>
    Task<CentralNicResult> RenewDomainAsync(CentralNicConnection connection, string domain, int years, int expirationYear, CancellationToken ct);

    Task<CentralNicResult> SetNameserversAsync(CentralNicConnection connection, string domain, IReadOnlyList<string> nameservers, CancellationToken ct);

    Task<CentralNicResult> SetTransferLockAsync(CentralNicConnection connection, string domain, bool locked, CancellationToken ct);

    /// <summary>
    /// All role handles for the domain travel together in one CentralNicRoleHandles value instead
    /// of one call per role.
    /// </summary>
    Task<CentralNicResult> SetContactsAsync(CentralNicConnection connection, string domain, CentralNicRoleHandles contacts, CancellationToken ct);

    /// <summary>
    /// No code is passed in, only the domain, so the string returned is the value produced by the
    /// call itself.
    /// </summary>
    Task<CentralNicResult<string>> SetAuthCodeAsync(CentralNicConnection connection, string domain, CancellationToken ct);

    /// <summary>
    /// The mode is a plain string, not an enum, so the caller must pass a value the service
    /// accepts.
    /// </summary>
    Task<CentralNicResult> SetRenewalModeAsync(CentralNicConnection connection, string domain, string mode, CancellationToken ct);

    Task<CentralNicResult<CentralNicDomainCount>> CountDomainsAsync(CentralNicConnection connection, CancellationToken ct);

    Task<CentralNicResult<IReadOnlyList<CentralNicZonePrice>>> QueryZonePricesAsync(CentralNicConnection connection, CancellationToken ct);

    Task<CentralNicResult> StatusDnsZoneAsync(CentralNicConnection connection, string zone, CancellationToken ct);

    Task<CentralNicResult<IReadOnlyList<CentralNicZoneRecord>>> QueryDnsRecordsAsync(CentralNicConnection connection, string zone, CancellationToken ct);

    /// <summary>
    /// Creating a zone takes its full list of record lines. Modifying one takes separate lists of
    /// lines to add and to remove.
    /// </summary>
    Task<CentralNicResult> AddDnsZoneAsync(CentralNicConnection connection, string zone, IReadOnlyList<string> lines, CancellationToken ct);

    Task<CentralNicResult> ModifyDnsZoneAsync(CentralNicConnection connection, string zone, IReadOnlyList<string> add, IReadOnlyList<string> remove, CancellationToken ct);

    Task<CentralNicResult> DeleteDnsZoneAsync(CentralNicConnection connection, string zone, CancellationToken ct);

    Task<CentralNicResult<IReadOnlyList<CentralNicMailForward>>> QueryMailForwardsAsync(CentralNicConnection connection, string zone, CancellationToken ct);

    /// <summary>
    /// Adding and deleting a forward take no zone argument, unlike QueryMailForwardsAsync, which is
    /// scoped to one zone.
    /// </summary>
    Task<CentralNicResult> AddMailForwardAsync(CentralNicConnection connection, string from, string to, CancellationToken ct);

    Task<CentralNicResult> DeleteMailForwardAsync(CentralNicConnection connection, string from, CancellationToken ct);
}
