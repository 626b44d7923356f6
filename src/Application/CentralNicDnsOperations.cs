/*
 * Reads and edits a domain's DNS zone records and turns zone hosting on or off. Every public
 * method first loads the domain through the loader, so a bad connection or name stops before any
 * zone call is made. The record editors then read the zone, compare its entries with
 * CentralNicDnsRecords, and send one `MODIFYDNSZONE` made of lines to add and lines to remove.
 * When an edit would change nothing, the method answers AlreadyDone instead of sending a command,
 * so repeating a request does no harm.
 */
using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Registrar;
using Hostpanel.Sdk.Plugins.Results;
using Renrelia.Hostpanel.Plugins.CentralNic.Application.Interfaces;
using Renrelia.Hostpanel.Plugins.CentralNic.Domain;
using Renrelia.Hostpanel.Plugins.CentralNic.Domain.Enums;

namespace Renrelia.Hostpanel.Plugins.CentralNic.Application;

/// <summary>
///     The hosting toggle and the editor over the CentralNic zone. The editor works from the attached
///     zone itself, so it lists every record type the zone carries.
/// </summary>
internal sealed class CentralNicDnsOperations(ICentralNicApi api, CentralNicDomainLoader loader)
{
    /// <summary>
    /// Returns the record of each zone entry, in zone order; a domain that serves no zone gives an
    /// empty list rather than a failure.
    /// </summary>
    public async Task<ValueResult<IReadOnlyList<RegistrarDnsRecord>, RegistrarRefusalReason>> GetDnsRecordsAsync(
        RegistrarDomainContext context, CancellationToken ct)
    {
        CentralNicResult<CentralNicLoaded> loaded = await loader.LoadAsync(context.Connection, context.Domain.Name, ct);
        // A failed load keeps its own failure, or Other when none is given, and DnsFailed is the
        // refusal reason.
        if (loaded.Value is not { } domain)
            return CentralNicOutcomes.ValueFailure<IReadOnlyList<RegistrarDnsRecord>>(
                loaded.Failure ?? CentralNicFailure.Other, RegistrarRefusalReason.DnsFailed);

        CentralNicResult<IReadOnlyList<CentralNicZoneRecord>> zone = await ReadZoneAsync(domain, ct);
        if (zone.Value is not { } records)
            return CentralNicOutcomes.Refused<IReadOnlyList<RegistrarDnsRecord>>(
                zone.Failure ?? CentralNicFailure.Other, RegistrarRefusalReason.DnsFailed);

        return ValueResult<IReadOnlyList<RegistrarDnsRecord>, RegistrarRefusalReason>.Done(
            records.Select(record => record.Record).ToList());
    }

    public async Task<OperationResult<RegistrarRefusalReason>> AddDnsRecordAsync(
        RegistrarDnsRecordContext context, CancellationToken ct)
    {
        // The record is formatted before anything is loaded, so a record with no zone line (null)
        // is rejected as InvalidRecord without any API call.
        string? line = CentralNicDnsRecords.Format(context.Record);
        if (line is null) return CentralNicOutcomes.Rejected(RegistrarRefusalReason.InvalidRecord);

        CentralNicResult<CentralNicLoaded> loaded = await loader.LoadAsync(context.Connection, context.Domain.Name, ct);
        if (loaded.Value is not { } domain) return CentralNicOutcomes.NotRead(loaded.Failure);

        // `QUERYDNSZONE` answers 541 when the domain does not serve its zone yet; adding is what
        // first attaches one, carrying the record itself on the first line.
        CentralNicResult<IReadOnlyList<CentralNicZoneRecord>> zone = await api.QueryDnsRecordsAsync(domain.Connection, domain.Domain, ct);
        // The raw query is used here, not ReadZoneAsync, which would turn NotFound into an empty
        // list and send the first record through `MODIFYDNSZONE` on a zone that does not exist.
        if (zone.Failure == CentralNicFailure.NotFound)
            return Answer(await api.AddDnsZoneAsync(domain.Connection, domain.Domain, [line], ct));
        if (zone.Value is not { } records) return CentralNicOutcomes.NotRead(zone.Failure);

        // Creating what already exists here is a success, rather than adding a duplicate of it.
        if (records.Any(record => CentralNicDnsRecords.SameRecord(record.Record, context.Record)))
            return OperationResult<RegistrarRefusalReason>.AlreadyDone();

        // Only the new line is sent and nothing is removed.
        return Answer(await api.ModifyDnsZoneAsync(domain.Connection, domain.Domain, [line], [], ct));
    }

