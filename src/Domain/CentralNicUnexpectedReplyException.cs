/*
 * Signals a CentralNic Reseller answer the plugin cannot read, naming the command and the reason.
 */
namespace Renrelia.Hostpanel.Plugins.CentralNic.Domain;

// An answer the plugin cannot read.
internal sealed class CentralNicUnexpectedReplyException : Exception
{
    /// <summary>
    /// Both arguments go verbatim into the exception message.
    /// </summary>
    public CentralNicUnexpectedReplyException(string command, string reason)
        : base($"CentralNic Reseller answered {command} in a way the plugin does not understand: {reason}.")
    {
    }
}
