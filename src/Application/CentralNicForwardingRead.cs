using Hostpanel.Sdk.Plugins.Registrar;
using Renrelia.Hostpanel.Plugins.CentralNic.Domain;

namespace Renrelia.Hostpanel.Plugins.CentralNic.Application;

using Hostpanel = global::Hostpanel;

/// <summary>
///     The shared opening of the two email-forwarding commands: the domain is loaded and the forward
///     is looked up.
/// </summary>
internal sealed record CentralNicForwardingRead(
    Hostpanel.Sdk.Plugins.Results.OperationResult<Hostpanel.Sdk.Plugins.Enums.RegistrarRefusalReason>? Answer,
    CentralNicLoaded? Loaded,
    string? Source,
    CentralNicMailForward? Existing)
{
    /// <summary>
    /// Stop ends the read with only an answer. Loaded, Source and Existing are all null.
    /// </summary>
    public static CentralNicForwardingRead Stop(Hostpanel.Sdk.Plugins.Results.OperationResult<Hostpanel.Sdk.Plugins.Enums.RegistrarRefusalReason> answer) =>
        new(answer, null, null, null);
}
