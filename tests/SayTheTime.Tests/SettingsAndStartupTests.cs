using System.Diagnostics;
using System.Text.Json;
using Microsoft.Win32;

namespace SayTheTime.Tests;

public sealed class SettingsAndStartupTests : TestState
{
    [Fact]
    public void SaveThenLoadKeepsEachValue()
    {
        var saved = new UserSettings
        {
            IntervalMinutes = 15, VoiceId = "voice", SpeakAtStartup = true, StartWithWindows = false, ChimeEnabled = false,
            PreferMicrosoftMark = false, DoNotDisturbEnabled = false, DoNotDisturbStartMinute = 60, DoNotDisturbEndMinute = 90
        };
        saved.Save();
        Assert.Equal(JsonSerializer.Serialize(saved), JsonSerializer.Serialize(UserSettings.Load()));
    }

    [Fact]
    public void DamagedFileGivesDefaults()
    {
        new UserSettings { IntervalMinutes = 15 }.Save();
        File.WriteAllText(SettingsFile, "{ \"IntervalMinutes\": ");
        Assert.Equal(JsonSerializer.Serialize(new UserSettings()), JsonSerializer.Serialize(UserSettings.Load()));
    }

    [Fact]
    public async Task SignInStartupWritesAndRemovesTheRunValue()
    {
        Assert.True(await StartupRegistration.SetEnabledAsync(true));
        using (var key = Registry.CurrentUser.OpenSubKey(RunKeyPath))
        {
            Assert.Equal($"\"{Process.GetCurrentProcess().MainModule!.FileName}\" --tray", key!.GetValue("SayTheTime"));
        }

        Assert.False(await StartupRegistration.SetEnabledAsync(false));
        using (var key = Registry.CurrentUser.OpenSubKey(RunKeyPath))
        {
            Assert.Null(key!.GetValue("SayTheTime"));
        }
    }
}
