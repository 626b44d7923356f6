/*
 * Holds the request parameter keys used in CentralNic calls, plus fixed values for some of them.
 */
namespace Renrelia.Hostpanel.Plugins.CentralNic.Infrastructure.Configuration;

internal static class CentralNicParameters
{
    /// <summary>
    /// The keys for login, password and operation mode carry an "s_" prefix, unlike the
    /// command-specific keys that follow.
    /// </summary>
    public const string Login = "s_login";
    public const string Password = "s_pw";
    public const string OperationMode = "s_opmode";
    public const string Command = "command";
    public const string Domain = "domain";
    public const string Period = "period";
    public const string Expiration = "expiration";
    public const string Auth = "auth";
    public const string Action = "action";
    /// <summary>
    /// These three are values for the action key above, not keys themselves.
    /// </summary>
    public const string ActionRequest = "REQUEST";
    public const string ActionCancel = "CANCEL";
    public const string ActionSet = "SET";
    public const string TransferLock = "transferlock";
    public const string RenewalMode = "renewalmode";
    public const string Contact = "contact";
    /// <summary>
    /// Keys ending in "Prefix" are incomplete on their own, so a suffix is appended to each to form
    /// the actual key.
    /// </summary>
    public const string NameserverPrefix = "nameserver";
    /// <summary>
    /// The contact role keys already end in 0, so they are used as they stand with no suffix added.
    /// </summary>
    public const string OwnerContact = "ownercontact0";
    public const string AdminContact = "admincontact0";
    public const string TechContact = "techcontact0";
    public const string BillingContact = "billingcontact0";
    public const string DnsZone = "dnszone";
    public const string RecordPrefix = "rr";
    public const string AddRecordPrefix = "addrr";
    public const string DeleteRecordPrefix = "delrr";
    public const string From = "from";
    public const string To = "to";
    public const string Wide = "wide";
    public const string Limit = "limit";
    /// <summary>
    /// On and Off are the strings "1" and "0" used as flag values, not keys.
    /// </summary>
    public const string On = "1";
    public const string Off = "0";

    /// <summary>
    /// Contact field keys. Street0 and Street1 are two separate address line keys.
    /// </summary>
    public const string FirstName = "firstname";
    public const string LastName = "lastname";
    public const string Organization = "organization";
    public const string Street0 = "street0";
    public const string Street1 = "street1";
    public const string City = "city";
    public const string State = "state";
    public const string Zip = "zip";
    public const string Country = "country";
    public const string Phone = "phone";
    public const string Fax = "fax";
    public const string Email = "email";
}
