/*
 * Holds the property names read from CentralNic responses in upper case, plus a few fixed values
 * compared against them.
 */
namespace Renrelia.Hostpanel.Plugins.CentralNic.Infrastructure.Configuration;

internal static class CentralNicProperties
{
    public const string Status = "STATUS";
    public const string CreatedDate = "CREATED_DATE";
    public const string ExpirationDate = "REGISTRATION_EXPIRATION_DATE";
    public const string TransferLock = "TRANSFER_LOCK";
    public const string RenewalMode = "RENEWALMODE";
    public const string Auth = "AUTH";
    public const string Nameserver = "NAMESERVER";
    public const string OwnerContact = "OWNER_CONTACT";
    /// <summary>
    /// OwnerContact and the bare Contact are distinct keys, so the owner role is read under its own
    /// name.
    /// </summary>
    public const string Contact = "CONTACT";
    public const string FirstName = "FIRST_NAME";
    public const string LastName = "LAST_NAME";
    public const string Organization = "ORGANIZATION";
    /// <summary>
    /// The response has a single Street key, while the request side uses separate street0 and
    /// street1 keys.
    /// </summary>
    public const string Street = "STREET";
    public const string City = "CITY";
    public const string State = "STATE";
    public const string Zip = "ZIP";
    public const string Country = "COUNTRY";
    public const string Phone = "PHONE";
    public const string Email = "EMAIL";
    /// <summary>
    /// The three fee keys share the "X-FEE-" prefix and belong together as class, amount and
    /// currency.
    /// </summary>
    public const string FeeClass = "X-FEE-CLASS";
    public const string FeeAmount = "X-FEE-AMOUNT";
    public const string FeeCurrency = "X-FEE-CURRENCY";
    /// <summary>
    /// PremiumClass is a value, "Premium", rather than a key like its neighbours.
    /// </summary>
    public const string PremiumClass = "Premium";
    public const string Total = "TOTAL";
    public const string Zone = "ZONE";
    public const string Setup = "SETUP";
    public const string Annual = "ANNUAL";
    public const string Transfer = "TRANSFER";
    public const string Currency = "CURRENCY";
    public const string Active = "ACTIVE";
    public const string ResourceRecord = "RR";
    public const string From = "FROM";
    public const string To = "TO";
}
