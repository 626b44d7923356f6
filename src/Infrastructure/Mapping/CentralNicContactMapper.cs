using Hostpanel.Sdk.Plugins.Registrar;
using Renrelia.Hostpanel.Plugins.CentralNic.Domain;

namespace Renrelia.Hostpanel.Plugins.CentralNic.Infrastructure.Mapping;

/// <summary>
/// Turns a registrar contact into the service's contact parameters and reads one back from an answer.
/// </summary>
internal static class CentralNicContactMapper
{
    /// <summary>
    /// The first address line goes out as <c>street0</c> and the second as <c>street1</c>; organization, second line,
    /// state and fax are sent only where present.
    /// </summary>
    public static List<KeyValuePair<string, string>> ToParameters(RegistrarContact contact)
    {
        var parameters = new List<KeyValuePair<string, string>>
        {
            new("firstname", contact.FirstName.Trim()),
            new("lastname", contact.LastName.Trim()),
            new("street0", contact.Address1.Trim()),
            new("city", contact.City.Trim()),
            new("zip", contact.PostalCode.Trim()),
            new("country", contact.Country.Trim().ToUpperInvariant()),
            new("phone", PhoneOf(contact)),
            new("email", contact.Email.Trim()),
        };
        AddWhenPresent(parameters, "organization", contact.Organization);
        AddWhenPresent(parameters, "street1", contact.Address2);
        AddWhenPresent(parameters, "state", contact.State);
        if (contact.FaxNumber is { } fax)
        {
            // The fax number is sent in the same EPP form as the phone number.
            parameters.Add(new KeyValuePair<string, string>("fax", fax.ToEpp()));
        }
        return parameters;
    }

    /// <summary>
    /// Prefers the structured number in its EPP form and falls back to the plain phone text.
    /// </summary>
    public static string PhoneOf(RegistrarContact contact)
    {
        // The structured number wins whenever it is set, even if the plain text differs.
        return contact.PhoneNumber?.ToEpp() ?? contact.Phone.Trim();
    }

    /// <summary>
    /// Returns null when a required field is missing; the first two <c>STREET</c> values become the two address lines.
    /// </summary>
    public static RegistrarContact? FromReply(CentralNicReply reply)
    {
        var firstName = reply.First("FIRST_NAME");
        var lastName = reply.First("LAST_NAME");
        var email = reply.First("EMAIL");
        var phone = reply.First("PHONE");
        // The first STREET value is taken by list position, not by its original index, after any
        // gaps have closed.
        var address1 = reply.At("STREET", 0);
        var city = reply.First("CITY");
        var postalCode = reply.First("ZIP");
        var country = reply.First("COUNTRY");
        if (firstName is null || lastName is null || email is null || phone is null || address1 is null || city is null || postalCode is null || country is null)
        {
            return null;
        }
        // A missing state becomes an empty string, while a missing organization or second street
        // line stays null.
        return new RegistrarContact(firstName, lastName, reply.First("ORGANIZATION"), email, phone, address1, reply.At("STREET", 1), city, reply.First("STATE") ?? string.Empty, postalCode, country.ToUpperInvariant());
    }

    private static void AddWhenPresent(List<KeyValuePair<string, string>> parameters, string name, string? value)
    {
        // Blank or whitespace-only values are left out altogether instead of being sent empty.
        if (!string.IsNullOrWhiteSpace(value))
        {
            parameters.Add(new KeyValuePair<string, string>(name, value.Trim()));
        }
    }
}