    public async Task<OperationResult<RegistrarRefusalReason>> UpdateDnsRecordAsync(
        RegistrarDnsRecordUpdateContext context, CancellationToken ct)
    {
        string? line = CentralNicDnsRecords.Format(context.Updated);
        if (line is null) return CentralNicOutcomes.Rejected(RegistrarRefusalReason.InvalidRecord);

        CentralNicResult<CentralNicLoaded> loaded = await loader.LoadAsync(context.Connection, context.Domain.Name, ct);
        if (loaded.Value is not { } domain) return CentralNicOutcomes.NotRead(loaded.Failure);

        CentralNicResult<IReadOnlyList<CentralNicZoneRecord>> zone = await ReadZoneAsync(domain, ct);
        if (zone.Value is not { } records) return CentralNicOutcomes.NotRead(zone.Failure);

        // The current record is matched with SameRecord, while the applied check compares the
        // updated record with SameRecordAndTtl.
        CentralNicZoneRecord? existing = records.FirstOrDefault(record => CentralNicDnsRecords.SameRecord(record.Record, context.Current));
        bool updateApplied = records.Any(record => CentralNicDnsRecords.SameRecordAndTtl(record.Record, context.Updated));
        // If the current record is gone but the updated one is present, the edit has already
        // happened and the answer is AlreadyDone; if neither is present, the answer is NotFound.
        if (existing is null)
            return updateApplied ? OperationResult<RegistrarRefusalReason>.AlreadyDone() : OperationResult<RegistrarRefusalReason>.NotFound();
        // The matched record already equals the update, TTL included, so nothing is sent.
        if (CentralNicDnsRecords.SameRecordAndTtl(existing.Record, context.Updated)) return OperationResult<RegistrarRefusalReason>.AlreadyDone();

        // The edited line is added and the matching one removed in the same `MODIFYDNSZONE`: replacing
        // a record is one edit, and letting the old copy stand would leave the zone carrying both.
        return Answer(await api.ModifyDnsZoneAsync(domain.Connection, domain.Domain, [line], [existing.Line], ct));
    }

    public async Task<OperationResult<RegistrarRefusalReason>> DeleteDnsRecordAsync(
        RegistrarDnsRecordRemovalContext context, CancellationToken ct)
    {
        CentralNicResult<CentralNicLoaded> loaded = await loader.LoadAsync(context.Connection, context.Domain.Name, ct);
        if (loaded.Value is not { } domain) return CentralNicOutcomes.NotRead(loaded.Failure);

        CentralNicResult<IReadOnlyList<CentralNicZoneRecord>> zone = await ReadZoneAsync(domain, ct);
        if (zone.Value is not { } records) return CentralNicOutcomes.NotRead(zone.Failure);

        // Only the first matching entry is taken, so only that one line is removed.
        CentralNicZoneRecord? existing = records.FirstOrDefault(record => CentralNicDnsRecords.SameRecord(record.Record, context.Record));
        // Deleting a record the zone does not hold counts as done, so a repeated delete succeeds.
        if (existing is null) return OperationResult<RegistrarRefusalReason>.AlreadyDone();

        return Answer(await api.ModifyDnsZoneAsync(domain.Connection, domain.Domain, [], [existing.Line], ct));
    }

    public async Task<OperationResult<RegistrarRefusalReason>> SetDnsManagementAsync(
        RegistrarFlagContext context, CancellationToken ct)
    {
        CentralNicResult<CentralNicLoaded> loaded = await loader.LoadAsync(context.Connection, context.Domain.Name, ct);
        if (loaded.Value is not { } domain) return CentralNicOutcomes.NotRead(loaded.Failure);

        // The status call stands in for a check that a zone exists: success means a zone is
        // attached.
        CentralNicResult status = await api.StatusDnsZoneAsync(domain.Connection, domain.Domain, ct);
        // NotFound means no zone, which is the disabled state, so it is not treated as an error;
        // any other failure stops here with DnsFailed.
        if (status.Failure is { } queryFailure && queryFailure != CentralNicFailure.NotFound)
            return CentralNicOutcomes.ActionFailure(queryFailure, RegistrarRefusalReason.DnsFailed);

        // For example, when Enabled is true and the status call succeeded, the zone is already
        // hosted and no command is sent.
        if (status.Succeeded == context.Enabled) return OperationResult<RegistrarRefusalReason>.AlreadyDone();

        // Enabling attaches a zone with no lines.
        CentralNicResult attempt = context.Enabled
            ? await api.AddDnsZoneAsync(domain.Connection, domain.Domain, [], ct)
            : await api.DeleteDnsZoneAsync(domain.Connection, domain.Domain, ct);

        // NotFound from a delete or Duplicate from an add means the zone is already in the
        // requested state, so both count as AlreadyDone.
        return attempt.Failure switch
        {
            null => OperationResult<RegistrarRefusalReason>.Done(),
            CentralNicFailure.NotFound or CentralNicFailure.Duplicate => OperationResult<RegistrarRefusalReason>.AlreadyDone(),
            var failure => CentralNicOutcomes.ActionFailure(failure.Value, RegistrarRefusalReason.DnsFailed),
        };
    }

    /// <summary>
    ///     `QUERYDNSZONE` answers 541 for a domain that serves its DNS elsewhere; that is an empty zone,
    ///     not a failure.
    /// </summary>
    private async Task<CentralNicResult<IReadOnlyList<CentralNicZoneRecord>>> ReadZoneAsync(CentralNicLoaded domain, CancellationToken ct)
    {
        // Only NotFound is replaced by an empty list; any other failure is passed back unchanged.
        CentralNicResult<IReadOnlyList<CentralNicZoneRecord>> zone = await api.QueryDnsRecordsAsync(domain.Connection, domain.Domain, ct);
        return zone.Failure == CentralNicFailure.NotFound
            ? CentralNicResult<IReadOnlyList<CentralNicZoneRecord>>.Of([])
            : zone;
    }

    /// <summary>
    /// Gives InvalidRecord to CentralNicOutcomes.Answer as the refusal reason for the zone edits.
    /// </summary>
    private static OperationResult<RegistrarRefusalReason> Answer(CentralNicResult result) =>
        CentralNicOutcomes.Answer(result, RegistrarRefusalReason.InvalidRecord);
}
