namespace Renrelia.Hostpanel.Plugins.CentralNic.Domain;

using System.Globalization;

internal static class CentralNicDates
{
    /// <summary>The gateway's observed shapes: seconds with and without a T, seconds with fractions, and a date alone.</summary>
    private static readonly string[] Formats =
    {
        "yyyy-MM-dd'T'HH:mm:ss",
        "yyyy-MM-dd HH:mm:ss",
        "yyyy-MM-dd HH:mm:ss.f",
        "yyyy-MM-dd",
    };

    /// <summary>
    /// A time without an offset is taken as UTC. Null, or text that matches no format exactly,
    /// gives null.
    /// </summary>
    public static DateTimeOffset? Parse(string? text) =>
        text != null && DateTime.TryParseExact(
            text.Trim(),
            Formats,
            CultureInfo.InvariantCulture,
            DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal,
            out DateTime value)
            ? new DateTimeOffset(value, TimeSpan.Zero)
            : null;
}
