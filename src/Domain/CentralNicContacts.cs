/*
 * Compares two registrar contacts field by field after trimming. Email and country ignore letter
 * case, the other text fields compare exactly, and phone numbers compare by their digits alone.
 */
namespace Renrelia.Hostpanel.Plugins.CentralNic.Domain;

using global::Hostpanel.Sdk.Plugins.Registrar;

/// <summary>
/// The phone side uses E164 when a parsed number exists and Phone otherwise, so "+1 (555) 010-0100"
/// and "15550100100" both reduce to 15550100100; the plus sign is dropped too.
/// </summary>
internal static class CentralNicContacts
{
    /// <summary>
    /// Whether two contacts carry the same registrant details.
    /// </summary>
    public static bool SameDetails(RegistrarContact left, RegistrarContact right) =>
        Same(left.FirstName, right.FirstName) &&
        Same(left.LastName, right.LastName) &&
        Same(left.Organization, right.Organization) &&
        string.Equals(left.Email.Trim(), right.Email.Trim(), StringComparison.OrdinalIgnoreCase) &&
        string.Equals(PhoneDigits(left), PhoneDigits(right), StringComparison.Ordinal) &&
        Same(left.Address1, right.Address1) &&
        Same(left.Address2, right.Address2) &&
        Same(left.City, right.City) &&
        Same(left.State, right.State) &&
        Same(left.PostalCode, right.PostalCode) &&
        string.Equals(left.Country.Trim(), right.Country.Trim(), StringComparison.OrdinalIgnoreCase);

    /// <summary>The telephone number reduced to its digits, so two renderings of one number compare equal.</summary>
    private static string PhoneDigits(RegistrarContact contact) =>
        new((contact.PhoneNumber?.E164 ?? contact.Phone).Where(char.IsAsciiDigit).ToArray());

    /// <summary>
    /// Null, empty and whitespace-only values all count as equal, while letter case still counts.
    /// </summary>
    private static bool Same(string? left, string? right) =>
        string.Equals(left?.Trim() ?? string.Empty, right?.Trim() ?? string.Empty, StringComparison.Ordinal);
}
