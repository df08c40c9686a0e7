/*
 * One installed voice as SpeechService.GetVoices lists it: the token id that Speak selects by and
 * the description that a list shows.
 */
namespace SayTheTime;

internal sealed record VoiceChoice(string Id, string Description)
{
    public override string ToString() => Description;
}
