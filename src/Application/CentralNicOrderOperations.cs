/*
 * Carries out domain orders against the registry API: availability checks, zone price lists,
 * registration, inbound transfer, renewal, an activity check and transfer cancellation. The public
 * methods check the connection settings and normalize the domain name before the first registry
 * call. Register, transfer and renew then read the registry's current state, so work already
 * finished by another path, or by an earlier attempt whose response was lost, is answered as
 * AlreadyDone instead of being repeated. Registration and transfer create contact handles only
 * after those status checks pass, then submit the order, and report a pending order when the
 * registry has not yet confirmed the domain. Renewal and the activity check go through the shared
 * domain loader, and cancellation writes a mark to the cancelled-transfers store before it calls
 * the registry.
 */
using Renrelia.Hostpanel.Plugins.CentralNic.Application.Interfaces;
using Renrelia.Hostpanel.Plugins.CentralNic.Domain;
using Renrelia.Hostpanel.Plugins.CentralNic.Domain.Enums;
using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Registrar;
using Hostpanel.Sdk.Plugins.Results;

namespace Renrelia.Hostpanel.Plugins.CentralNic.Application;

/// <summary>
/// The order operations of <see cref="CentralNicRegistrarPlugin"/>: availability, TLD pricing,
/// registration, transfer and renewal — including their already-done and refusal branches.
/// </summary>
internal sealed class CentralNicOrderOperations
{
    /// <summary>
    /// Registry client used for every status, check, price, add, transfer, renew and cancel call in
    /// this class.
    /// </summary>
    private readonly ICentralNicApi _api;
    /// <summary>
    /// Loads a domain from connection settings and a name, yielding the connection, normalized name
    /// and domain info together; used by renewal and the activity check.
    /// </summary>
    private readonly CentralNicDomainLoader _loader;
    /// <summary>
    /// Creates the registrant and role contact handles that registration and transfer orders carry.
    /// </summary>
    private readonly CentralNicContactHandles _contacts;
    /// <summary>
    /// Cancel marks keyed by connection, domain and registrar reference, consulted once the
    /// registry no longer reports a pending transfer.
    /// </summary>
    private readonly CentralNicCancelledTransfers _cancelled;

    public CentralNicOrderOperations(
        ICentralNicApi api,
        CentralNicDomainLoader loader,
        CentralNicContactHandles contacts,
        CentralNicCancelledTransfers cancelled)
    {
        _api = api;
        _loader = loader;
        _contacts = contacts;
        _cancelled = cancelled;
    }

    /// <summary>
    /// Unusable settings are refused as NotConfigured, but an unparseable name is a completed
    /// answer (not available, InvalidDomain), because it is a fact about the name rather than a
    /// failed call.
    /// </summary>
    public async Task<ValueResult<RegistrarAvailability, RegistrarRefusalReason>> CheckAvailabilityAsync(
        RegistrarAvailabilityContext context,
        CancellationToken ct)
    {
        var connection = CentralNicConnection.TryCreate(context.Connection);
        if (connection is null)
            return ValueResult<RegistrarAvailability, RegistrarRefusalReason>.Refused(RegistrarRefusalReason.NotConfigured);

        var domain = CentralNicDomainName.Normalize(context.DomainName);
        if (domain is null)
        {
            return ValueResult<RegistrarAvailability, RegistrarRefusalReason>.Done(
                new RegistrarAvailability(false) { Reason = RegistrarAvailabilityReason.InvalidDomain });
        }

        // A result without a value counts as failed; a missing failure code falls back to Other,
        // and Misconfigured is passed as the fallback reason.
        var result = await _api.CheckDomainAsync(connection, domain, ct);
        var availability = result.Value;
        if (availability is null)
            return CentralNicOutcomes.Refused<RegistrarAvailability>(result.Failure ?? CentralNicFailure.Other, RegistrarRefusalReason.Misconfigured);

        return ValueResult<RegistrarAvailability, RegistrarRefusalReason>.Done(AvailabilityOf(availability));
    }

