/*
 * Turns each registrar operation into a named CentralNic Reseller command with an ordered list of
 * name/value parameters, sends it through the shared HTTP sender, and branches on the reply's
 * return code. A success code hands the reply to a reader or mapper for a typed value, or to
 * ChangeAsync's plain Done. Any other code goes through FailureOf, which maps it to a failure,
 * usually logs a warning and returns it as a refusal. A code with no known failure, or a success
 * that lacks a needed field, throws instead. Repeated fields are numbered from zero by Numbered,
 * and every number is written in invariant culture.
 */
using System.Globalization;
using Renrelia.Hostpanel.Plugins.CentralNic.Application.Interfaces;
using Renrelia.Hostpanel.Plugins.CentralNic.Domain;
using Renrelia.Hostpanel.Plugins.CentralNic.Domain.Enums;
using Renrelia.Hostpanel.Plugins.CentralNic.Infrastructure.Configuration;
using Renrelia.Hostpanel.Plugins.CentralNic.Infrastructure.Mapping;
using Hostpanel.Sdk.Plugins.Registrar;
using Microsoft.Extensions.Logging;

namespace Renrelia.Hostpanel.Plugins.CentralNic.Infrastructure;

/// <summary>
/// CentralNic Reseller. One method per operation: each states what it means in the registrar
/// world and which commands and parameters that takes. Refusals come back as a result rather
/// than an exception; a reply the plugin cannot use is a contract failure.
/// </summary>
internal sealed class CentralNicApiClient : ICentralNicApi
{
    /// <summary>
    /// Every command goes out through this sender. The connection comes with each call rather than
    /// being stored, so the client keeps no per-call state in its fields.
    /// </summary>
    private readonly CentralNicHttp _http;
    private readonly ILogger _logger;

    public CentralNicApiClient(CentralNicHttp http, ILogger logger)
    {
        _http = http;
        _logger = logger;
    }

    public async Task<CentralNicResult<CentralNicAvailability>> CheckDomainAsync(
        CentralNicConnection connection, string domain, CancellationToken ct)
    {
        var reply = await SendAsync(connection, "CheckDomain", [Pair("domain", domain)], ct);
        // Both the available and the not-available codes are answers about the domain, so both go
        // to the availability reader; only other codes become refusals.
        return reply.Code is CentralNicReturnCodes.DomainAvailable or CentralNicReturnCodes.DomainNotAvailable
            ? CentralNicResult<CentralNicAvailability>.Of(CentralNicReplyReader.Availability(reply))
            : CentralNicResult<CentralNicAvailability>.Refused(FailureOf(reply, "CheckDomain"));
    }

    public async Task<CentralNicResult<CentralNicDomainInfo>> StatusDomainAsync(
        CentralNicConnection connection, string domain, CancellationToken ct)
    {
        // The domain is passed to the reader along with the reply, so the result carries the name
        // that was asked for.
        var reply = await SendAsync(connection, "StatusDomain", [Pair("domain", domain)], ct);
        return reply.Code == CentralNicReturnCodes.Success
            ? CentralNicResult<CentralNicDomainInfo>.Of(CentralNicReplyReader.Domain(domain, reply))
            : CentralNicResult<CentralNicDomainInfo>.Refused(
                FailureOf(reply, "StatusDomain", logRefusal: CentralNicFailures.Of(reply.Code) != CentralNicFailure.NotFound));
    }

    /// <summary>
    /// Only the return code is used: success gives Done, and no reply fields are read.
    /// </summary>
    public Task<CentralNicResult> StatusDomainTransferAsync(CentralNicConnection connection, string domain, CancellationToken ct) =>
        ChangeAsync(connection, "StatusDomainTransfer", [Pair("domain", domain)], ct);

    public async Task<CentralNicResult<string>> AddContactAsync(
        CentralNicConnection connection, RegistrarContact contact, CancellationToken ct)
    {
        var reply = await SendAsync(connection, "AddContact", CentralNicContactMapper.ToParameters(contact), ct);
        // A success whose reply has no CONTACT value throws as an unexpected reply rather than
        // returning a refusal or a null handle.
        return reply.Code == CentralNicReturnCodes.Success
            ? CentralNicResult<string>.Of(reply.First("CONTACT")
                ?? throw new CentralNicUnexpectedReplyException("AddContact", "no contact handle"))
            : CentralNicResult<string>.Refused(FailureOf(reply, "AddContact"));
    }

