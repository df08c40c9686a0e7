using Microsoft.Win32;

namespace SayTheTime.Tests;

public sealed class MainFormTests : TestState
{
    private static T Find<T>(Form form, string text) where T : Control =>
        form.Controls.OfType<T>().Single(c => c.Text == text);

    [Fact]
    public void TrayStartKeepsTheWindowHiddenUntilItIsOpened()
    {
        using var form = new MainForm(startInTray: true);
        form.Show();
        Assert.False(form.Visible);
        form.Show();
        Assert.True(form.Visible);
    }

    [Fact]
    public void SayTheTimeNowSpeaksInTheChosenVoice()
    {
        RegisterVoice(LegacyTokens + "David", "Microsoft David");
        var zira = RegisterVoice(LegacyTokens + "Zira", "Microsoft Zira");
        new UserSettings { VoiceId = zira, ChimeEnabled = false }.Save();
        using var form = new MainForm(false);
        form.Show();
        var spoken = Capture(() => Find<RoundedButton>(form, "Say the time now").PerformClick());
        Assert.Matches(@"^Microsoft Zira: It's \d{1,2}:\d\d [AP]M$", spoken.Trim());
    }

    [Fact]
    public void TheClockSpeaksOnTheIntervalOnceAMinuteOutsideQuietHoursAndAtStartupWhenAsked()
    {
        RegisterVoice(LegacyTokens + "David", "Microsoft David");
        new UserSettings { IntervalMinutes = 30, SpeakAtStartup = true, DoNotDisturbEnabled = false }.Save();
        MainForm form = null!;
        Assert.Matches(@"^Microsoft David: It's \d{1,2}:\d\d [AP]M\s*$", Capture(() => form = new MainForm(false)));
        using (form)
        {
            var spoken = Capture(() =>
            {
                form.Tick(new DateTime(2026, 1, 1, 10, 29, 0));
                form.Tick(new DateTime(2026, 1, 1, 10, 30, 0));
                form.Tick(new DateTime(2026, 1, 1, 10, 30, 30));
                form.Tick(new DateTime(2026, 1, 1, 10, 31, 0));
            });
            Assert.Equal("Microsoft David: It's 10:30 AM", spoken.Trim());

            Find<CheckBox>(form, "Quiet hours from").Checked = true;
            Assert.Equal("", Capture(() => form.Tick(new DateTime(2026, 1, 1, 23, 0, 0))));
        }
    }

    [Theory]
    [InlineData(22 * 60, 8 * 60, 23 * 60 + 15, true)]
    [InlineData(22 * 60, 8 * 60, 7 * 60 + 59, true)]
    [InlineData(22 * 60, 8 * 60, 8 * 60, false)]
    [InlineData(22 * 60, 8 * 60, 12 * 60, false)]
    [InlineData(13 * 60, 14 * 60, 13 * 60 + 30, true)]
    [InlineData(13 * 60, 14 * 60, 12 * 60, false)]
    public void QuietHoursRunFromStartUpToTheEndAcrossMidnight(int start, int end, int minute, bool quiet)
    {
        var settings = new UserSettings { DoNotDisturbStartMinute = start, DoNotDisturbEndMinute = end };
        Assert.Equal(quiet, MainForm.IsQuietTime(settings, minute));
        settings.DoNotDisturbEnabled = false;
        Assert.False(MainForm.IsQuietTime(settings, minute));
    }

    [Fact]
    public void TheChosenVoiceWinsThenMarkWhenPreferredAndListed()
    {
        var mark = new VoiceChoice(SpeechService.MarkVoiceId, "Microsoft Mark");
        var david = new VoiceChoice("david", "Microsoft David");
        Assert.Equal("david", MainForm.ChooseVoice(new UserSettings { VoiceId = "david" }, new[] { david, mark }));
        Assert.Equal(mark.Id, MainForm.ChooseVoice(new UserSettings(), new[] { david, mark }));
        Assert.Null(MainForm.ChooseVoice(new UserSettings(), new[] { david }));
        Assert.Null(MainForm.ChooseVoice(new UserSettings { PreferMicrosoftMark = false }, new[] { david, mark }));
    }

    [Fact]
    public void EachChangeIsSavedAndTheSignInBoxFollowsTheRegistration()
    {
        using var form = new MainForm(false);
        Assert.NotNull(Registry.CurrentUser.OpenSubKey(RunKeyPath)!.GetValue("SayTheTime"));

        Find<CheckBox>(form, "Chime before the time").Checked = false;
        Find<CheckBox>(form, "Start when I sign in").Checked = false;
        form.Controls.OfType<NumericUpDown>().Single().Value = 5;

        var saved = UserSettings.Load();
        Assert.False(saved.ChimeEnabled);
        Assert.False(saved.StartWithWindows);
        Assert.Equal(5, saved.IntervalMinutes);
        Assert.Null(Registry.CurrentUser.OpenSubKey(RunKeyPath)!.GetValue("SayTheTime"));
    }
}