    /// <summary>
    /// Each zone row is converted by its own ToPricing, and the list is materialized so the result
    /// holds plain values rather than a deferred query.
    /// </summary>
    public async Task<ValueResult<IReadOnlyList<RegistrarTldPricing>, RegistrarRefusalReason>> GetTldPricingAsync(
        RegistrarPricingContext context,
        CancellationToken ct)
    {
        var connection = CentralNicConnection.TryCreate(context.Connection);
        if (connection is null)
            return ValueResult<IReadOnlyList<RegistrarTldPricing>, RegistrarRefusalReason>.Refused(RegistrarRefusalReason.NotConfigured);

        var prices = await _api.QueryZonePricesAsync(connection, ct);
        var zones = prices.Value;
        if (zones is null)
            return CentralNicOutcomes.Refused<IReadOnlyList<RegistrarTldPricing>>(prices.Failure ?? CentralNicFailure.Other, RegistrarRefusalReason.Misconfigured);

        return ValueResult<IReadOnlyList<RegistrarTldPricing>, RegistrarRefusalReason>.Done(
            zones.Select(static row => row.ToPricing()).ToList());
    }

    /// <summary>
    /// The settings, name, period and nameserver checks run before any registry call, so bad input
    /// never creates contacts or reaches the registry.
    /// </summary>
    public async Task<ValueResult<RegistrarOrder, RegistrarRefusalReason>> RegisterAsync(
        RegistrarRegisterContext context,
        CancellationToken ct)
    {
        var connection = CentralNicConnection.TryCreate(context.Connection);
        if (connection is null) return Refused(RegistrarRefusalReason.NotConfigured);

        var domain = CentralNicDomainName.Normalize(context.DomainName);
        if (domain is null) return Refused(RegistrarRefusalReason.InvalidDomain);

        if (!IsPeriod(context.Years)) return Refused(RegistrarRefusalReason.Misconfigured);

        var nameservers = CentralNicNameservers.Normalize(context.Nameservers);
        // Normalize returns null for an unusable list; a list shorter than the registry minimum is
        // refused with the same reason.
        if (nameservers is null || nameservers.Count < CentralNicLimits.MinNameservers)
            return Refused(RegistrarRefusalReason.InvalidNameservers);

        // Registered out of band or retried after a lost response: already done.
        var existing = await _api.StatusDomainAsync(connection, domain, ct);
        if (existing.Value is { } registered)
            return ValueResult<RegistrarOrder, RegistrarRefusalReason>.AlreadyDone(OrderOf(registered));
        // Only NotFound means the name is free to add; any other failure, or a result with neither
        // value nor failure, stops the order before contacts are created.
        if (existing.Failure is not CentralNicFailure.NotFound)
            return CentralNicOutcomes.Refused<RegistrarOrder>(existing.Failure ?? CentralNicFailure.Other, RegistrarRefusalReason.Misconfigured);

        // Contacts are created only after the domain is confirmed absent, so a retry of a finished
        // registration creates no new handles.
        var roles = await _contacts.CreateAsync(connection, context.Contact, context.RoleContacts, ct);
        if (roles.Value is not { } handles)
            return CentralNicOutcomes.Refused<RegistrarOrder>(roles.Failure ?? CentralNicFailure.Other, RegistrarRefusalReason.InvalidContact);

        var registration = new CentralNicRegistration(domain, context.Years, nameservers, handles);
        var added = await _api.AddDomainAsync(connection, registration, ct);
        // A refused add goes to RegistrationRefusedAsync, which can still turn an unavailable name
        // into AlreadyDone.
        if (added.Failure is { } failure)
            return await RegistrationRefusedAsync(connection, domain, failure, ct);

        // The add was accepted; a fresh status read decides whether the order is reported as
        // registered or as pending.
        return ValueResult<RegistrarOrder, RegistrarRefusalReason>.Done(
            await OrderAfterAsync(connection, domain, ct));
    }

