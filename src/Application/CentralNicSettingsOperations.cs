/*
 * Reads and changes a registered domain's settings through the registrar API. Every public method
 * first loads the domain through the loader with the context's connection and name. A failed load
 * becomes the method's failure result. The loaded record serves both as the current state (Info)
 * to compare against and as the connection and domain for the write. CentralNicOutcomes turns API
 * answers into panel results, each method naming the refusal reason it reports. Contact changes
 * create new handles through the handles helper before the domain's contacts are replaced.
 */
using Renrelia.Hostpanel.Plugins.CentralNic.Application.Interfaces;
using Renrelia.Hostpanel.Plugins.CentralNic.Domain;
using Renrelia.Hostpanel.Plugins.CentralNic.Domain.Enums;
using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Registrar;
using Hostpanel.Sdk.Plugins.Results;

namespace Renrelia.Hostpanel.Plugins.CentralNic.Application;

/// <summary>
///     The settings of a registered domain: transfer lock and EPP code, nameservers, automatic renewal
///     and the registrant. Each write is skipped when the loaded domain already shows the requested state.
/// </summary>
internal sealed class CentralNicSettingsOperations(ICentralNicApi api, CentralNicDomainLoader loader, CentralNicContactHandles handles)
{
    /// <summary>
    /// Lifting the transfer lock is what lets another registrar take the domain.
    /// </summary>
    public async Task<OperationResult<RegistrarRefusalReason>> InitiateOutgoingTransferAsync(
        RegistrarDomainContext context, CancellationToken ct)
    {
        CentralNicResult<CentralNicLoaded> loaded = await loader.LoadAsync(context.Connection, context.Domain.Name, ct);
        // A null Value means the read failed; its Failure, which may itself be null, is handed to
        // NotRead unchanged.
        if (loaded.Value is not { } domain) return CentralNicOutcomes.NotRead(loaded.Failure);

        // Only a lock already read as off skips the call; anything else sends an unlock.
        if (domain.Info.TransferLocked == false) return OperationResult<RegistrarRefusalReason>.AlreadyDone();

        // A refused unlock is reported as TransferRejected.
        return CentralNicOutcomes.Answer(await api.SetTransferLockAsync(domain.Connection, domain.Domain, false, ct), RegistrarRefusalReason.TransferRejected);
    }

    /// <summary>
    /// The code the status read reported; a domain without one gets a new one.
    /// </summary>
    public async Task<ValueResult<RegistrarEppCode, RegistrarRefusalReason>> GetEppCodeAsync(
        RegistrarDomainContext context, CancellationToken ct)
    {
        CentralNicResult<CentralNicLoaded> loaded = await loader.LoadAsync(context.Connection, context.Domain.Name, ct);
        // A failure without a reason counts as Other, and the panel sees Misconfigured as the
        // refusal.
        if (loaded.Value is not { } domain)
            return CentralNicOutcomes.ValueFailure<RegistrarEppCode>(loaded.Failure ?? CentralNicFailure.Other, RegistrarRefusalReason.Misconfigured);

        // An existing code is returned as read, so repeated calls give the same code and make no
        // write.
        if (domain.Info.AuthCode is { } current)
            return ValueResult<RegistrarEppCode, RegistrarRefusalReason>.Done(new RegistrarEppCode(current));

        // Only reached when the status read reported no code; the API's answer carries the new
        // code.
        CentralNicResult<string> created = await api.SetAuthCodeAsync(domain.Connection, domain.Domain, ct);
        return created.Value is { } code
            ? ValueResult<RegistrarEppCode, RegistrarRefusalReason>.Done(new RegistrarEppCode(code))
            : CentralNicOutcomes.ValueFailure<RegistrarEppCode>(created.Failure ?? CentralNicFailure.Other, RegistrarRefusalReason.Misconfigured);
    }

    /// <summary>
    /// Replaces the domain's nameservers with the normalised set from the context.
    /// </summary>
    public async Task<OperationResult<RegistrarRefusalReason>> SetNameserversAsync(
        RegistrarNameserversContext context, CancellationToken ct)
    {
        // The set is normalised before any API call, so an unusable set is refused without loading the domain.
        IReadOnlyList<string>? nameservers = CentralNicNameservers.Normalize(context.Nameservers);
        // Normalize returning null and a set shorter than MinNameservers are both refused as
        // InvalidNameservers.
        if (nameservers is null || nameservers.Count < CentralNicLimits.MinNameservers)
            return CentralNicOutcomes.Rejected(RegistrarRefusalReason.InvalidNameservers);

        CentralNicResult<CentralNicLoaded> loaded = await loader.LoadAsync(context.Connection, context.Domain.Name, ct);
        if (loaded.Value is not { } domain) return CentralNicOutcomes.NotRead(loaded.Failure);

        // The comparison runs against the nameservers of the status read; a match ends without a
        // write.
        if (CentralNicNameservers.SameSet(nameservers, domain.Info.Nameservers))
            return OperationResult<RegistrarRefusalReason>.AlreadyDone();

        // The normalised list is what gets sent, not the context's raw entries.
        return CentralNicOutcomes.Answer(await api.SetNameserversAsync(domain.Connection, domain.Domain, nameservers, ct), RegistrarRefusalReason.InvalidNameservers);
    }

