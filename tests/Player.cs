using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the game (example/) as its own process with typed input, as a player would; the game's
/// statics live as long as a process.
/// </summary>
static class Player
{
    /// <summary>Tests inside this process keep their saved data apart too.</summary>
    [ModuleInitializer]
    internal static void FreshDataForThisProcess() => Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", NewData());

    public static string Today => DateTime.Today.ToString("yyyyMMdd");

    /// <summary>A fresh persistent-data folder, with these saved PlayerPrefs.</summary>
    public static string NewData(string prefs = "{}")
    {
        string dir = Path.Combine(Path.GetTempPath(), "hex-puzzle-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        File.WriteAllText(Path.Combine(dir, "playerprefs.json"), prefs);
        return dir;
    }

    public static string Prefs(string data) => File.ReadAllText(Path.Combine(data, "playerprefs.json"));

    /// <summary>What the game prints for this input; it must log no error.</summary>
    public static string Run(string data, string input, string lang = "C.UTF-8")
    {
        var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "example.dll"))
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            UseShellExecute = false,
        };
        start.Environment["PERSISTENT_DATA_PATH"] = data;
        start.Environment["HOME"] = data;
        start.Environment["LANG"] = lang;
        start.Environment.Remove("LC_ALL");
        using Process game = Process.Start(start);
        game.StandardInput.Write(input.Replace("; ", "\n") + "\n");
        game.StandardInput.Close();
        string output = game.StandardOutput.ReadToEnd();
        game.WaitForExit();
        Assert.Equal(0, game.ExitCode);
        Assert.DoesNotContain("Error:", output);
        return output;
    }

    /// <summary>What each "show" printed, in order.</summary>
    public static string[] Shows(string output) => output.Split("> show")[1..];

    // Level 1: from the home panel into the first Easy level, and the drags that solve it.
    public const string PlayLevel1 = "click Classic; click EasyList/1; wait 0.5";
    public const string SolveLevel1 = "drag 130 362 562 1085; drag 648 362 518 1010; wait 1";
    public const string NoTutorial = """{"tutorial":"1"}""";

    public static string Repeat(string input, int times) => string.Join("; ", System.Linq.Enumerable.Repeat(input, times));
}
