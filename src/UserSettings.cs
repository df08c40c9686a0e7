/*
 * Holds the user's preferences and stores them as indented JSON in SayTheTime\settings.json under
 * the roaming application data folder. Load falls back to defaults, and Save overwrites the file.
 */
using System.Text.Json;

namespace SayTheTime;

internal sealed class UserSettings
{
    public int IntervalMinutes { get; set; } = 30;
    public string VoiceId { get; set; } = "";
    public bool SpeakAtStartup { get; set; }
    public bool StartWithWindows { get; set; } = true;
    public bool ChimeEnabled { get; set; } = true;
    public bool PreferMicrosoftMark { get; set; } = true;
    public bool DoNotDisturbEnabled { get; set; } = true;
    /// <summary>
    /// Quiet-hours bounds are minutes after midnight: 22 * 60 = 1320 is 22:00 and 8 * 60 = 480 is
    /// 08:00.
    /// </summary>
    public int DoNotDisturbStartMinute { get; set; } = 22 * 60;
    public int DoNotDisturbEndMinute { get; set; } = 8 * 60;

    private static string FilePath => Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
        "SayTheTime",
        "settings.json");

    public static UserSettings Load()
    {
        try
        {
            if (File.Exists(FilePath))
            {
                // A missing file, a file holding JSON null, or any read or parse error all give
                // defaults, and properties absent from the file keep their initial values.
                return JsonSerializer.Deserialize<UserSettings>(File.ReadAllText(FilePath)) ?? new UserSettings();
            }
        }
        catch
        {
            // Damaged preferences should not prevent the app from starting.
        }
        return new UserSettings();
    }

    public void Save()
    {
        // The folder is created first so the write can succeed, and write errors pass to the
        // caller.
        Directory.CreateDirectory(Path.GetDirectoryName(FilePath)!);
        File.WriteAllText(FilePath, JsonSerializer.Serialize(this, new JsonSerializerOptions { WriteIndented = true }));
    }
}
