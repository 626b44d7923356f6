// Stand-in for the hosting panel's SDK (Hostpanel.Sdk.Plugins.Enums): only the members the plug-in names.
namespace Hostpanel.Sdk.Plugins.Enums;

public enum RegistrarRefusalReason
{
    NotConfigured,
    Misconfigured,
    Unauthorized,
    InsufficientBalance,
    InvalidDomain,
    InvalidNameservers,
    InvalidContact,
    InvalidEppCode,
    InvalidRecord,
    InvalidValue,
    DuplicateOrder,
    TransferRejected,
    TransferAlreadyInitiated,
    DnsFailed,
    RegistrarRejectedRequest,
}

public enum PanelConnectionOutcome
{
    Connected,
    BadRequest,
    Forbidden,
    Unreachable,
}

public enum RegistrarDnsRecordType
{
    A,
    AAAA,
    CNAME,
    MX,
    TXT,
    NS,
    SRV,
    CAA,
}

public enum RegistrarAvailabilityReason
{
    InvalidDomain,
    Taken,
    Premium,
}
