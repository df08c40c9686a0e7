/*
 * Each test starts from no settings file and no registered voices or Run value, in the HOME and
 * MONO_REGISTRY_PATH folders that the test command points at a temporary folder. Capture returns
 * what the SAPI stand-in speaks to standard output.
 */
using Microsoft.Win32;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SayTheTime.Tests;

public abstract class TestState
{
    protected const string LegacyTokens = @"SOFTWARE\Microsoft\Speech\Voices\Tokens\";
    protected const string MarkToken = @"SOFTWARE\Microsoft\Speech_OneCore\Voices\Tokens\MSTTS_V110_enUS_MarkM";
    protected const string RunKeyPath = @"Software\Microsoft\Windows\CurrentVersion\Run";

    protected static readonly string SettingsFile = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "SayTheTime", "settings.json");

    protected TestState()
    {
        File.Delete(SettingsFile);
        Registry.LocalMachine.DeleteSubKeyTree("SOFTWARE", false);
        Registry.CurrentUser.DeleteSubKeyTree(RunKeyPath, false);
    }

    protected static string RegisterVoice(string path, string description)
    {
        using var key = Registry.LocalMachine.CreateSubKey(path);
        key.SetValue("", description);
        return @"HKEY_LOCAL_MACHINE\" + path;
    }

    protected static string Capture(Action action)
    {
        var output = new StringWriter();
        var previous = Console.Out;
        Console.SetOut(output);
        try { action(); }
        finally { Console.SetOut(previous); }
        return output.ToString();
    }
}
