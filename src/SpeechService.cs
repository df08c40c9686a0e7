/*
 * Lists installed speech voices and speaks text through one SAPI voice object that is created on
 * first use and kept in _voice. GetVoices and Speak both get that object from GetVoice, walk its
 * voice tokens by index and release each enumerated COM object in finally blocks. Speak sends ids
 * under the Speech_OneCore registry path to SetOneCoreVoice, and Dispose releases the shared
 * voice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using Microsoft.VisualBasic;
using Microsoft.Win32;

namespace SayTheTime;

// Mark's voice token is stored outside the legacy SAPI voice list.
internal sealed class SpeechService : IDisposable
{
    public const string MarkVoiceId = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Speech_OneCore\Voices\Tokens\MSTTS_V110_enUS_MarkM";

    private object _voice;

    public IReadOnlyList<VoiceChoice> GetVoices()
    {
        var result = new List<VoiceChoice>();
        object voices = null;
        try
        {
            dynamic voice = GetVoice();
            voices = voice.GetVoices();
            dynamic list = voices;
            for (var i = 0; i < (int)list.Count; i++)
            {
                // Each token is released even when reading its id or description throws.
                object item = list.Item(i);
                try
                {
                    dynamic token = item;
                    result.Add(new VoiceChoice((string)token.Id, (string)token.GetDescription(0)));
                }
                finally { Release(item); }
            }
        }
        finally { Release(voices); }

        // This runs after the legacy list is built, so the duplicate check sees every id already
        // collected.
        AddOneCoreMark(result);
        return result;
    }

    private static void AddOneCoreMark(List<VoiceChoice> result)
    {
        // A SecurityException from opening the key is swallowed, so GetVoices still returns the
        // legacy voices.
        try
        {
            using var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Speech_OneCore\Voices\Tokens\MSTTS_V110_enUS_MarkM");
            if (key is null) return;
            // The comparison ignores case, so a legacy entry for the same token path in any casing
            // keeps Mark from appearing twice.
            if (result.Any(v => string.Equals(v.Id, MarkVoiceId, StringComparison.OrdinalIgnoreCase))) return;
            result.Add(new VoiceChoice(MarkVoiceId, "Microsoft Mark"));
        }
        catch (SecurityException) { }
    }

    public void Speak(string text, string voiceId = null)
    {
        dynamic voice = GetVoice();
        // A null or blank id skips selection and speaks with the voice the shared object already
        // holds, which may have been set by an earlier call.
        if (!string.IsNullOrWhiteSpace(voiceId))
        {
            // OneCore tokens are not in the legacy list that the loop below searches, so they are
            // bound by id.
            if (voiceId.StartsWith(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Speech_OneCore\", StringComparison.OrdinalIgnoreCase) ||
                voiceId.StartsWith(@"HKEY_CURRENT_USER\SOFTWARE\Microsoft\Speech_OneCore\", StringComparison.OrdinalIgnoreCase))
            {
                SetOneCoreVoice(voice, voiceId);
                voice.Speak(text, 3);
                return;
            }

            object voices = null;
            object selected = null;
            try
            {
                voices = voice.GetVoices();
                dynamic list = voices;
                for (var i = 0; i < (int)list.Count; i++)
                {
                    selected = list.Item(i);
                    dynamic candidate = selected;
                    if (string.Equals((string)candidate.Id, voiceId, StringComparison.OrdinalIgnoreCase))
                    {
                        voice.Voice = selected;
                        break;
                    }
                    // Clearing selected means the finally block releases only the matched token,
                    // or nothing. An id with no match leaves the current voice in place.
                    Release(selected);
                    selected = null;
                }
            }
            finally
            {
                Release(selected);
                Release(voices);
            }
        }

        voice.Speak(text, 3);
    }

    private static void SetOneCoreVoice(dynamic voice, string id)
    {
        object token = null;
        try
        {
            token = Interaction.CreateObject("SAPI.SpObjectToken")
                    ?? throw new InvalidOperationException("Could not open the Microsoft Mark voice token.");
            dynamic tokenObject = token;
            tokenObject.SetId(id);
            voice.Voice = token;
        }
        finally { Release(token); }
    }

    private object GetVoice()
    {
        // The cached instance is returned, so a voice chosen by Speak stays set across calls.
        if (_voice is not null) return _voice;
        _voice = Interaction.CreateObject("SAPI.SpVoice")
                 ?? throw new InvalidOperationException("Could not start the Windows speech engine.");
        return _voice;
    }

    private static void Release(object value)
    {
        if (value is not null && Marshal.IsComObject(value)) Marshal.ReleaseComObject(value);
    }

    public void Dispose()
    {
        // Clearing the field lets GetVoice create a new voice if the service is used after
        // Dispose.
        Release(_voice);
        _voice = null;
    }
}
