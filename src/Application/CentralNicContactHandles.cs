using Hostpanel.Sdk.Plugins.Registrar;
using Renrelia.Hostpanel.Plugins.CentralNic.Application.Interfaces;
using Renrelia.Hostpanel.Plugins.CentralNic.Domain;

namespace Renrelia.Hostpanel.Plugins.CentralNic.Application;

/// <summary>
///     Register / Set contacts. CentralNic attaches contacts by contact-handle rather than by
///     contact details, so each contact is added first (`addcontact`) and the handle that comes
///     back is attached. The registrant handle is reused wherever a role carries no contact.
///     Nothing is attached until every contact has been added, so a failure part way through
///     leaves the domain's contacts untouched.
/// </summary>
internal sealed class CentralNicContactHandles(ICentralNicApi api)
{
    /// <summary>
    /// Contacts are added in a fixed order: registrant, admin, technical, billing. The first
    /// failure ends the run, so later contacts are never added. Nothing here removes the contacts
    /// added before it.
    /// </summary>
    public async Task<CentralNicResult<CentralNicRoleHandles>> CreateAsync(
        CentralNicConnection connection, RegistrarContact registrant, RegistrarRoleContacts roles, CancellationToken ct)
    {
        // The registrant goes first because its handle stands in for every role that has no
        // contact.
        CentralNicResult<string> owner = await api.AddContactAsync(connection, registrant, ct);
        if (owner.Value is not { } ownerHandle) return Failed(owner);

        CentralNicResult<string> admin = await HandleOfAsync(connection, roles.Admin, ownerHandle, ct);
        if (admin.Value is not { } adminHandle) return Failed(admin);

        CentralNicResult<string> tech = await HandleOfAsync(connection, roles.Technical, ownerHandle, ct);
        if (tech.Value is not { } techHandle) return Failed(tech);

        CentralNicResult<string> billing = await HandleOfAsync(connection, roles.Billing, ownerHandle, ct);
        if (billing.Value is not { } billingHandle) return Failed(billing);

        return CentralNicResult<CentralNicRoleHandles>.Of(new CentralNicRoleHandles(ownerHandle, adminHandle, techHandle, billingHandle));
    }

    private async Task<CentralNicResult<string>> HandleOfAsync(
        CentralNicConnection connection, RegistrarContact? contact, string ownerHandle, CancellationToken ct)
    {
        // A missing role shares the registrant's contact: the same handle is attached again.
        return contact is null
            ? CentralNicResult<string>.Of(ownerHandle)
            : await api.AddContactAsync(connection, contact, ct);
    }

    /// <summary>
    /// A result with no value and no recorded failure is reported as Other, so a refusal never
    /// carries a null reason.
    /// </summary>
    private static CentralNicResult<CentralNicRoleHandles> Failed(CentralNicResult<string> result) =>
        CentralNicResult<CentralNicRoleHandles>.Refused(result.Failure ?? Domain.Enums.CentralNicFailure.Other);
}