    public async Task<CentralNicResult<RegistrarContact>> StatusContactAsync(
        CentralNicConnection connection, string handle, CancellationToken ct)
    {
        var reply = await SendAsync(connection, "StatusContact", [Pair("contact", handle)], ct);
        // The mapper yields null when the reply lacks a contact field, and that null becomes an
        // unexpected-reply exception.
        return reply.Code == CentralNicReturnCodes.Success
            ? CentralNicResult<RegistrarContact>.Of(CentralNicContactMapper.FromReply(reply)
                ?? throw new CentralNicUnexpectedReplyException("StatusContact", "a contact field is missing"))
            : CentralNicResult<RegistrarContact>.Refused(FailureOf(reply, "StatusContact"));
    }

    public Task<CentralNicResult> AddDomainAsync(
        CentralNicConnection connection, CentralNicRegistration registration, CancellationToken ct)
    {
        // Parameters go out in this order: domain, period, the four role handles, then nameserver0
        // upward.
        var parameters = new List<KeyValuePair<string, string>>
        {
            Pair("domain", registration.Domain),
            Pair("period", Number(registration.Years)),
        };
        parameters.AddRange(Contacts(registration.Contacts));
        parameters.AddRange(Nameservers(registration.Nameservers));

        return ChangeAsync(connection, "AddDomain", parameters, ct);
    }

    public Task<CentralNicResult> RequestTransferAsync(
        CentralNicConnection connection, CentralNicTransferOrder order, CancellationToken ct)
    {
        // The transfer request sends the auth code and period with the role handles but no
        // nameservers.
        var parameters = new List<KeyValuePair<string, string>>
        {
            Pair("domain", order.Domain),
            Pair("action", "REQUEST"),
            Pair("auth", order.AuthCode),
            Pair("period", Number(order.Years)),
        };
        parameters.AddRange(Contacts(order.Contacts));

        return ChangeAsync(connection, "TransferDomain", parameters, ct);
    }

    /// <summary>
    /// This uses the same TransferDomain command as a request, told apart only by action CANCEL.
    /// </summary>
    public Task<CentralNicResult> CancelTransferAsync(
        CentralNicConnection connection, string domain, CancellationToken ct) =>
        ChangeAsync(connection, "TransferDomain",
            [Pair("domain", domain), Pair("action", "CANCEL")], ct);

    /// <summary>
    /// Both the period and the expiration year are sent as invariant-culture digits.
    /// </summary>
    public Task<CentralNicResult> RenewDomainAsync(
        CentralNicConnection connection, string domain, int years, int expirationYear, CancellationToken ct) =>
        ChangeAsync(connection, "RenewDomain",
            [Pair("domain", domain), Pair("period", Number(years)), Pair("expiration", Number(expirationYear))], ct);

    public Task<CentralNicResult> SetNameserversAsync(
        CentralNicConnection connection, string domain, IReadOnlyList<string> nameservers, CancellationToken ct)
    {
        // For nameservers a and b this sends domain, nameserver0=a, nameserver1=b. An empty list
        // sends only the domain.
        var parameters = new List<KeyValuePair<string, string>> { Pair("domain", domain) };
        parameters.AddRange(Nameservers(nameservers));

        return ChangeAsync(connection, "ModifyDomain", parameters, ct);
    }

    /// <summary>
    /// The lock flag is sent as "1" or "0".
    /// </summary>
    public Task<CentralNicResult> SetTransferLockAsync(
        CentralNicConnection connection, string domain, bool locked, CancellationToken ct) =>
        ChangeAsync(connection, "ModifyDomain",
            [Pair("domain", domain), Pair("transferlock", locked ? "1" : "0")], ct);

    public Task<CentralNicResult> SetContactsAsync(
        CentralNicConnection connection, string domain, CentralNicRoleHandles contacts, CancellationToken ct)
    {
        var parameters = new List<KeyValuePair<string, string>> { Pair("domain", domain) };
        parameters.AddRange(Contacts(contacts));

        return ChangeAsync(connection, "ModifyDomain", parameters, ct);
    }

