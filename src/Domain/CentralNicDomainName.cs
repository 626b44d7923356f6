using System.Globalization;

namespace Renrelia.Hostpanel.Plugins.CentralNic.Domain;

/// <summary>
/// Normalisation of domain names as the registry spells them — Punycode, ASCII, at most
/// 253 characters. The service carries the panel's name and has to compare it against
/// the registry's answer, so both are folded to one form before any comparison happens.
/// </summary>
internal static class CentralNicDomainName
{
    /// <summary>
    /// The ASCII, lower-cased form of <paramref name="name"/> — Unicode names are folded
    /// through <see cref="IdnMapping"/> — or <c>null</c> when the result is not a
    /// syntactically valid domain name. Trailing dots and any surrounding whitespace are
    /// dropped; a blank name is <c>null</c>.
    /// </summary>
    public static string? Normalize(string? name)
    {
        // Whitespace goes first so the dots become trailing; every trailing dot is dropped, so "
        // example.com.. " becomes "example.com".
        var trimmed = name?.Trim().TrimEnd('.');
        if (string.IsNullOrEmpty(trimmed)) return null;
        string ascii;
        try
        {
            // Lower-casing follows the Punycode fold, so the result is one form for comparison;
            // input IdnMapping rejects surfaces as ArgumentException and becomes null.
            ascii = Idn.GetAscii(trimmed).ToLowerInvariant();
        }
        catch (ArgumentException)
        {
            return null;
        }

        var labels = ascii.Split('.');
        // The length limit is measured on the ASCII form, after Punycode has lengthened any
        // Unicode label, and a single label such as "com" is refused.
        var valid = ascii.Length <= CentralNicLimits.MaxNameLength
                    && labels.Length >= 2
                    && labels.All(IsLabel);
        return valid ? ascii : null;
    }

    /// <summary>
    /// The TLD that carries <paramref name="name"/> — everything after its first dot. A
    /// name with no dot is already a zone, so it is answered as-is.
    /// </summary>
    public static string ZoneOf(string name)
    {
        var first = name.IndexOf('.', StringComparison.Ordinal);
        // Everything after the first dot: "shop.example.com" gives "example.com", and
        // "example.co.uk" gives "co.uk".
        return first < 0 ? name : name[(first + 1)..];
    }

    private static bool IsLabel(string label)
    {
        var length = label.Length;
        // Letters, digits and hyphens only, never at either end; an empty label, as from a doubled
        // dot, fails the length test.
        return length is >= 1 and <= CentralNicLimits.MaxLabelLength
               && label.All(character => char.IsAsciiLetterOrDigit(character) || character == '-')
               && label[0] != '-'
               && label[^1] != '-';
    }

    /// <summary>
    /// IdnMapping with the stricter surface: no unassigned code points, and STD3 ASCII
    /// rules applied, since the registry is asked in Punycode.
    /// </summary>
    private static readonly IdnMapping Idn = new() { AllowUnassigned = false, UseStd3AsciiRules = true };
}
