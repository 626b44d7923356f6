using Renrelia.Hostpanel.Plugins.CentralNic.Domain.Enums;

namespace Renrelia.Hostpanel.Plugins.CentralNic.Domain;

// A refusal by CentralNic is carried as data rather than as an exception:
// either a value came back, or the reason the command was refused.
internal sealed record CentralNicResult<T>(T? Value, CentralNicFailure? Failure)
    where T : class
{
    /// <summary>
    /// A refused command leaves Value null, so callers test Value first and read Failure only when
    /// it is absent.
    /// </summary>
    public static CentralNicResult<T> Of(T value) => new(value, null);

    public static CentralNicResult<T> Refused(CentralNicFailure failure) => new(null, failure);
}