    /// <summary>
    /// Maps the flag to a renewal mode and sets it when the domain's current mode differs.
    /// </summary>
    public async Task<OperationResult<RegistrarRefusalReason>> SetAutoRenewAsync(
        RegistrarFlagContext context, CancellationToken ct)
    {
        CentralNicResult<CentralNicLoaded> loaded = await loader.LoadAsync(context.Connection, context.Domain.Name, ct);
        if (loaded.Value is not { } domain) return CentralNicOutcomes.NotRead(loaded.Failure);

        string mode = CentralNicRenewalModes.For(context.Enabled);
        // Ordinal comparison: a mode that differs from the one read only in letter case still
        // causes a write.
        if (string.Equals(domain.Info.RenewalMode, mode, StringComparison.Ordinal))
            return OperationResult<RegistrarRefusalReason>.AlreadyDone();

        return CentralNicOutcomes.Answer(await api.SetRenewalModeAsync(domain.Connection, domain.Domain, mode, ct), RegistrarRefusalReason.Misconfigured);
    }

    /// <summary>
    /// Sets the transfer lock to the flag. This is the same call InitiateOutgoingTransferAsync
    /// makes with false, but a refusal here reads as Misconfigured.
    /// </summary>
    public async Task<OperationResult<RegistrarRefusalReason>> SetRegistrarLockAsync(
        RegistrarFlagContext context, CancellationToken ct)
    {
        CentralNicResult<CentralNicLoaded> loaded = await loader.LoadAsync(context.Connection, context.Domain.Name, ct);
        if (loaded.Value is not { } domain) return CentralNicOutcomes.NotRead(loaded.Failure);

        if (domain.Info.TransferLocked == context.Enabled) return OperationResult<RegistrarRefusalReason>.AlreadyDone();

        return CentralNicOutcomes.Answer(await api.SetTransferLockAsync(domain.Connection, domain.Domain, context.Enabled, ct), RegistrarRefusalReason.Misconfigured);
    }

    /// <summary>
    /// The registrant; a domain with no owner handle has no contact to show.
    /// </summary>
    public async Task<ValueResult<RegistrarContact, RegistrarRefusalReason>> GetContactAsync(
        RegistrarDomainContext context, CancellationToken ct)
    {
        CentralNicResult<CentralNicLoaded> loaded = await loader.LoadAsync(context.Connection, context.Domain.Name, ct);
        // Failure reasons work as in GetEppCodeAsync, but the refusal reported is InvalidContact.
        if (loaded.Value is not { } domain)
            return CentralNicOutcomes.ValueFailure<RegistrarContact>(loaded.Failure ?? CentralNicFailure.Other, RegistrarRefusalReason.InvalidContact);

        CentralNicResult<RegistrarContact> owner = await OwnerAsync(domain, ct);
        return owner.Value is { } contact
            ? ValueResult<RegistrarContact, RegistrarRefusalReason>.Done(contact)
            : CentralNicOutcomes.ValueFailure<RegistrarContact>(owner.Failure ?? CentralNicFailure.Other, RegistrarRefusalReason.InvalidContact);
    }

    /// <summary>
    /// The context carries one contact, so the new registrant's handle takes every role.
    /// </summary>
    public async Task<OperationResult<RegistrarRefusalReason>> SetContactAsync(
        RegistrarContactContext context, CancellationToken ct)
    {
        CentralNicResult<CentralNicLoaded> loaded = await loader.LoadAsync(context.Connection, context.Domain.Name, ct);
        if (loaded.Value is not { } domain) return CentralNicOutcomes.NotRead(loaded.Failure);

        // The current registrant must be readable first: a read failure, including a missing owner
        // handle, stops the change before any handle is created.
        CentralNicResult<RegistrarContact> owner = await OwnerAsync(domain, ct);
        if (owner.Value is not { } current)
            return CentralNicOutcomes.ActionFailure(owner.Failure ?? CentralNicFailure.Other, RegistrarRefusalReason.InvalidContact);
        // When the requested contact matches the current one by SameDetails, nothing is created or
        // sent.
        if (CentralNicContacts.SameDetails(current, context.Contact)) return OperationResult<RegistrarRefusalReason>.AlreadyDone();

        // Handles are created before the domain is touched, so a failed creation leaves the
        // domain's contacts as they were.
        CentralNicResult<CentralNicRoleHandles> created = await handles.CreateAsync(
            domain.Connection, context.Contact, new RegistrarRoleContacts(null, null, null), ct);
        if (created.Value is not { } roles)
            return CentralNicOutcomes.ActionFailure(created.Failure ?? CentralNicFailure.Other, RegistrarRefusalReason.InvalidContact);

        // One call replaces all role handles at once; its refusal reads as InvalidContact.
        return CentralNicOutcomes.Answer(await api.SetContactsAsync(domain.Connection, domain.Domain, roles, ct), RegistrarRefusalReason.InvalidContact);
    }

    /// <summary>
    /// A domain without an owner handle reads as NotFound.
    /// </summary>
    private async Task<CentralNicResult<RegistrarContact>> OwnerAsync(CentralNicLoaded domain, CancellationToken ct) =>
        domain.Info.OwnerContact is { } handle
            ? await api.StatusContactAsync(domain.Connection, handle, ct)
            : CentralNicResult<RegistrarContact>.Refused(CentralNicFailure.NotFound);
}
