// Stand-in for the hosting panel's SDK (Hostpanel.Sdk.Plugins.Lifecycle): only the members the plug-in uses.
namespace Hostpanel.Sdk.Plugins.Lifecycle;

/// <summary>A plug-in that can tell the panel whether it works.</summary>
public interface IPluginStatus
{
    Task<PluginStatusReport> GetStatusAsync(CancellationToken ct);
}

public sealed record PluginStatusReport(bool Healthy, string Message);
