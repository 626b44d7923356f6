/*
 * Sends one command to the CentralNic API as a form POST and turns the outcome into a parsed reply
 * or an exception. SendAsync builds the request, sends it through PluginHttp, checks the final
 * host and the HTTP status, reads a size-capped body, parses it and passes the reply through
 * Screen. A single deadline, measured from the start of SendAsync, covers both the send and the
 * body read. PluginHttp faults are translated into the connector's unavailable or unexpected-reply
 * exceptions.
 */
using System.Net;
using System.Text;
using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Http;
using Hostpanel.Sdk.Plugins.Provisioning;
using Renrelia.Hostpanel.Plugins.CentralNic.Domain;
using Renrelia.Hostpanel.Plugins.CentralNic.Domain.Enums;
using Renrelia.Hostpanel.Plugins.CentralNic.Infrastructure.Configuration;
using Renrelia.Hostpanel.Plugins.CentralNic.Infrastructure.Mapping;

namespace Renrelia.Hostpanel.Plugins.CentralNic.Infrastructure;

internal sealed class CentralNicHttp(IPanelTransport transport, TimeSpan deadline, TimeProvider time)
{
    private readonly IPanelTransport _transport = transport;
    private readonly PluginHttp _http = new(time);
    private readonly TimeSpan _deadline = deadline;
    private readonly TimeProvider _time = time;

    public async Task<CentralNicReply> SendAsync(CentralNicConnection connection, CentralNicCall call, CancellationToken ct)
    {
        // The timestamp is taken once so the send and the read share one budget; with a 30 s
        // deadline and a 12 s send, the read gets the remaining 18 s.
        var started = _time.GetTimestamp();
        string body;
        try
        {
            var client = _transport.CreateClient();
            using var request = Build(connection, call);
            using var response = await _http.SendAsync(client, request, Remaining(started), ct);
            // The final host is checked before the status is looked at.
            PluginHttp.EnsureFinalHost(response, connection.BaseUri);
            // A 429 or any 5xx status means the service is unavailable and carries the status
            // code; every other status except 200, including other 2xx and 3xx, is an unexpected
            // reply.
            if (response.StatusCode == HttpStatusCode.TooManyRequests || (int)response.StatusCode >= 500)
            {
                throw new CentralNicUnavailableException(call.Command, CentralNicUnavailableKind.ServerError, (int)response.StatusCode);
            }
            if (response.StatusCode != HttpStatusCode.OK)
            {
                throw new CentralNicUnexpectedReplyException(call.Command, "the HTTP status is not 200");
            }
            // The read is capped at MaxResponseBytes and gets only what is left of the deadline.
            var bytes = await _http.ReadBoundedAsync(response, CentralNicLimits.MaxResponseBytes, Remaining(started), ct);
            body = Encoding.UTF8.GetString(bytes);
        }
        catch (PluginHttpException exception)
        {
            // Only PluginHttpException is caught here, so the CentralNic exceptions thrown above
            // pass through unchanged.
            throw Translate(exception, call.Command);
        }
        // Parsing runs outside the try, so a body without a readable code line becomes an
        // unexpected reply rather than a translated transport fault.
        var reply = CentralNicReplyParser.Parse(body) ?? throw new CentralNicUnexpectedReplyException(call.Command, "the answer carries no return code");
        // Screen can return a documented refusal, so callers still have to check the reply's Code.
        return Screen(reply, call.Command);
    }

    /// <summary>
    /// Lets 2xx answers and documented refusals through; a 4xx code or 520/521 means the service is unavailable,
    /// and any other code is an unexpected reply.
    /// </summary>
    private static CentralNicReply Screen(CentralNicReply reply, string command)
    {
        var code = reply.Code;
        if (code is >= CentralNicReturnCodes.FirstSuccess and <= CentralNicReturnCodes.LastSuccess)
        {
            return reply;
        }
        if (code is >= CentralNicReturnCodes.FirstTemporary and <= CentralNicReturnCodes.LastTemporary)
        {
            var kind = code == CentralNicReturnCodes.AbuseDetected ? CentralNicUnavailableKind.AbuseLock : CentralNicUnavailableKind.TemporaryFailure;
            throw new CentralNicUnavailableException(command, kind, code);
        }
        if (code is CentralNicReturnCodes.ServerClosing or CentralNicReturnCodes.TooManySessions)
        {
            throw new CentralNicUnavailableException(command, CentralNicUnavailableKind.TemporaryFailure, code);
        }
        if (CentralNicFailures.Of(code) is not null)
        {
            return reply;
        }
        throw new CentralNicUnexpectedReplyException(command, $"return code {code} is not a documented refusal");
    }

    private TimeSpan Remaining(long started)
    {
        var remaining = _deadline - _time.GetElapsedTime(started);
        // An overrun deadline yields one tick rather than a zero or negative timeout.
        return remaining > TimeSpan.Zero ? remaining : TimeSpan.FromTicks(1);
    }

    private static Exception Translate(PluginHttpException exception, string command)
    {
        // Size and host faults mean an answer arrived but cannot be used; a timeout keeps its own
        // kind; every other fault counts as unreachable, and none of them carries a status code.
        return exception.Fault switch
        {
            PluginHttpFault.ReplyTooLarge => new CentralNicUnexpectedReplyException(command, "the answer is longer than the limit"),
            PluginHttpFault.WrongDestination => new CentralNicUnexpectedReplyException(command, "the answer did not come from the API host"),
            PluginHttpFault.Timeout => new CentralNicUnavailableException(command, CentralNicUnavailableKind.Timeout, null),
            _ => new CentralNicUnavailableException(command, CentralNicUnavailableKind.Unreachable, null),
        };
    }

    private static HttpRequestMessage Build(CentralNicConnection connection, CentralNicCall call)
    {
        var fields = new List<KeyValuePair<string, string>>
        {
            new("s_login", connection.Login),
            new("s_pw", connection.Password),
        };
        // Only the OTE environment adds the operation-mode field.
        if (connection.Environment == CentralNicEnvironment.Ote)
        {
            fields.Add(new KeyValuePair<string, string>("s_opmode", "OTE"));
        }
        // The credentials come first, then the command, then the call's parameters in their given
        // order, with duplicates kept.
        fields.Add(new KeyValuePair<string, string>("command", call.Command));
        fields.AddRange(call.Parameters);
        // The leading slash makes this path replace any path already on BaseUri.
        return new HttpRequestMessage(HttpMethod.Post, new Uri(connection.BaseUri, "/api/call"))
        {
            Content = new FormUrlEncodedContent(fields),
        };
    }
}