    public async Task<CentralNicResult<string>> SetAuthCodeAsync(
        CentralNicConnection connection, string domain, CancellationToken ct)
    {
        // Action SET asks for an authorization code, which a success reply must carry in AUTH or
        // the call throws.
        var reply = await SendAsync(connection, "SetAuthCode",
            [Pair("domain", domain), Pair("action", "SET")], ct);
        return reply.Code == CentralNicReturnCodes.Success
            ? CentralNicResult<string>.Of(reply.First("AUTH")
                ?? throw new CentralNicUnexpectedReplyException("SetAuthCode", "no authorization code"))
            : CentralNicResult<string>.Refused(FailureOf(reply, "SetAuthCode"));
    }

    /// <summary>
    /// The mode string is sent as given, with no check here.
    /// </summary>
    public Task<CentralNicResult> SetRenewalModeAsync(
        CentralNicConnection connection, string domain, string mode, CancellationToken ct) =>
        ChangeAsync(connection, "SetDomainRenewalMode",
            [Pair("domain", domain), Pair("renewalmode", mode)], ct);

    public async Task<CentralNicResult<CentralNicDomainCount>> CountDomainsAsync(
        CentralNicConnection connection, CancellationToken ct)
    {
        // Only ConnectionProbeSize entries are asked for; the reader takes the count from the
        // reply.
        var reply = await SendAsync(connection, "QueryDomainList", [Pair("limit", Number(CentralNicLimits.ConnectionProbeSize))], ct);
        return reply.Code == CentralNicReturnCodes.Success
            ? CentralNicResult<CentralNicDomainCount>.Of(CentralNicReplyReader.Count(reply))
            : CentralNicResult<CentralNicDomainCount>.Refused(FailureOf(reply, "QueryDomainList"));
    }

    public async Task<CentralNicResult<IReadOnlyList<CentralNicZonePrice>>> QueryZonePricesAsync(
        CentralNicConnection connection, CancellationToken ct)
    {
        // QueryZoneList takes no parameters; the whole price list comes back in one reply.
        var reply = await SendAsync(connection, "QueryZoneList", [], ct);
        return reply.Code == CentralNicReturnCodes.Success
            ? CentralNicResult<IReadOnlyList<CentralNicZonePrice>>.Of(CentralNicReplyReader.ZonePrices(reply))
            : CentralNicResult<IReadOnlyList<CentralNicZonePrice>>.Refused(
                FailureOf(reply, "QueryZoneList"));
    }

    /// <summary>
    /// Only the return code matters here: success means Done, anything else a refusal.
    /// </summary>
    public Task<CentralNicResult> StatusDnsZoneAsync(
        CentralNicConnection connection, string zone, CancellationToken ct) =>
        ChangeAsync(connection, "StatusDNSZone", [Pair("dnszone", zone)], ct);

    public async Task<CentralNicResult<IReadOnlyList<CentralNicZoneRecord>>> QueryDnsRecordsAsync(
        CentralNicConnection connection, string zone, CancellationToken ct)
    {
        // The zone name goes to the reader with the reply.
        var reply = await SendAsync(connection, "QueryDNSZoneRRList", [Pair("dnszone", zone)], ct);
        return reply.Code == CentralNicReturnCodes.Success
            ? CentralNicResult<IReadOnlyList<CentralNicZoneRecord>>.Of(CentralNicReplyReader.Records(zone, reply))
            : CentralNicResult<IReadOnlyList<CentralNicZoneRecord>>.Refused(
                FailureOf(reply, "QueryDNSZoneRRList"));
    }

    public Task<CentralNicResult> AddDnsZoneAsync(
        CentralNicConnection connection, string zone, IReadOnlyList<string> lines, CancellationToken ct)
    {
        var parameters = new List<KeyValuePair<string, string>> { Pair("dnszone", zone) };
        // Lines become rr0, rr1 and so on, in list order.
        parameters.AddRange(Numbered("rr", lines));

        return ChangeAsync(connection, "AddDNSZone", parameters, ct);
    }

    public Task<CentralNicResult> ModifyDnsZoneAsync(
        CentralNicConnection connection, string zone, IReadOnlyList<string> add, IReadOnlyList<string> remove,
        CancellationToken ct)
    {
        var parameters = new List<KeyValuePair<string, string>> { Pair("dnszone", zone) };
        // Removals are placed before additions, and each prefix counts from zero on its own. One
        // removal and two additions give delrr0, addrr0, addrr1.
        parameters.AddRange(Numbered("delrr", remove));
        parameters.AddRange(Numbered("addrr", add));

        return ChangeAsync(connection, "ModifyDNSZone", parameters, ct);
    }

