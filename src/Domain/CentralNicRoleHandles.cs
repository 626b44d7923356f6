namespace Renrelia.Hostpanel.Plugins.CentralNic.Domain;

// The contact handles a domain is registered with, one per role.
internal sealed record CentralNicRoleHandles(string Owner, string Admin, string Tech, string Billing);