    /// <summary>
    /// Unlike registration, an unparseable name is refused here as TransferRejected rather than
    /// InvalidDomain.
    /// </summary>
    public async Task<ValueResult<RegistrarOrder, RegistrarRefusalReason>> TransferAsync(
        RegistrarTransferContext context,
        CancellationToken ct)
    {
        var connection = CentralNicConnection.TryCreate(context.Connection);
        if (connection is null) return Refused(RegistrarRefusalReason.NotConfigured);

        var domain = CentralNicDomainName.Normalize(context.DomainName);
        if (domain is null) return Refused(RegistrarRefusalReason.TransferRejected);

        // Surrounding whitespace is trimmed first; an empty code, or one still holding a control
        // character such as an inner tab, is refused before any registry call.
        var authCode = context.EppCode.Trim();
        if (authCode.Length == 0 || authCode.Any(char.IsControl))
            return Refused(RegistrarRefusalReason.InvalidEppCode);

        if (!IsPeriod(context.Years)) return Refused(RegistrarRefusalReason.Misconfigured);

        // Transferred in out of band: already done. Pending in out of band:
        // already requested. Either way the intent is complete.
        var existing = await _api.StatusDomainAsync(connection, domain, ct);
        if (existing.Value is { } registered)
            return ValueResult<RegistrarOrder, RegistrarRefusalReason>.AlreadyDone(OrderOf(registered));
        if (existing.Failure is not CentralNicFailure.NotFound)
            return TransferRefused(existing.Failure ?? CentralNicFailure.Other);

        // The domain is not yet in the account, so a transfer already pending at the registry
        // counts as already requested and is reported pending without an expiry.
        var pending = await _api.StatusDomainTransferAsync(connection, domain, ct);
        if (pending.Succeeded)
            return ValueResult<RegistrarOrder, RegistrarRefusalReason>.AlreadyDone(PendingOrder(domain));
        if (pending.Failure is not CentralNicFailure.NotFound)
            return TransferRefused(pending.Failure ?? CentralNicFailure.Other);

        var roles = await _contacts.CreateAsync(connection, context.Contact, context.RoleContacts, ct);
        if (roles.Value is not { } handles)
            return CentralNicOutcomes.Refused<RegistrarOrder>(roles.Failure ?? CentralNicFailure.Other, RegistrarRefusalReason.InvalidContact);

        var order = new CentralNicTransferOrder(domain, authCode, context.Years, handles);
        var acknowledged = await _api.RequestTransferAsync(connection, order, ct);
        // No failure means the request was accepted; TransferPending means it already existed, so
        // it is AlreadyDone; every other failure is mapped by TransferReason.
        return acknowledged.Failure switch
        {
            null => ValueResult<RegistrarOrder, RegistrarRefusalReason>.Done(PendingOrder(domain)),
            CentralNicFailure.TransferPending => ValueResult<RegistrarOrder, RegistrarRefusalReason>
                .AlreadyDone(PendingOrder(domain)),
            var failure => TransferRefused(failure.Value)
        };
    }

    /// <summary>
    /// Loader failures and renew failures are both passed through ValueFailure with Misconfigured
    /// as the fallback reason.
    /// </summary>
    public async Task<ValueResult<RegistrarOrder, RegistrarRefusalReason>> RenewAsync(
        RegistrarRenewContext context,
        CancellationToken ct)
    {
        if (!IsPeriod(context.Years)) return Refused(RegistrarRefusalReason.Misconfigured);

        var loaded = await _loader.LoadAsync(context.Connection, context.Domain.Name, ct);
        if (loaded.Value is not { } domain)
            return CentralNicOutcomes.ValueFailure<RegistrarOrder>(
                loaded.Failure ?? CentralNicFailure.Other,
                RegistrarRefusalReason.Misconfigured);

        // The registry's expiry year is both the basis of the retry check and the year sent with
        // the renew call, so a domain without an expiry cannot be renewed.
        if (domain.Info.ExpiresAt is not { } currentExpiresAt)
            return Refused(RegistrarRefusalReason.Misconfigured);

        // The registry resolves renewals by expiry year. When the registry's
        // expiry is already a full term ahead of the one we recorded, a retry
        // of a completed renewal reports that instead of extending twice.
        if (context.CurrentExpiresAt is { } end && currentExpiresAt.Year >= end.Year + context.Years)
            return ValueResult<RegistrarOrder, RegistrarRefusalReason>.AlreadyDone(OrderOf(domain.Info));

        // Reached when no recorded expiry was given or the check above failed: with a recorded
        // expiry in year N and Years 2, a registry expiry in year N+1 renews here, while N+2 would
        // have returned AlreadyDone.
        var renewed = await _api.RenewDomainAsync(domain.Connection, domain.Domain,
            context.Years, currentExpiresAt.Year, ct);
        // An AlreadyRenewed answer is treated as a completed retry, and the domain is re-read so
        // the order carries the registry's new expiry.
        if (renewed.Failure is CentralNicFailure.AlreadyRenewed)
            return ValueResult<RegistrarOrder, RegistrarRefusalReason>.AlreadyDone(
                await OrderAfterAsync(domain.Connection, domain.Domain, ct));
        if (renewed.Failure is { } failure)
            return CentralNicOutcomes.ValueFailure<RegistrarOrder>(failure, RegistrarRefusalReason.Misconfigured);

        return ValueResult<RegistrarOrder, RegistrarRefusalReason>.Done(
            await OrderAfterAsync(domain.Connection, domain.Domain, ct));
    }

