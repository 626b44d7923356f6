using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Results;
using Renrelia.Hostpanel.Plugins.CentralNic.Domain;
using Renrelia.Hostpanel.Plugins.CentralNic.Domain.Enums;

namespace Renrelia.Hostpanel.Plugins.CentralNic.Application;

/// <summary>Maps a <see cref="CentralNicFailure"/> to a portable refusal outcome (SRP:
/// translation of the provider's taxonomy to the panel's, nothing else). An invalid request
/// maps to the caller's chosen reason; report and order failures are
/// <c>RegistrarRejectedRequest</c>.</summary>
internal static class CentralNicOutcomes
{
    /// <summary>
    /// Each caller picks the reason an InvalidRequest becomes, since what counts as invalid differs
    /// by operation. Any failure not listed throws ArgumentOutOfRangeException, so a new
    /// CentralNicFailure member must be given an arm here. NotFound maps to
    /// RegistrarRejectedRequest only when it comes through Refused; ValueFailure and ActionFailure
    /// catch it first.
    /// </summary>
    public static RegistrarRefusalReason ReasonOf(CentralNicFailure failure, RegistrarRefusalReason whenInvalid) => failure switch
    {
        // A domain hold/subscription state conflict is an operational refusal, never infrastructure.
        CentralNicFailure.DomainUnavailable => RegistrarRefusalReason.DuplicateOrder,
        CentralNicFailure.InsufficientFunds => RegistrarRefusalReason.InsufficientBalance,
        CentralNicFailure.AuthenticationFailed or CentralNicFailure.AccessDenied => RegistrarRefusalReason.Unauthorized,
        CentralNicFailure.InvalidRequest => whenInvalid,
        CentralNicFailure.TransferPending => RegistrarRefusalReason.TransferAlreadyInitiated,
        // A renewal the endpoint reports already done, a wrong-state report, a duplicate, or
        // any other refusal are report/order failures, not infrastructure trouble.
        CentralNicFailure.NotFound or CentralNicFailure.AlreadyRenewed or CentralNicFailure.Duplicate
            or CentralNicFailure.NotDueForRenewal or CentralNicFailure.StateConflict or CentralNicFailure.Other
            => RegistrarRefusalReason.RegistrarRejectedRequest,
        _ => throw new ArgumentOutOfRangeException(nameof(failure), failure, "Not a CentralNic failure."),
    };

    /// <summary>A value operation that was refused.</summary>
    public static ValueResult<T, RegistrarRefusalReason> Refused<T>(CentralNicFailure failure, RegistrarRefusalReason whenInvalid) where T : class
        => ValueResult<T, RegistrarRefusalReason>.Refused(ReasonOf(failure, whenInvalid));

    /// <summary>A read failure.</summary>
    public static ValueResult<T, RegistrarRefusalReason> ValueFailure<T>(CentralNicFailure failure, RegistrarRefusalReason whenInvalid) where T : class => failure switch
    {
        // NotFound is checked before the fallback so a missing domain comes back as the result's
        // own not-found state. Without this arm it would become RegistrarRejectedRequest.
        CentralNicFailure.NotFound => ValueResult<T, RegistrarRefusalReason>.NotFound(),
        _ => Refused<T>(failure, whenInvalid),
    };

    /// <summary>An action (status/eligibility/mutation) failure.</summary>
    public static OperationResult<RegistrarRefusalReason> ActionFailure(CentralNicFailure failure, RegistrarRefusalReason whenInvalid) => failure switch
    {
        CentralNicFailure.NotFound => OperationResult<RegistrarRefusalReason>.NotFound(),
        _ => OperationResult<RegistrarRefusalReason>.Refused(ReasonOf(failure, whenInvalid)),
    };

    /// <summary>A change the registry made, or its refusal as an action failure.</summary>
    public static OperationResult<RegistrarRefusalReason> Answer(CentralNicResult result, RegistrarRefusalReason whenInvalid) =>
        result.Failure is { } failure ? ActionFailure(failure, whenInvalid) : OperationResult<RegistrarRefusalReason>.Done();

    /// <summary>A read that yielded no result. Left null, a failure defaults to <c>Other</c>,
    /// which is <c>RegistrarRejectedRequest</c> and never <c>RegistrarUnavailable</c>.</summary>
    public static OperationResult<RegistrarRefusalReason> NotRead(CentralNicFailure? failure) => ActionFailure(failure ?? CentralNicFailure.Other, RegistrarRefusalReason.RegistrarRejectedRequest);

    /// <summary>CentralNic answered and said no.</summary>
    public static OperationResult<RegistrarRefusalReason> Rejected(RegistrarRefusalReason reason)
        => OperationResult<RegistrarRefusalReason>.Refused(reason);
}
