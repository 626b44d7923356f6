using Renrelia.Hostpanel.Plugins.CentralNic.Domain.Enums;

namespace Renrelia.Hostpanel.Plugins.CentralNic.Domain;

// A command whose outcome is not known: either no answer arrived, or the
// answer carried a code that does not say whether the command ran.
internal sealed class CentralNicUnavailableException : Exception
{
    public CentralNicUnavailableException(string command, CentralNicUnavailableKind kind, int? code)
        : base(Describe(command, code))
    {
        // Kind and Code are kept apart from the message so callers can log them without parsing
        // text.
        Kind = kind;
        Code = code;
    }

    public CentralNicUnavailableKind Kind { get; }

    public int? Code { get; }

    private static string Describe(string command, int? code)
    {
        // Only a null code selects the no-answer message, so any code, even zero, gets the second
        // message.
        if (code is not { } value)
        {
            return "CentralNic Reseller gave no answer to " + command + " and the result is not known.";
        }

        return $"CentralNic Reseller answered {command} with code {value} and the result is not known.";
    }
}
