using System.Globalization;

namespace Renrelia.Hostpanel.Plugins.CentralNic.Domain;

/// <summary>
/// The registry's formats for a price. A price is a fixed-point number in a named
/// currency; the value is handed over as-is and this module does no conversion of its own.
/// </summary>
internal static class CentralNicMoney
{
    /// <summary>
    /// A decimal figure returned exactly as the registry wrote it — <c>9.50</c>, never a
    /// binary float rounding it — or <c>null</c> when it is not a number at all. Points
    /// are the one separator accepted, whatever the panel's culture.
    /// </summary>
    public static decimal? Parse(string? text)
    {
        // Only a decimal point is allowed: no sign, grouping, exponent or surrounding white space,
        // hence the trim. "9.50" keeps its scale; "-1" and "1,000.00" give null.
        return string.IsNullOrWhiteSpace(text)
               || !decimal.TryParse(
                   text.Trim(),
                   NumberStyles.AllowDecimalPoint,
                   CultureInfo.InvariantCulture,
                   out var value)
            ? null
            : value;
    }

    /// <summary>An ISO 4217 alphabetic currency code — three upper-case letters.</summary>
    public static bool IsCurrency(string? text) =>
        text is { Length: 3 } && text.All(char.IsAsciiLetterUpper);
}
