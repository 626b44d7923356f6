/*
 * Holds the command names sent to the CentralNic API as string constants, grouped into domain,
 * contact, list query, DNS zone and mail forward commands.
 */
namespace Renrelia.Hostpanel.Plugins.CentralNic.Domain;

internal static class CentralNicCommands
{
    public const string CheckDomain = "CheckDomain";

    public const string AddDomain = "AddDomain";
    public const string TransferDomain = "TransferDomain";
    public const string RenewDomain = "RenewDomain";
    public const string StatusDomain = "StatusDomain";
    public const string StatusDomainTransfer = "StatusDomainTransfer";
    public const string ModifyDomain = "ModifyDomain";
    public const string SetAuthCode = "SetAuthCode";
    public const string SetDomainRenewalMode = "SetDomainRenewalMode";

    public const string AddContact = "AddContact";
    public const string StatusContact = "StatusContact";

    public const string QueryDomainList = "QueryDomainList";
    public const string QueryZoneList = "QueryZoneList";

    /// <summary>
    /// The values keep the service's spelling, such as "AddDNSZone", "QueryDNSZoneRRList" and
    /// "AddMailFwd", even where the C# name is spelled out. Editing a value changes which command
    /// the service receives.
    /// </summary>
    public const string AddDnsZone = "AddDNSZone";
    public const string ModifyDnsZone = "ModifyDNSZone";
    public const string DeleteDnsZone = "DeleteDNSZone";
    public const string StatusDnsZone = "StatusDNSZone";
    public const string QueryDnsZoneRecordList = "QueryDNSZoneRRList";

    public const string AddMailForward = "AddMailFwd";
    public const string DeleteMailForward = "DeleteMailFwd";
    public const string QueryMailForwardList = "QueryMailFwdList";
}
