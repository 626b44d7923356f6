// Stand-in for the hosting panel's SDK (Hostpanel.Sdk.Plugins.Results): only the members the plug-in uses.
namespace Hostpanel.Sdk.Plugins.Results;

public enum ResultStatus
{
    Done,
    AlreadyDone,
    NotFound,
    NotSupported,
    Refused,
}

/// <summary>The answer to an operation that hands back a value.</summary>
public sealed record ValueResult<T, TReason>(ResultStatus Status, T? Value, TReason? Reason)
    where TReason : struct, Enum
{
    public static ValueResult<T, TReason> Done(T value) => new(ResultStatus.Done, value, null);

    public static ValueResult<T, TReason> AlreadyDone(T value) => new(ResultStatus.AlreadyDone, value, null);

    public static ValueResult<T, TReason> Refused(TReason reason) => new(ResultStatus.Refused, default, reason);

    public static ValueResult<T, TReason> NotFound() => new(ResultStatus.NotFound, default, null);
}

/// <summary>The answer to an operation that only changes something.</summary>
public sealed record OperationResult<TReason>(ResultStatus Status, TReason? Reason)
    where TReason : struct, Enum
{
    public static OperationResult<TReason> Done() => new(ResultStatus.Done, null);

    public static OperationResult<TReason> AlreadyDone() => new(ResultStatus.AlreadyDone, null);

    public static OperationResult<TReason> NotFound() => new(ResultStatus.NotFound, null);

    public static OperationResult<TReason> NotSupported() => new(ResultStatus.NotSupported, null);

    public static OperationResult<TReason> Refused(TReason reason) => new(ResultStatus.Refused, reason);
}
