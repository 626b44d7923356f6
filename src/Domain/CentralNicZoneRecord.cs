using Hostpanel.Sdk.Plugins.Registrar;

namespace Renrelia.Hostpanel.Plugins.CentralNic.Domain;

// One resource record of a fetched zone file, kept beside the line it was
// parsed from.
internal sealed record CentralNicZoneRecord(RegistrarDnsRecord Record, string Line);
