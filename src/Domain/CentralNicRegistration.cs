namespace Renrelia.Hostpanel.Plugins.CentralNic.Domain;

/// <summary>
/// What the registry needs to take a registration on — lifted out of the command's own
/// shape, so the transport can be handed the same thing a check would be and the service
/// tests can hand one over without building a request.
/// </summary>
internal sealed record CentralNicRegistration(
    string Domain,
    int Years,
    IReadOnlyList<string> Nameservers,
    CentralNicRoleHandles Contacts);
