/*
 * Maps the return codes the connector treats as documented refusals to a failure category. Screen
 * in CentralNicHttp lets a reply through as a refusal only when Of finds its code here; it checks
 * the success and temporary ranges before this table.
 */
using Renrelia.Hostpanel.Plugins.CentralNic.Domain.Enums;

namespace Renrelia.Hostpanel.Plugins.CentralNic.Infrastructure.Mapping;

/// <summary>
/// A <c>code = …</c> the table does not name is a reply the connector has not interpreted, not a missing entry; what is undocumented goes to <see cref="CentralNicUnexpectedReplyException"/> instead.
/// </summary>
internal static class CentralNicFailures
{
    /// <summary>
    /// Several codes share one category, such as 532, 533 and 534, which are all StateConflict.
    /// Codes missing from this table, such as 537 to 539 and 558 to 559, yield null.
    /// </summary>
    private static readonly Dictionary<int, CentralNicFailure> Refusals = new()
    {
        [502] = CentralNicFailure.InvalidRequest,
        [504] = CentralNicFailure.InvalidRequest,
        [505] = CentralNicFailure.InvalidRequest,
        [506] = CentralNicFailure.InvalidRequest,
        [530] = CentralNicFailure.AuthenticationFailed,
        [531] = CentralNicFailure.AccessDenied,
        [532] = CentralNicFailure.StateConflict,
        [533] = CentralNicFailure.StateConflict,
        [534] = CentralNicFailure.StateConflict,
        [535] = CentralNicFailure.AccessDenied,
        [536] = CentralNicFailure.TransferPending,
        [540] = CentralNicFailure.Duplicate,
        [541] = CentralNicFailure.InvalidRequest,
        [542] = CentralNicFailure.InvalidRequest,
        [543] = CentralNicFailure.InvalidRequest,
        [544] = CentralNicFailure.StateConflict,
        [545] = CentralNicFailure.NotFound,
        [546] = CentralNicFailure.InsufficientFunds,
        [547] = CentralNicFailure.StateConflict,
        [548] = CentralNicFailure.NotDueForRenewal,
        [549] = CentralNicFailure.Other,
        [550] = CentralNicFailure.StateConflict,
        [551] = CentralNicFailure.StateConflict,
        [552] = CentralNicFailure.StateConflict,
        [553] = CentralNicFailure.StateConflict,
        [554] = CentralNicFailure.DomainUnavailable,
        [555] = CentralNicFailure.AlreadyRenewed,
        [556] = CentralNicFailure.NotDueForRenewal,
        [557] = CentralNicFailure.StateConflict,
        [560] = CentralNicFailure.Other,
        [561] = CentralNicFailure.Other,
        [562] = CentralNicFailure.Duplicate,
        [563] = CentralNicFailure.Other,
        [564] = CentralNicFailure.Other,
    };

    public static CentralNicFailure? Of(int code)
    {
        // Of(545) gives NotFound and Of(537) gives null, which Screen turns into an unexpected
        // reply.
        return Refusals.TryGetValue(code, out var failure) ? failure : null;
    }
}