    public Task<CentralNicResult> DeleteDnsZoneAsync(
        CentralNicConnection connection, string zone, CancellationToken ct) =>
        ChangeAsync(connection, "DeleteDNSZone", [Pair("dnszone", zone)], ct);

    public async Task<CentralNicResult<IReadOnlyList<CentralNicMailForward>>> QueryMailForwardsAsync(
        CentralNicConnection connection, string zone, CancellationToken ct)
    {
        // wide=1 is sent along with the zone on every listing.
        var reply = await SendAsync(connection, "QueryMailFwdList",
            [Pair("dnszone", zone), Pair("wide", "1")], ct);
        return reply.Code == CentralNicReturnCodes.Success
            ? CentralNicResult<IReadOnlyList<CentralNicMailForward>>.Of(CentralNicReplyReader.MailForwards(reply))
            : CentralNicResult<IReadOnlyList<CentralNicMailForward>>.Refused(
                FailureOf(reply, "QueryMailFwdList"));
    }

    public Task<CentralNicResult> AddMailForwardAsync(
        CentralNicConnection connection, string from, string to, CancellationToken ct) =>
        ChangeAsync(connection, "AddMailFwd", [Pair("from", from), Pair("to", to)], ct);

    public Task<CentralNicResult> DeleteMailForwardAsync(
        CentralNicConnection connection, string from, CancellationToken ct) =>
        ChangeAsync(connection, "DeleteMailFwd", [Pair("from", from)], ct);

    // A command that only says yes or no.
    private async Task<CentralNicResult> ChangeAsync(
        CentralNicConnection connection, string command, IReadOnlyList<KeyValuePair<string, string>> parameters,
        CancellationToken ct)
    {
        // Every yes-or-no command ends here: success gives the shared Done, and other codes go
        // through FailureOf with the command name used for logging and exceptions.
        var reply = await SendAsync(connection, command, parameters, ct);
        return reply.Code == CentralNicReturnCodes.Success
            ? CentralNicResult.Done
            : CentralNicResult.Refused(FailureOf(reply, command));
    }

    /// <summary>
    /// The command and parameters are wrapped in a CentralNicCall, whose printed form shows only
    /// the parameter count.
    /// </summary>
    private Task<CentralNicReply> SendAsync(
        CentralNicConnection connection, string command, IReadOnlyList<KeyValuePair<string, string>> parameters,
        CancellationToken ct) =>
        _http.SendAsync(connection, new CentralNicCall(command, parameters), ct);

    // A refusal is an answer, so it is logged and returned, not thrown. The caller owns what a
    // refusal means for it.
    private CentralNicFailure FailureOf(CentralNicReply reply, string command, bool logRefusal = true)
    {
        // Codes CentralNicFailures does not map throw here, so callers never get a refusal for an
        // unknown code.
        var failure = CentralNicFailures.Of(reply.Code)
            ?? throw new CentralNicUnexpectedReplyException(command, $"return code {reply.Code} was not expected");

        // Only StatusDomain turns logging off, for NotFound; every other refusal is logged.
        if (logRefusal)
        {
            _logger.LogWarning("CentralNic Reseller refused {Command} with return code {Code}.", command, reply.Code);
        }

        return failure;
    }

    // Each role takes one handle, in its field numbered zero.
    private static IEnumerable<KeyValuePair<string, string>> Contacts(CentralNicRoleHandles contacts)
    {
        // Roles are emitted as owner, admin, tech, billing. The iterator is lazy and runs when
        // AddRange enumerates it.
        yield return Pair("ownercontact0", contacts.Owner);
        yield return Pair("admincontact0", contacts.Admin);
        yield return Pair("techcontact0", contacts.Tech);
        yield return Pair("billingcontact0", contacts.Billing);
    }

    private static IEnumerable<KeyValuePair<string, string>> Nameservers(IReadOnlyList<string> nameservers) =>
        Numbered("nameserver", nameservers);

    /// <summary>
    /// Select is lazy and its index starts at zero, so the first value is named prefix0.
    /// </summary>
    private static IEnumerable<KeyValuePair<string, string>> Numbered(string prefix, IReadOnlyList<string> values) =>
        values.Select((value, index) => Pair(prefix + Number(index), value));

    private static KeyValuePair<string, string> Pair(string name, string value) => new(name, value);

    /// <summary>
    /// Invariant culture keeps the digits the same whatever the thread culture is.
    /// </summary>
    private static string Number(int value) => value.ToString(CultureInfo.InvariantCulture);
}
