/*
 * Stand-in for the Windows Runtime's Windows.ApplicationModel, which Mono cannot load. It holds only
 * what StartupRegistration calls. Package.Current throws InvalidOperationException, as Windows does
 * for a process without package identity, so the Run-key branch runs; StartupTask keeps its state
 * in memory.
 */
namespace Windows.ApplicationModel;

internal sealed class Package
{
    public static Package Current => throw new InvalidOperationException("The process has no package identity.");
}

internal enum StartupTaskState
{
    Disabled,
    DisabledByUser,
    Enabled,
    DisabledByPolicy,
    EnabledByPolicy
}

internal sealed class StartupTask
{
    private static readonly Dictionary<string, StartupTask> Tasks = new Dictionary<string, StartupTask>();

    public StartupTaskState State { get; private set; }

    public static Task<StartupTask> GetAsync(string taskId) =>
        Task.FromResult(Tasks.TryGetValue(taskId, out var task) ? task : Tasks[taskId] = new StartupTask());

    public Task<StartupTaskState> RequestEnableAsync()
    {
        State = StartupTaskState.Enabled;
        return Task.FromResult(State);
    }

    public void Disable() => State = StartupTaskState.Disabled;
}
