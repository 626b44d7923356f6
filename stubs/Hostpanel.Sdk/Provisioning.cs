// Stand-in for the hosting panel's SDK (Hostpanel.Sdk.Plugins.Provisioning): only the members the plug-in uses.
using Hostpanel.Sdk.Plugins.Enums;

namespace Hostpanel.Sdk.Plugins.Provisioning;

/// <summary>The panel's outbound HTTP: every client a plug-in uses comes from here.</summary>
public interface IPanelTransport
{
    HttpClient CreateClient();
}

public sealed record PanelConnectionTestResult(PanelConnectionOutcome Outcome, string? Message, int? DomainCount)
{
    public static PanelConnectionTestResult Connected(string? message, int? domainCount) =>
        new(PanelConnectionOutcome.Connected, message, domainCount);

    public static PanelConnectionTestResult Failed(PanelConnectionOutcome outcome) => new(outcome, null, null);
}
