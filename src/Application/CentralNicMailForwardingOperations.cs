/*
 * Manages per-address mail-forwarding rules for a domain. Each add, update or delete first goes
 * through ReadAsync, which either returns a ready answer to pass straight back or supplies the
 * loaded domain, the resolved source address and any forward already set for that source. Add and
 * update compare that forward's destination, so a repeated request returns AlreadyDone without
 * calling the API. Update replaces a rule by deleting it and then adding it again. Domain-wide
 * forwarding is not supported.
 */
using Renrelia.Hostpanel.Plugins.CentralNic.Application.Interfaces;
using Renrelia.Hostpanel.Plugins.CentralNic.Domain;
using Renrelia.Hostpanel.Plugins.CentralNic.Domain.Enums;
using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Registrar;
using Hostpanel.Sdk.Plugins.Results;

namespace Renrelia.Hostpanel.Plugins.CentralNic.Application;

internal sealed class CentralNicMailForwardingOperations(ICentralNicApi api, CentralNicDomainLoader loader)
{
    private readonly ICentralNicApi _api = api;
    private readonly CentralNicDomainLoader _loader = loader;

    /// <summary>
    /// Always answers NotSupported without calling the API.
    /// </summary>
    public Task<OperationResult<RegistrarRefusalReason>> SetEmailForwardingAsync(RegistrarFlagContext context, CancellationToken ct) =>
        Task.FromResult(OperationResult<RegistrarRefusalReason>.NotSupported());

    public async Task<OperationResult<RegistrarRefusalReason>> AddEmailForwardingRuleAsync(
        RegistrarEmailForwardingRuleContext context, CancellationToken ct)
    {
        var read = await ReadAsync(context.Connection, context.Domain.Name, context.Rule.Source, ct)
            .ConfigureAwait(false);
        // A non-null Answer means loading, source resolution or the forward query already settled
        // the result.
        if (read.Answer is not null)
        {
            return read.Answer;
        }

        var destination = CentralNicMailAddresses.DestinationOf(context.Rule.Destination);
        // ReadAsync fills Loaded and Source whenever Answer is null, so this mainly refuses a
        // destination that DestinationOf cannot resolve.
        if (destination is null ||
            read.Loaded is not { } loaded ||
            read.Source is not { } source)
        {
            return CentralNicOutcomes.Rejected(RegistrarRefusalReason.InvalidValue);
        }

        // An existing rule is never overwritten here: the same destination counts as done, and a
        // different one is refused.
        if (read.Existing is { } existing)
        {
            return existing.DeliversOnlyTo(destination)
                ? OperationResult<RegistrarRefusalReason>.AlreadyDone()
                : CentralNicOutcomes.Rejected(RegistrarRefusalReason.InvalidValue);
        }

        return Answer(await _api.AddMailForwardAsync(loaded.Connection, source, destination, ct).ConfigureAwait(false));
    }

    public async Task<OperationResult<RegistrarRefusalReason>> UpdateEmailForwardingRuleAsync(
        RegistrarEmailForwardingRuleContext context, CancellationToken ct)
    {
        var read = await ReadAsync(context.Connection, context.Domain.Name, context.Rule.Source, ct)
            .ConfigureAwait(false);
        if (read.Answer is not null)
        {
            return read.Answer;
        }

        var destination = CentralNicMailAddresses.DestinationOf(context.Rule.Destination);
        if (destination is null ||
            read.Loaded is not { } domain ||
            read.Source is not { } source)
        {
            return CentralNicOutcomes.Rejected(RegistrarRefusalReason.InvalidValue);
        }

        // Unlike add, update needs a prior rule and does not create one.
        if (read.Existing is not { } existing)
        {
            return OperationResult<RegistrarRefusalReason>.NotFound();
        }

        if (existing.DeliversOnlyTo(destination))
        {
            return OperationResult<RegistrarRefusalReason>.AlreadyDone();
        }

        // A NotFound from the delete is tolerated, for example when the rule vanished after the
        // query, and the add still runs; other failures return before the add.
        var removed = await _api.DeleteMailForwardAsync(domain.Connection, source, ct).ConfigureAwait(false);
        if (removed.Failure is { } failure and not CentralNicFailure.NotFound)
        {
            return CentralNicOutcomes.ActionFailure(failure, RegistrarRefusalReason.InvalidValue);
        }

        return Answer(await _api.AddMailForwardAsync(domain.Connection, source, destination, ct)
            .ConfigureAwait(false));
    }

    public async Task<OperationResult<RegistrarRefusalReason>> DeleteEmailForwardingRuleAsync(
        RegistrarEmailForwardingRemovalContext context, CancellationToken ct)
    {
        var read = await ReadAsync(context.Connection, context.Domain.Name, context.Source, ct)
            .ConfigureAwait(false);
        if (read.Answer is not null)
        {
            return read.Answer;
        }

        // Having nothing to remove counts as success, so repeating a delete is harmless.
        if (read.Existing is null ||
            read.Loaded is not { } domain ||
            read.Source is not { } source)
        {
            return OperationResult<RegistrarRefusalReason>.AlreadyDone();
        }

        // NotFound here also yields AlreadyDone, since the rule is gone either way.
        var removed = await _api.DeleteMailForwardAsync(domain.Connection, source, ct).ConfigureAwait(false);
        return removed.Failure switch
        {
            null                                => OperationResult<RegistrarRefusalReason>.Done(),
            CentralNicFailure.NotFound          => OperationResult<RegistrarRefusalReason>.AlreadyDone(),
            var failure                          => CentralNicOutcomes.ActionFailure(failure.Value, RegistrarRefusalReason.InvalidValue),
        };
    }

    /// <summary>
    /// Every result has either Answer set, to be returned unchanged, or the loaded domain, the
    /// source address and the first forward whose source matches it (null when there is none).
    /// </summary>
    private async Task<CentralNicForwardingRead> ReadAsync(
        RegistrarConnection connection, string name, string source, CancellationToken ct)
    {
        var loaded = await _loader.LoadAsync(connection, name, ct).ConfigureAwait(false);
        if (loaded.Value is not { } domain)
        {
            return CentralNicForwardingRead.Stop(CentralNicOutcomes.NotRead(loaded.Failure));
        }

        // SourceOf resolves the address against the domain name; null refuses the request as an
        // invalid value.
        if (CentralNicMailAddresses.SourceOf(source, domain.Domain) is not { } address)
        {
            return CentralNicForwardingRead.Stop(CentralNicOutcomes.Rejected(RegistrarRefusalReason.InvalidValue));
        }

        var queried = await _api.QueryMailForwardsAsync(domain.Connection, domain.Domain, ct)
            .ConfigureAwait(false);
        if (queried.Value is not { } forwards)
        {
            // NotFound from the query is read as no forwards yet, so callers continue with no
            // existing rule instead of failing.
            return queried.Failure == CentralNicFailure.NotFound
                ? new CentralNicForwardingRead(null, domain, address, null)
                : CentralNicForwardingRead.Stop(CentralNicOutcomes.NotRead(queried.Failure));
        }

        return new CentralNicForwardingRead(
            null, domain, address, forwards.FirstOrDefault(f => f.IsFrom(address)));
    }

    /// <summary>
    /// Routes each API result through CentralNicOutcomes.Answer with InvalidValue as the refusal
    /// reason.
    /// </summary>
    private static OperationResult<RegistrarRefusalReason> Answer(CentralNicResult result) =>
        CentralNicOutcomes.Answer(result, RegistrarRefusalReason.InvalidValue);
}
