// Stands in for the registry's HTTP API (CentralNic Reseller): the panel's transport, handing out clients
// whose requests never leave the process and are answered by ResellerRegistry.
using System.Net;
using Hostpanel.Sdk.Plugins.Provisioning;

namespace CentralNicReseller;

public sealed class ResellerTransport(ResellerRegistry registry) : IPanelTransport
{
    private readonly ResellerHandler _handler = new(registry);

    /// <summary>A registry with the accounts, zones and premium names of reseller.json.</summary>
    public ResellerTransport(TimeProvider? time = null)
        : this(new ResellerRegistry(ResellerData.Load(), time ?? TimeProvider.System)) { }

    public HttpClient CreateClient() => new(_handler, disposeHandler: false);
}

/// <summary>Answers POSTs to /api/call on the two API hosts; any other host is a network that cannot be reached.</summary>
internal sealed class ResellerHandler(ResellerRegistry registry) : HttpMessageHandler
{
    private static readonly string[] Hosts = ["api.rrpproxy.net", "api-ote.rrpproxy.net"];

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken ct)
    {
        Uri uri = request.RequestUri!;
        if (!Hosts.Contains(uri.Host, StringComparer.OrdinalIgnoreCase))
            throw new HttpRequestException($"No route to {uri.Host}.");
        if (request.Method != HttpMethod.Post || uri.AbsolutePath != "/api/call" || request.Content is null)
            return new HttpResponseMessage(HttpStatusCode.NotFound) { RequestMessage = request };

        var form = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        foreach (string pair in (await request.Content.ReadAsStringAsync(ct)).Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            string[] parts = pair.Split('=', 2);
            form[WebUtility.UrlDecode(parts[0])] = parts.Length > 1 ? WebUtility.UrlDecode(parts[1]) : string.Empty;
        }

        return new HttpResponseMessage(HttpStatusCode.OK)
        {
            RequestMessage = request,
            Content = new StringContent(registry.Execute(form).ToText()),
        };
    }
}
