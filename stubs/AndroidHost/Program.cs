// Stands in for the Android device's part in running the app (RalneLin.AndroidAgent): the system starting the
// app's process (again when an alarm is due for one of its activities after it ended), the
// launcher icon, the screen, the user's touches and the system's broadcasts, and a WebView's
// script calling the app's JavaScript interface. Commands come from standard input:
//   screen | tap <id> | toggle <id> | dialog yes|no | broadcast <action> | broadcast -n <class>
//   lowmemory | trim <level> | crash | js <method> [JSON array of arguments] | quit
// Started as: dotnet run --project stubs/AndroidHost -- --data DIR
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.Content;
using Android.Host;
using Android.Views;
using Android.Widget;
using Android.Webkit;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RalneLin.Agent.Core.Infrastructure;
using RalneLin.AndroidAgent;
using RalneLin.AndroidAgent.Infrastructure;

const string AppProcess = "ANDROID_HOST_APP_PROCESS";

if (Environment.GetEnvironmentVariable(AppProcess) == null)
{
    // The system: the app runs in a child process, which reads standard input itself; its output
    // passes through here, where an alarm it left for an activity (a crash's relaunch) is seen,
    // and goes off in a new process when due.
    long due;
    int exitCode;
    do
    {
        var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true };
        start.ArgumentList.Add(typeof(Program).Assembly.Location);
        args.ToList().ForEach(start.ArgumentList.Add);
        start.Environment[AppProcess] = "1";
        using var app = Process.Start(start)!;
        due = 0;
        for (string line; (line = app.StandardOutput.ReadLine()) != null;)
        {
            Console.WriteLine(line);
            if (line.StartsWith("Alarm: ") && long.TryParse(line.Split(' ')[^2], out var inMs))
            {
                due = due == 0 ? Environment.TickCount64 + inMs : Math.Min(due, Environment.TickCount64 + inMs);
            }
        }
        app.WaitForExit();
        exitCode = app.ExitCode;
        Thread.Sleep((int)Math.Max(0, due - Environment.TickCount64));
    } while (due != 0);
    return exitCode;
}

// The app's process. When it ends, the alarms due for its activities are handed to the system.
Device.Exit = code =>
{
    foreach (var (intent, at) in Device.ActivityAlarms())
    {
        Console.WriteLine($"Alarm: {intent} in {Math.Max(0, at - Java.Lang.JavaSystem.CurrentTimeMillis())} ms");
    }
    Environment.Exit(code);
};
var application = Device.Launch(typeof(MainApplication).Assembly);
Console.WriteLine($"Process: {application.PackageName} started (pid {Environment.ProcessId})");
AndroidBrowserBridge bridge = null;

for (string line; (line = Console.ReadLine()) != null;)
{
    var words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
    var argument = words.Length > 1 ? words[1] : "";
    try
    {
        switch (words.FirstOrDefault())
        {
            case "screen":
                var views = Device.Views();
                Console.WriteLine(string.Join(Environment.NewLine, views.Select(v => Describe(v.Key, v.Value)).Prepend($"Screen: {views.Count} views")));
                break;
            case "tap" or "toggle":
                if (words[0] == "toggle" && !Device.Views().Any(v => v.Key == argument && v.Value is CompoundButton))
                {
                    Console.WriteLine($"Error: {argument} is not a toggle button on the screen");
                }
                else if (!Device.Tap(argument))
                {
                    Console.WriteLine($"Error: no shown, enabled view {argument} took the tap");
                }
                break;
            case "dialog" when argument is "yes" or "no":
                if (!Device.AnswerDialog(argument == "yes"))
                {
                    Console.WriteLine("Error: no dialog to answer");
                }
                break;
            case "broadcast":
                var intent = argument == "-n"
                    ? new Intent(null, typeof(MainApplication).Assembly.GetType(words[2], true)!)
                    : new Intent(argument);
                Console.WriteLine($"Broadcast: {intent} taken by {Device.SendBroadcast(intent)}");
                break;
            case "lowmemory":
                Device.Run(application.OnLowMemory);
                break;
            case "trim":
                var level = Enum.Parse<TrimMemory>(argument, true);
                Device.Run(() => application.OnTrimMemory(level));
                break;
            case "crash":
                Device.Post(() => throw new InvalidOperationException("crash (from the launcher)"));
                break;
            case "js":
                // As a WebView runs it: a method of the interface, on a thread of its own.
                bridge ??= ActivatorUtilities.CreateInstance<AndroidBrowserBridge>(IoC.Services);
                var method = typeof(AndroidBrowserBridge).GetMethod(argument);
                if (method?.GetCustomAttribute<JavascriptInterfaceAttribute>() == null)
                {
                    throw new MissingMethodException($"{argument} is not a JavaScript interface method");
                }
                var values = words.Length > 2 ? JArray.Parse(words[2]) : new JArray();
                var result = method.Invoke(bridge, method.GetParameters().Select((p, i) => values[i].ToObject(p.ParameterType)).ToArray());
                Console.WriteLine($"JS: {JsonConvert.SerializeObject(result)}");
                break;
            case "quit":
                Environment.Exit(0);
                break;
            default:
                Console.WriteLine($"Error: unknown command {line}");
                break;
        }
    }
    catch (Exception ex)
    {
        Console.WriteLine($"Error: {(ex as TargetInvocationException)?.InnerException?.Message ?? ex.Message}");
    }
}
Environment.Exit(0);
return 0;

// A view as the screen shows it: id, class, state and text; an image is saved beside the data.
string Describe(string id, View view)
{
    var text = view switch
    {
        ImageView image when Device.Image(image) is { } bytes => Save(id, bytes),
        ImageView => "no image",
        TextView textView => JsonConvert.ToString(textView.Text),
        _ => ""
    };
    var state = (view.Visibility != ViewStates.Visible ? " " + view.Visibility.ToString().ToLowerInvariant() : "")
        + (view.Enabled ? "" : " disabled")
        + (view is CompoundButton toggle ? toggle.Checked ? " checked" : " unchecked" : "");
    return $"  {id} {view.GetType().Name}{state} {text}";
}

string Save(string id, byte[] bytes)
{
    var path = Path.Combine(Device.DataRoot, id + ".png");
    File.WriteAllBytes(path, bytes);
    return "image " + path;
}