    /// <summary>
    /// A loaded domain is reported from its info, pending whenever it is not active, so an inactive
    /// domain still counts as Done.
    /// </summary>
    public async Task<ValueResult<RegistrarOrder, RegistrarRefusalReason>> CheckDomainActiveAsync(
        RegistrarDomainContext context,
        CancellationToken ct)
    {
        var loaded = await _loader.LoadAsync(context.Connection, context.Domain.Name, ct);
        if (loaded.Value is { } domain)
            return ValueResult<RegistrarOrder, RegistrarRefusalReason>.Done(OrderOf(domain.Info));

        // Rebuilt here only for the transfer query, because the loader returned no domain to take
        // them from.
        var connection = CentralNicConnection.TryCreate(context.Connection);
        var name = CentralNicDomainName.Normalize(context.Domain.Name);
        // Only NotFound with usable settings and a valid name goes on to the transfer query;
        // everything else returns the loader's failure.
        if (loaded.Failure is not CentralNicFailure.NotFound || connection is null || name is null)
            return CentralNicOutcomes.ValueFailure<RegistrarOrder>(
                loaded.Failure ?? CentralNicFailure.Other,
                RegistrarRefusalReason.Misconfigured);

        // Still under their transfer process rather than done with us: report
        // the registration pending instead of retrying the import each run.
        var pending = await _api.StatusDomainTransferAsync(connection, name, ct);
        // Any failure of the transfer query, NotFound included, becomes the result, so a domain
        // absent from the account with no pending transfer is not reported as pending.
        return pending.Succeeded
            ? ValueResult<RegistrarOrder, RegistrarRefusalReason>.Done(PendingOrder(name))
            : CentralNicOutcomes.ValueFailure<RegistrarOrder>(
                pending.Failure ?? CentralNicFailure.Other,
                RegistrarRefusalReason.Misconfigured);
    }

    /// <summary>
    /// An unparseable name answers NotFound rather than a refusal, since no transfer can exist for
    /// it.
    /// </summary>
    public async Task<OperationResult<RegistrarRefusalReason>> CancelTransferAsync(
        RegistrarDomainContext context,
        CancellationToken ct)
    {
        var connection = CentralNicConnection.TryCreate(context.Connection);
        if (connection is null) return CentralNicOutcomes.Rejected(RegistrarRefusalReason.NotConfigured);

        var domain = CentralNicDomainName.Normalize(context.Domain.Name);
        if (domain is null) return OperationResult<RegistrarRefusalReason>.NotFound();

        var reference = context.Domain.RegistrarRef;

        // An attempt we initiate, whatever its outcome — a refused cancel too
        // may have reached the registry — gets a sent mark. Removing the mark
        // would make a second cancel answer NotFound for a transfer that was
        // already turned down.
        var pending = await _api.StatusDomainTransferAsync(connection, domain, ct);
        // With no pending transfer, an existing mark for this domain and reference means an
        // earlier cancel of ours, answered AlreadyDone; without one there is nothing to cancel.
        if (pending.Failure is CentralNicFailure.NotFound)
            return await _cancelled.WasRecordedAsync(connection, domain, reference, ct)
                ? OperationResult<RegistrarRefusalReason>.AlreadyDone()
                : OperationResult<RegistrarRefusalReason>.NotFound();
        if (pending.Failure is { } queried)
            return CentralNicOutcomes.ActionFailure(queried, RegistrarRefusalReason.TransferRejected);

        // The mark is written before the cancel call, so a failed call or a lost response still
        // leaves a mark for a retry to find.
        await _cancelled.RecordAsync(connection, domain, reference, ct);
        var cancelled = await _api.CancelTransferAsync(connection, domain, ct);
        if (cancelled.Failure is not { } failure)
            return OperationResult<RegistrarRefusalReason>.Done();

        // The transfer vanished between the status read and the cancel, so the cancel is counted
        // as done.
        if (failure is CentralNicFailure.NotFound)
            return OperationResult<RegistrarRefusalReason>.AlreadyDone();

        // A refused cancel keeps the mark too: it may have taken effect, and a cancel that did not
        // still finds the pending transfer on a retry.
        return CentralNicOutcomes.Rejected(TransferReason(failure));
    }

