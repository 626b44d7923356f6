// Stand-in for the hosting panel's SDK (Hostpanel.Sdk.Plugins.Registrar): only the types and members the plug-in uses.
using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Provisioning;
using Hostpanel.Sdk.Plugins.Results;

namespace Hostpanel.Sdk.Plugins.Registrar;

/// <summary>The account a plug-in acts for, as the panel stores it.</summary>
public sealed record RegistrarConnection(string? AccountName, string? ApiKey, string? ApiSecret, string? ApiUrl, bool TestMode);

/// <summary>A domain the panel holds, with the reference of the order that made it.</summary>
public sealed record RegistrarDomain(string Name, string RegistrarRef);

/// <summary>A telephone number as country code and subscriber number.</summary>
public sealed record RegistrarPhoneNumber(string CountryCode, string Number)
{
    public string E164 => "+" + CountryCode + Number;

    /// <summary>The EPP form, +CC.NUMBER.</summary>
    public string ToEpp() => "+" + CountryCode + "." + Number;
}

public sealed record RegistrarContact(
    string FirstName,
    string LastName,
    string? Organization,
    string Email,
    string Phone,
    string Address1,
    string? Address2,
    string City,
    string State,
    string PostalCode,
    string Country)
{
    public RegistrarPhoneNumber? PhoneNumber { get; init; }

    public RegistrarPhoneNumber? FaxNumber { get; init; }
}

/// <summary>The contacts of the roles other than the registrant; a missing one shares the registrant's.</summary>
public sealed record RegistrarRoleContacts(RegistrarContact? Admin, RegistrarContact? Technical, RegistrarContact? Billing);

public sealed record RegistrarDnsRecord(string? Id, RegistrarDnsRecordType Type, string Host, string Value, int Ttl, int? Priority);

public sealed record RegistrarEmailForwardingRule(string Source, string Destination);

public sealed record RegistrarOrder(string Domain, DateTimeOffset? ExpiresAt, bool Pending);

public sealed record RegistrarPremiumPrice(string Currency, decimal Amount);

public sealed record RegistrarAvailability(bool Available)
{
    public RegistrarAvailabilityReason? Reason { get; init; }

    public RegistrarPremiumPrice? PremiumPrice { get; init; }
}

/// <summary>Prices by number of years.</summary>
public sealed record RegistrarTldPricing(
    string Tld,
    string Currency,
    IReadOnlyDictionary<int, decimal> Registration,
    IReadOnlyDictionary<int, decimal> Transfer,
    IReadOnlyDictionary<int, decimal> Renewal);

public sealed record RegistrarEppCode(string Code);

public sealed record RegistrarTestConnectionContext(RegistrarConnection Connection);

public sealed record RegistrarPricingContext(RegistrarConnection Connection);

public sealed record RegistrarAvailabilityContext(RegistrarConnection Connection, string DomainName);

public sealed record RegistrarRegisterContext(
    RegistrarConnection Connection,
    string DomainName,
    int Years,
    IReadOnlyList<string> Nameservers,
    RegistrarContact Contact,
    RegistrarRoleContacts RoleContacts);

public sealed record RegistrarTransferContext(
    RegistrarConnection Connection,
    string DomainName,
    string EppCode,
    int Years,
    RegistrarContact Contact,
    RegistrarRoleContacts RoleContacts);

public sealed record RegistrarDomainContext(RegistrarConnection Connection, RegistrarDomain Domain);

public sealed record RegistrarRenewContext(RegistrarConnection Connection, RegistrarDomain Domain, int Years, DateTimeOffset? CurrentExpiresAt);

public sealed record RegistrarFlagContext(RegistrarConnection Connection, RegistrarDomain Domain, bool Enabled);

public sealed record RegistrarNameserversContext(RegistrarConnection Connection, RegistrarDomain Domain, IReadOnlyList<string> Nameservers);

public sealed record RegistrarContactContext(RegistrarConnection Connection, RegistrarDomain Domain, RegistrarContact Contact);

public sealed record RegistrarDnsRecordContext(RegistrarConnection Connection, RegistrarDomain Domain, RegistrarDnsRecord Record);

public sealed record RegistrarDnsRecordUpdateContext(RegistrarConnection Connection, RegistrarDomain Domain, RegistrarDnsRecord Current, RegistrarDnsRecord Updated);

public sealed record RegistrarDnsRecordRemovalContext(RegistrarConnection Connection, RegistrarDomain Domain, RegistrarDnsRecord Record);

