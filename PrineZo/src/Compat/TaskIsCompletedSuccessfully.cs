namespace System;

// net48 has no Task.IsCompletedSuccessfully (it came with .NET Core 2.0).
internal static class TaskIsCompletedSuccessfullyCompat
{
    extension(System.Threading.Tasks.Task task)
    {
        public bool IsCompletedSuccessfully => task.Status == System.Threading.Tasks.TaskStatus.RanToCompletion;
    }
}
