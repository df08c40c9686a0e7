namespace SayTheTime.Tests;

public sealed class SpeechServiceTests : TestState
{
    [Fact]
    public void GetVoicesListsTheRegisteredVoicesAndMarkOnlyWhenHisOneCoreKeyExists()
    {
        RegisterVoice(LegacyTokens + "David", "Microsoft David");
        RegisterVoice(LegacyTokens + "Zira", "Microsoft Zira");
        using var speech = new SpeechService();
        Assert.Equal(new[] { "Microsoft David", "Microsoft Zira" }, speech.GetVoices().Select(v => v.Description).OrderBy(d => d));

        RegisterVoice(MarkToken, "Microsoft Mark - English (United States)");
        var voices = speech.GetVoices();
        Assert.Equal(3, voices.Count);
        Assert.Equal("Microsoft Mark", voices.Single(v => v.Id == SpeechService.MarkVoiceId).Description);
    }

    [Fact]
    public void SpeakSelectsTheVoiceByIdKeepsItForAnUnknownIdAndBindsMarksOneCoreToken()
    {
        RegisterVoice(LegacyTokens + "David", "Microsoft David");
        var zira = RegisterVoice(LegacyTokens + "Zira", "Microsoft Zira");
        RegisterVoice(MarkToken, "Microsoft Mark");
        using var speech = new SpeechService();

        Assert.Equal("Microsoft Zira: one", Capture(() => speech.Speak("one", zira)).Trim());
        Assert.Equal("Microsoft Zira: two", Capture(() => speech.Speak("two", LegacyTokens + "Nobody")).Trim());
        Assert.Equal("Microsoft Mark: three", Capture(() => speech.Speak("three", SpeechService.MarkVoiceId)).Trim());
    }
}
