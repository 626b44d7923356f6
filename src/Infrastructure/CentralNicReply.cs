using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Renrelia.Hostpanel.Plugins.CentralNic.Domain;

namespace Renrelia.Hostpanel.Plugins.CentralNic.Infrastructure;

/// <summary>
/// The return code of an answer and every value of each property it carries, in index order.
/// </summary>
internal sealed record CentralNicReply(int Code, IReadOnlyDictionary<string, IReadOnlyList<string>> Properties)
{
    /// <summary>
    /// Never null; an answer that read none of a name returns an empty list, so a caller does not have to look the name up.
    /// </summary>
    public IReadOnlyList<string> All(string name) => Properties.TryGetValue(name, out var values) ? values : [];

    /// <summary>
    /// Only the first value is considered, so a blank first value gives null even if later values
    /// are filled.
    /// </summary>
    public string? First(string name) => All(name) is [var value, ..] && !string.IsNullOrWhiteSpace(value) ? value.Trim() : null;

    /// <summary>
    /// Expects a non-negative index; an index past the end gives null.
    /// </summary>
    public string? At(string name, int index)
    {
        var values = All(name);
        return index < values.Count && !string.IsNullOrWhiteSpace(values[index]) ? values[index].Trim() : null;
    }

    /// <summary>
    /// Keeps the record's ToString to the code and the property count, so no property value is ever
    /// printed.
    /// </summary>
    private bool PrintMembers(StringBuilder builder)
    {
        builder.Append("Code = ").Append(Code);
        builder.Append(", Properties = ").Append(Properties.Count);
        return true;
    }
}

/// <summary>
/// Reads the <c>code = …</c> and <c>property[name][n] = …</c> lines of an answer; every other line is skipped.
/// </summary>
internal static partial class CentralNicReplyParser
{
    private const string CodeKey = "code";

    /// <summary>
    /// A line without an equals sign does not match and is skipped.
    /// </summary>
    [GeneratedRegex(@"^([^=]*[^\t= ])[\t ]*=[\t ]*(.*)$", RegexOptions.CultureInvariant)]
    private static partial Regex Line();

    /// <summary>
    /// At most six digits are allowed, so int.Parse below never overflows.
    /// </summary>
    [GeneratedRegex(@"^property\[([^\]]+)\]\[(\d{1,6})\]$", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant)]
    private static partial Regex PropertyKey();

    /// <summary>
    /// Real answers stay far below this, so a property line with a higher index is skipped.
    /// </summary>
    private const int MaxIndex = 100000;

    /// <summary>
    /// Returns null when the body carries no readable <c>code</c> line, because that is what tells an answer that never came back apart from one that refused.
    /// </summary>
    public static CentralNicReply? Parse(string body)
    {
        int? code = null;
        // Indexes are sorted but gaps close up: values at [0] and [5] become a list of two, and
        // [5] is read back at position 1.
        var collected = new Dictionary<string, SortedDictionary<int, string>>(StringComparer.OrdinalIgnoreCase);
        foreach (var raw in body.Split('\n'))
        {
            var line = raw.TrimEnd('\r').TrimStart();
            var match = Line().Match(line);
            if (!match.Success)
            {
                continue;
            }
            var name = match.Groups[1].Value;
            var value = match.Groups[2].Value;
            if (string.Equals(name, CodeKey, StringComparison.OrdinalIgnoreCase))
            {
                // A later code line overrides an earlier one, and an unreadable code clears it
                // back to null.
                code = int.TryParse(value.Trim(), NumberStyles.None, CultureInfo.InvariantCulture, out var parsed) ? parsed : null;
                continue;
            }
            var keyMatch = PropertyKey().Match(name);
            if (!keyMatch.Success || int.Parse(keyMatch.Groups[2].Value, NumberStyles.None, CultureInfo.InvariantCulture) > MaxIndex)
            {
                continue;
            }
            var key = keyMatch.Groups[1].Value.Trim();
            if (!collected.TryGetValue(key, out var values))
            {
                values = new SortedDictionary<int, string>();
                collected[key] = values;
            }
            // A repeated index keeps the last value seen.
            values[int.Parse(keyMatch.Groups[2].Value, NumberStyles.None, CultureInfo.InvariantCulture)] = value;
        }
        if (code is null)
        {
            return null;
        }
        // Names stay case-insensitive, so "street" and "STREET" read the same list.
        var properties = collected.ToDictionary(pair => pair.Key, pair => (IReadOnlyList<string>)pair.Value.Values.ToList(), StringComparer.OrdinalIgnoreCase);
        return new CentralNicReply(code.Value, properties);
    }
}
