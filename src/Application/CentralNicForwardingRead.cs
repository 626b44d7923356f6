using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Results;
using Renrelia.Hostpanel.Plugins.CentralNic.Domain;

namespace Renrelia.Hostpanel.Plugins.CentralNic.Application;

/// <summary>
///     The shared opening of the two email-forwarding commands: the domain is loaded and the forward
///     is looked up.
/// </summary>
internal sealed record CentralNicForwardingRead(
    OperationResult<RegistrarRefusalReason>? Answer,
    CentralNicLoaded? Loaded,
    string? Source,
    CentralNicMailForward? Existing)
{
    /// <summary>
    /// Stop ends the read with only an answer. Loaded, Source and Existing are all null.
    /// </summary>
    public static CentralNicForwardingRead Stop(OperationResult<RegistrarRefusalReason> answer) =>
        new(answer, null, null, null);
}
