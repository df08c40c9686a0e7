/*
 * Turns sign-in startup on or off and reports the result. It chooses the mechanism by whether the
 * process has package identity. Packaged runs use the StartupTask named by TaskId, and other runs
 * write or remove a value under the current user's Run key.
 */
using Microsoft.Win32;
using Windows.ApplicationModel;

namespace SayTheTime;

internal static class StartupRegistration
{
    private const string TaskId = "SayTheTimeStartup";
    private const string RunKeyPath = @"Software\Microsoft\Windows\CurrentVersion\Run";

    /// <summary>
    /// Registers Say the Time for Windows sign-in. Microsoft Store packages use
    /// StartupTask.
    /// Portable builds fall back to the standard user-level Windows Run-key startup item.
    /// </summary>
    public static async Task<bool> SetEnabledAsync(bool enabled)
    {
        if (IsPackaged())
        {
            var task = await StartupTask.GetAsync(TaskId);
            if (enabled)
            {
                var state = await task.RequestEnableAsync();
                // Only the two enabled states count as success, so any other state the request
                // returns yields false.
                return state is StartupTaskState.Enabled or StartupTaskState.EnabledByPolicy;
            }
            if (task.State is StartupTaskState.Enabled or StartupTaskState.EnabledByPolicy)
            {
                task.Disable();
            }
            // Reports the state after the attempt, so true means the task is still enabled.
            return task.State is StartupTaskState.Enabled or StartupTaskState.EnabledByPolicy;
        }

        using var runKey = Registry.CurrentUser.OpenSubKey(RunKeyPath, true) ?? Registry.CurrentUser.CreateSubKey(RunKeyPath);
        if (enabled)
        {
            if (!string.IsNullOrWhiteSpace(Environment.ProcessPath))
            {
                // The path is quoted so spaces in it survive, and the command adds --tray.
                runKey.SetValue("SayTheTime", $"\"{Environment.ProcessPath}\" --tray");
            }
        }
        else
        {
            runKey.DeleteValue("SayTheTime", throwOnMissingValue: false);
        }
        return enabled;
    }

    private static bool IsPackaged()
    {
        try
        {
            // Package.Current throws when there is no package identity, so either caught exception
            // means an unpackaged run.
            return Package.Current is not null;
        }
        catch (InvalidOperationException)
        {
            return false;
        }
        catch (System.Runtime.InteropServices.COMException)
        {
            return false;
        }
    }
}
