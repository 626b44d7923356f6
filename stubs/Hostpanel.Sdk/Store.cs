// Stand-in for the hosting panel's SDK (Hostpanel.Sdk.Plugins.Store) and for the panel's store behind it.
using System.Collections.Concurrent;

namespace Hostpanel.Sdk.Plugins.Store;

/// <summary>A plug-in's own key-value store, kept by the panel.</summary>
public interface IPluginStore
{
    Task<string?> GetAsync(string key, CancellationToken ct);

    Task SetAsync(string key, string value, CancellationToken ct);

    Task RemoveAsync(string key, CancellationToken ct);
}

/// <summary>A store whose entries may expire by themselves.</summary>
public interface IPluginStoreAdvanced : IPluginStore
{
    Task SetAsync(string key, string value, TimeSpan ttl, CancellationToken ct);
}

public static class PluginStoreLimits
{
    public static readonly TimeSpan MaxTimeToLive = TimeSpan.FromDays(30);
}

/// <summary>The panel's store, held in memory for as long as the process runs.</summary>
public sealed class InMemoryPluginStore : IPluginStore
{
    private readonly ConcurrentDictionary<string, string> _entries = new(StringComparer.Ordinal);

    public Task<string?> GetAsync(string key, CancellationToken ct) =>
        Task.FromResult(_entries.TryGetValue(key, out var value) ? value : null);

    public Task SetAsync(string key, string value, CancellationToken ct)
    {
        _entries[key] = value;
        return Task.CompletedTask;
    }

    public Task RemoveAsync(string key, CancellationToken ct)
    {
        _entries.TryRemove(key, out _);
        return Task.CompletedTask;
    }
}
