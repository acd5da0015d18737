/*
 * Pairs a TaskBase with a minimum interval between runs. TryExecuteAsync runs the task only when
 * it is not already executing and the interval has passed since the last run finished.
 */
using System;
using System.Threading.Tasks;

namespace RalneLin.Agent.Core.Tasks
{
    public class TaskRegistration
    {
        private readonly TaskBase _task;

        private readonly bool _retryAsapOnfail;

        /// <summary>
        /// Starts at DateTime.MinValue, so the first TryExecuteAsync call always passes the
        /// interval check.
        /// </summary>
        private DateTime _lastExecution;

        public TaskRegistration(TaskBase task, TimeSpan interval, bool retryAsapOnfail = false)
        {
            Interval = interval;
            _retryAsapOnfail = retryAsapOnfail;
            _task = task;
        }

        public TimeSpan Interval { get; }

        public bool Executing => _task.Executing;

        public string TaskName => _task.TaskName;

        public async Task TryExecuteAsync()
        {
            if (CanExecute)
            {
                await _task.TryExecuteAsync();
                // Recorded after the run ends, including a failed run, because TaskBase swallows
                // errors. The interval is therefore counted from the finish. With a 5-minute
                // interval and a run ending at 10:00, the next run may start at 10:05.
                UpdateLastExecution();
            }
        }

        public bool CanExecute => !Executing && HasPassedTheIntervalSinceLastExecution();

        private bool HasPassedTheIntervalSinceLastExecution()
        {
            // Uses local DateTime.Now for both the stored time and the comparison.
            return _lastExecution.Add(Interval) <= DateTime.Now;
        }

        private void UpdateLastExecution()
        {
            _lastExecution = DateTime.Now;
        }
    }
}
