namespace Renrelia.Hostpanel.Plugins.CentralNic.Domain;

/// <summary>How many domains the reseller account has outstanding.</summary>
internal sealed record CentralNicDomainCount(int? Total);
