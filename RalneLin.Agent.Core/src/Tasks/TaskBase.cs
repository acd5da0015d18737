/*
 * Wraps a unit of background work so a run is logged, never throws to its caller, and exposes
 * whether it is running. Subclasses put the work in ExecuteAsync, and callers such as
 * TaskRegistration invoke TryExecuteAsync.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;

namespace RalneLin.Agent.Core.Tasks
{
    public abstract class TaskBase
    {
        protected readonly ILogger Logger;

        public string TaskName { get; }

        protected TaskBase(ILogger logger, string taskName)
        {
            TaskName = taskName;
            Logger = logger;
        }

        /// <summary>
        /// True only while ExecuteAsync is awaited. It is reset in finally, so it also clears after
        /// a failure.
        /// </summary>
        public bool Executing { get; private set; }

        public async Task TryExecuteAsync()
        {
            using (Logger.BeginScope("Executing {TaskName}", TaskName))
            {
                try
                {
                    Logger.LogInformation("Starting task {TaskName}", TaskName);
                    Executing = true;
                    await ExecuteAsync();
                    Logger.LogInformation("Finished task {TaskName}", TaskName);
                }
                catch (Exception e)
                {
                    Logger.LogError(13, e, "Error running task {TaskName}", TaskName);
                }
                finally
                {
                    Executing = false;
                }
            }
        }

        protected abstract Task ExecuteAsync();
    }
}
