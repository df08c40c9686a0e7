/*
 * Stand-in for the Windows Speech API (SAPI) COM objects, which Mono cannot create. SpeechService
 * makes them through Interaction.CreateObject by their ProgIds, and they hold only the members it
 * calls. The voices are the tokens registered under HKLM\SOFTWARE\Microsoft\Speech\Voices\Tokens,
 * as on Windows, each described by its key's default value, and Speak writes one line to standard
 * output, the voice's description and the text, where Windows would speak.
 */
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace SpeechLib;

[ProgId("SAPI.SpVoice")]
internal sealed class SpVoice
{
    private const string TokensPath = @"SOFTWARE\Microsoft\Speech\Voices\Tokens";

    public object? Voice { get; set; }

    public SpObjectTokens GetVoices()
    {
        using var key = Registry.LocalMachine.OpenSubKey(TokensPath);
        var tokens = new List<SpObjectToken>();
        foreach (var name in key?.GetSubKeyNames() ?? Array.Empty<string>())
        {
            var token = new SpObjectToken();
            token.SetId($@"HKEY_LOCAL_MACHINE\{TokensPath}\{name}");
            tokens.Add(token);
        }
        return new SpObjectTokens(tokens);
    }

    public void Speak(string text, int flags)
    {
        // With no voice chosen the first registered voice speaks; with none registered this throws.
        var voice = (SpObjectToken)(Voice ?? GetVoices().Item(0));
        Console.WriteLine($"{voice.GetDescription(0)}: {text}");
    }
}

internal sealed class SpObjectTokens
{
    private readonly List<SpObjectToken> tokens;

    public SpObjectTokens(List<SpObjectToken> tokens) => this.tokens = tokens;

    public int Count => tokens.Count;

    public SpObjectToken Item(int index) => tokens[index];
}

[ProgId("SAPI.SpObjectToken")]
internal sealed class SpObjectToken
{
    private string description = "";

    public string Id { get; private set; } = "";

    public string GetDescription(int locale) => description;

    public void SetId(string id)
    {
        var hive = id.StartsWith(@"HKEY_CURRENT_USER\", StringComparison.OrdinalIgnoreCase) ? Registry.CurrentUser : Registry.LocalMachine;
        using var key = hive.OpenSubKey(id.Substring(id.IndexOf('\\') + 1))
                        ?? throw new ArgumentException($"No voice token is registered as {id}.");
        Id = id;
        description = key.GetValue("") as string ?? "";
    }
}
