using Renrelia.Hostpanel.Plugins.CentralNic.Domain.Enums;

namespace Renrelia.Hostpanel.Plugins.CentralNic.Domain;

/// <summary>
/// The outcome of a registry operation. Failure is a value here rather than an exception
/// thrown across the provisioning contract.
/// </summary>
internal sealed record CentralNicResult(CentralNicFailure? Failure)
{
    /// <summary>A successful operation.</summary>
    public static CentralNicResult Done { get; } = new((CentralNicFailure?)null);

    /// <summary>An unsuccessful operation.</summary>
    public static CentralNicResult Refused(CentralNicFailure failure) => new(failure);

    /// <summary>Whether the operation succeeded.</summary>
    public bool Succeeded => Failure is null;
}
