using System.Diagnostics;
using System.Threading.Tasks;

namespace WeldaNix.Extensions
{
    public static class ProcessExtensions
    {
        /// <summary>
        /// Completes when the process exits. HasExited is checked after Exited is hooked, so a
        /// process that ended before the call also completes the task.
        /// </summary>
        public static Task WaitForExitAsync(this Process process)
        {
            var exited = new TaskCompletionSource<bool>();
            process.EnableRaisingEvents = true;
            process.Exited += (sender, args) => exited.TrySetResult(true);
            if (process.HasExited)
            {
                exited.TrySetResult(true);
            }

            return exited.Task;
        }
    }
}
