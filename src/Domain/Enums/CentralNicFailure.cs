/*
 * Lists the categories a failed CentralNic call can be sorted into, ending with Other. Numbering
 * starts at 1, so the default 0 is none of them.
 */
namespace Renrelia.Hostpanel.Plugins.CentralNic.Domain.Enums;

internal enum CentralNicFailure
{
    NotFound = 1,
    DomainUnavailable = 2,
    AlreadyRenewed = 3,
    NotDueForRenewal = 4,
    InsufficientFunds = 5,
    AuthenticationFailed = 6,
    AccessDenied = 7,
    InvalidRequest = 8,
    StateConflict = 9,
    Duplicate = 10,
    TransferPending = 11,
    Other = 12
}
