// Does the panel's part and no more: builds the plug-in through its public constructor, then reads lines
// "<public method name> <JSON of its context>" from standard input and prints each answer as JSON.
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using CentralNicReseller;
using Hostpanel.Sdk.Plugins.Store;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Renrelia.Hostpanel.Plugins.CentralNic.Application;

// settings.json is looked up beside the built program (AppContext.BaseDirectory), not in the
// working directory.
var configuration = new ConfigurationBuilder().AddJsonFile(Path.Combine(AppContext.BaseDirectory, "settings.json")).Build();
// A threshold of Trace sends every log message to standard error, so standard output holds only
// the answer lines.
using var logging = LoggerFactory.Create(builder => builder.AddConsole(options => options.LogToStandardErrorThreshold = LogLevel.Trace));
var plugin = new CentralNicRegistrarPlugin(configuration, logging.CreateLogger<CentralNicRegistrarPlugin>(), new ResellerTransport(), new InMemoryPluginStore());
// Web defaults read property names case-insensitively and write them in camelCase; enum values
// travel as their names.
var json = new JsonSerializerOptions(JsonSerializerDefaults.Web) { Converters = { new JsonStringEnumConverter() }, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

while (Console.ReadLine() is { } line)
{
    // Splitting at the first space only keeps any spaces inside the JSON, so the line gives the
    // method name and the whole JSON.
    string[] parts = line.Trim().Split(' ', 2);
    if (parts[0].Length == 0) continue;
    try
    {
        // Names match case-sensitively; an overloaded name makes GetMethod throw
        // AmbiguousMatchException, which ends as an error line.
        var method = typeof(CentralNicRegistrarPlugin).GetMethod(parts[0])
            ?? throw new ArgumentException($"CentralNicRegistrarPlugin has no public method {parts[0]}.");
        // A one-parameter method takes only the token; otherwise the first parameter's type is
        // read from the JSON, and a line without JSON passes null.
        object?[] arguments = method.GetParameters().Length == 1
            ? [CancellationToken.None]
            : [JsonSerializer.Deserialize(parts.Length > 1 ? parts[1] : "null", method.GetParameters()[0].ParameterType, json), CancellationToken.None];
        var task = (Task)method.Invoke(plugin, arguments)!;
        await task;
        // Result is looked up on the task's runtime type, because each method returns a different
        // Task<T>.
        Console.WriteLine($"{parts[0]} {JsonSerializer.Serialize(task.GetType().GetProperty("Result")!.GetValue(task), json)}");
    }
    catch (Exception exception)
    {
        // Any failure, including bad JSON or an unknown name, prints one error line, and the loop
        // reads the next line.
        Console.WriteLine($"{parts[0]} error: {exception.Message}");
    }
}