    /// <summary>
    /// A registration the registry refused. A bare "in use" is the idempotent
    /// shape of an earlier attempt of ours whose outcome the request lost:
    /// when the registry has the name, the intent holds and answers with it;
    /// otherwise the name is taken by somebody else.
    /// </summary>
    private async Task<ValueResult<RegistrarOrder, RegistrarRefusalReason>> RegistrationRefusedAsync(
        CentralNicConnection connection,
        string domain,
        CentralNicFailure failure,
        CancellationToken ct)
    {
        // Only DomainUnavailable triggers the status recheck; if that read also yields no domain,
        // the original failure is refused below.
        if (failure is CentralNicFailure.DomainUnavailable)
        {
            var registered = await _api.StatusDomainAsync(connection, domain, ct);
            if (registered.Value is { } info) return ValueResult<RegistrarOrder, RegistrarRefusalReason>.AlreadyDone(OrderOf(info));
        }

        // All other failures, and an unavailable name not in the account, are refused with
        // InvalidContact as the fallback reason.
        return CentralNicOutcomes.Refused<RegistrarOrder>(failure, RegistrarRefusalReason.InvalidContact);
    }

    /// <summary>
    /// Whatever the domain's registration process reached: registered → done;
    /// otherwise pending, and the next read picks it up.
    /// </summary>
    private async Task<RegistrarOrder> OrderAfterAsync(
        CentralNicConnection connection,
        string domain,
        CancellationToken ct)
    {
        // Any failed status read yields a pending order instead of an error, because the add or
        // renew has already been accepted by then.
        var registered = await _api.StatusDomainAsync(connection, domain, ct);
        return registered.Value is { } info ? OrderOf(info) : PendingOrder(domain);
    }

    /// <summary>
    /// Pending is the negation of IsActive; the expiry is passed on as reported, and may be null.
    /// </summary>
    private static RegistrarOrder OrderOf(CentralNicDomainInfo info)
        => new(info.Name, info.ExpiresAt, !info.IsActive);

    /// <summary>
    /// Only the name is known for a pending order, so it carries no expiry.
    /// </summary>
    private static RegistrarOrder PendingOrder(string domain)
        => new(domain, null, Pending: true);

    private static ValueResult<RegistrarOrder, RegistrarRefusalReason> TransferRefused(CentralNicFailure failure)
        => Refused(TransferReason(failure));

    /// <summary>
    /// NotFound and StateConflict are fixed to TransferRejected; every other failure goes to the
    /// shared mapping with InvalidEppCode as its fallback.
    /// </summary>
    private static RegistrarRefusalReason TransferReason(CentralNicFailure failure) => failure switch
    {
        // No such domain, or one still locked inside its registration term —
        // neither becomes the buyer's invalid-EPP-code retry.
        CentralNicFailure.NotFound or CentralNicFailure.StateConflict
            => RegistrarRefusalReason.TransferRejected,
        _ => CentralNicOutcomes.ReasonOf(failure, RegistrarRefusalReason.InvalidEppCode)
    };

    private static ValueResult<RegistrarOrder, RegistrarRefusalReason> Refused(RegistrarRefusalReason reason)
        => ValueResult<RegistrarOrder, RegistrarRefusalReason>.Refused(reason);

    /// <summary>
    /// Inclusive range check on the term against the registry limits, run by register, transfer and
    /// renew before any registry call.
    /// </summary>
    private static bool IsPeriod(int years) => years is >= CentralNicLimits.MinYears and <= CentralNicLimits.MaxYears;

    private static RegistrarAvailability AvailabilityOf(CentralNicAvailability availability)
    {
        // Taken is decided first, so premium data on an unavailable name is ignored.
        if (!availability.IsAvailable)
            return new RegistrarAvailability(false) { Reason = RegistrarAvailabilityReason.Taken };

        // A premium price needs both amount and currency; an available name with only one of them
        // is reported as plain availability.
        if (availability is { PremiumAmount: { } amount, PremiumCurrency: { } currency })
        {
            return new RegistrarAvailability(true)
            {
                Reason = RegistrarAvailabilityReason.Premium,
                PremiumPrice = new RegistrarPremiumPrice(currency, amount)
            };
        }

        return new RegistrarAvailability(true);
    }
}