public sealed record RegistrarEmailForwardingRuleContext(RegistrarConnection Connection, RegistrarDomain Domain, RegistrarEmailForwardingRule Rule);

public sealed record RegistrarEmailForwardingRemovalContext(RegistrarConnection Connection, RegistrarDomain Domain, string Source);

/// <summary>Ordering: availability, prices, registration, transfer and renewal, and the connection test.</summary>
public interface IRegistrarPlugin
{
    Task<ValueResult<RegistrarAvailability, RegistrarRefusalReason>> CheckAvailabilityAsync(RegistrarAvailabilityContext context, CancellationToken ct);

    Task<ValueResult<IReadOnlyList<RegistrarTldPricing>, RegistrarRefusalReason>> GetTldPricingAsync(RegistrarPricingContext context, CancellationToken ct);

    Task<ValueResult<RegistrarOrder, RegistrarRefusalReason>> RegisterAsync(RegistrarRegisterContext context, CancellationToken ct);

    Task<ValueResult<RegistrarOrder, RegistrarRefusalReason>> TransferAsync(RegistrarTransferContext context, CancellationToken ct);

    Task<ValueResult<RegistrarOrder, RegistrarRefusalReason>> RenewAsync(RegistrarRenewContext context, CancellationToken ct);

    Task<PanelConnectionTestResult> TestConnectionAsync(RegistrarTestConnectionContext context, CancellationToken ct);
}

/// <summary>Managing a domain once it is ordered.</summary>
public interface IRegistrarOperationsPlugin
{
    Task<ValueResult<RegistrarOrder, RegistrarRefusalReason>> CheckDomainActiveAsync(RegistrarDomainContext context, CancellationToken ct);

    Task<OperationResult<RegistrarRefusalReason>> CancelTransferAsync(RegistrarDomainContext context, CancellationToken ct);

    Task<OperationResult<RegistrarRefusalReason>> InitiateOutgoingTransferAsync(RegistrarDomainContext context, CancellationToken ct);

    Task<ValueResult<RegistrarEppCode, RegistrarRefusalReason>> GetEppCodeAsync(RegistrarDomainContext context, CancellationToken ct);

    Task<OperationResult<RegistrarRefusalReason>> SetNameserversAsync(RegistrarNameserversContext context, CancellationToken ct);

    Task<OperationResult<RegistrarRefusalReason>> SetAutoRenewAsync(RegistrarFlagContext context, CancellationToken ct);

    Task<OperationResult<RegistrarRefusalReason>> SetWhoisPrivacyAsync(RegistrarFlagContext context, CancellationToken ct);

    Task<OperationResult<RegistrarRefusalReason>> SetRegistrarLockAsync(RegistrarFlagContext context, CancellationToken ct);

    Task<ValueResult<RegistrarContact, RegistrarRefusalReason>> GetContactAsync(RegistrarDomainContext context, CancellationToken ct);

    Task<OperationResult<RegistrarRefusalReason>> SetContactAsync(RegistrarContactContext context, CancellationToken ct);
}

public interface IRegistrarDnsManagementPlugin
{
    Task<ValueResult<IReadOnlyList<RegistrarDnsRecord>, RegistrarRefusalReason>> GetDnsRecordsAsync(RegistrarDomainContext context, CancellationToken ct);

    Task<OperationResult<RegistrarRefusalReason>> AddDnsRecordAsync(RegistrarDnsRecordContext context, CancellationToken ct);

    Task<OperationResult<RegistrarRefusalReason>> UpdateDnsRecordAsync(RegistrarDnsRecordUpdateContext context, CancellationToken ct);

    Task<OperationResult<RegistrarRefusalReason>> DeleteDnsRecordAsync(RegistrarDnsRecordRemovalContext context, CancellationToken ct);

    Task<OperationResult<RegistrarRefusalReason>> SetDnsManagementAsync(RegistrarFlagContext context, CancellationToken ct);
}

public interface IRegistrarEmailForwardingPlugin
{
    Task<OperationResult<RegistrarRefusalReason>> SetEmailForwardingAsync(RegistrarFlagContext context, CancellationToken ct);

    Task<OperationResult<RegistrarRefusalReason>> AddEmailForwardingRuleAsync(RegistrarEmailForwardingRuleContext context, CancellationToken ct);

    Task<OperationResult<RegistrarRefusalReason>> UpdateEmailForwardingRuleAsync(RegistrarEmailForwardingRuleContext context, CancellationToken ct);

    Task<OperationResult<RegistrarRefusalReason>> DeleteEmailForwardingRuleAsync(RegistrarEmailForwardingRemovalContext context, CancellationToken ct);
}
