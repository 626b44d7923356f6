// Stand-in for the hosting panel's SDK (Hostpanel.Sdk.Plugins.Http): the bounded HTTP helper every plug-in call goes through.
namespace Hostpanel.Sdk.Plugins.Http;

public enum PluginHttpFault
{
    Unreachable,
    Timeout,
    WrongDestination,
    ReplyTooLarge,
}

public sealed class PluginHttpException(PluginHttpFault fault, string message, Exception? inner = null)
    : Exception(message, inner)
{
    public PluginHttpFault Fault { get; } = fault;
}

/// <summary>Sends and reads within a time limit measured on the given clock.</summary>
public sealed class PluginHttp(TimeProvider time)
{
    public async Task<HttpResponseMessage> SendAsync(HttpClient client, HttpRequestMessage request, TimeSpan limit, CancellationToken ct)
    {
        using var timeout = new CancellationTokenSource(limit, time);
        using var linked = CancellationTokenSource.CreateLinkedTokenSource(ct, timeout.Token);
        try
        {
            return await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, linked.Token);
        }
        catch (OperationCanceledException exception) when (timeout.IsCancellationRequested && !ct.IsCancellationRequested)
        {
            throw new PluginHttpException(PluginHttpFault.Timeout, "The request took longer than its limit.", exception);
        }
        catch (HttpRequestException exception)
        {
            throw new PluginHttpException(PluginHttpFault.Unreachable, "The host could not be reached.", exception);
        }
    }

    /// <summary>Refuses a response whose request, after any redirect, ended on another host than <paramref name="baseUri"/>.</summary>
    public static void EnsureFinalHost(HttpResponseMessage response, Uri baseUri)
    {
        var final = response.RequestMessage?.RequestUri;
        if (final is null || final.Scheme != baseUri.Scheme || final.Port != baseUri.Port ||
            !string.Equals(final.Host, baseUri.Host, StringComparison.OrdinalIgnoreCase))
        {
            throw new PluginHttpException(PluginHttpFault.WrongDestination, "The answer came from another host.");
        }
    }

    /// <summary>The whole body, refused when it runs past <paramref name="maxBytes"/>.</summary>
    public async Task<byte[]> ReadBoundedAsync(HttpResponseMessage response, int maxBytes, TimeSpan limit, CancellationToken ct)
    {
        using var timeout = new CancellationTokenSource(limit, time);
        using var linked = CancellationTokenSource.CreateLinkedTokenSource(ct, timeout.Token);
        try
        {
            await using var body = await response.Content.ReadAsStreamAsync(linked.Token);
            using var copy = new MemoryStream();
            var buffer = new byte[81920];
            int read;
            while ((read = await body.ReadAsync(buffer, linked.Token)) > 0)
            {
                if (copy.Length + read > maxBytes)
                {
                    throw new PluginHttpException(PluginHttpFault.ReplyTooLarge, "The answer is longer than its limit.");
                }
                copy.Write(buffer, 0, read);
            }
            return copy.ToArray();
        }
        catch (OperationCanceledException exception) when (timeout.IsCancellationRequested && !ct.IsCancellationRequested)
        {
            throw new PluginHttpException(PluginHttpFault.Timeout, "The answer took longer than its limit.", exception);
        }
        catch (IOException exception)
        {
            throw new PluginHttpException(PluginHttpFault.Unreachable, "The answer broke off.", exception);
        }
    }
}
