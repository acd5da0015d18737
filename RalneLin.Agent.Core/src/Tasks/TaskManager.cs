/*
 * Runs a fixed list of registered tasks from a one-shot System.Timers timer. The first tick comes
 * 10 seconds after construction. Each tick starts every registration whose CanExecute is true.
 * Unless disposed, the tick then re-arms the timer for 60 seconds.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using Microsoft.Extensions.Logging;

namespace RalneLin.Agent.Core.Tasks
{
    public class TaskManager : IDisposable
    {
        private readonly ILogger<TaskManager> logger;
        private readonly Timer _timer;
        private readonly ReadOnlyCollection<TaskRegistration> _tasks;
        private bool disposed;

        public TaskManager(ILogger<TaskManager> logger, PingTask ping, CheckAdvertisementFileTask checkAdvertisementFileTask)
        {
            var pingInterval = TimeSpan.FromMinutes(10);
            var checkAdFileInterval = TimeSpan.FromMinutes(60);

            var tasks = new[]
            {
                new TaskRegistration(ping, pingInterval, false),
                new TaskRegistration(checkAdvertisementFileTask, checkAdFileInterval, false)
            };
            _tasks = new ReadOnlyCollection<TaskRegistration>(tasks);

            // AutoReset false makes the timer fire once; it only fires again when OnTimerElapsed
            // calls Start.
            _timer = new Timer(10000)
            {
                AutoReset = false,
            };
            _timer.Elapsed += OnTimerElapsed;
            _timer.Start();
            this.logger = logger;
        }

        /// <summary>
        /// Execute scheduled tasks.
        /// </summary>
        private void OnTimerElapsed(object sender, ElapsedEventArgs e)
        {
            var tasks = _tasks.Where(x => x.CanExecute).Select(x => x.TryExecuteAsync()).ToList();
            var taskCount = tasks.Count;

            using (logger.BeginScope("Running tasks {SignalTime}", e.SignalTime))
            {
                logger.LogInformation("Running {taskCount} tasks at {SignalTime}", taskCount, e.SignalTime);
                // Completion is logged from an un-awaited continuation, so the handler returns
                // while tasks may still run; the next 60-second wait counts from this tick, not
                // from when the tasks finish.
                Task.WhenAll(tasks).ContinueWith(_ => logger.LogInformation("Finished executing {Count} tasks", taskCount));
            }

            // Once Dispose has set the flag, the timer is not restarted and scheduling ends.
            if (disposed)
            {
                return;
            }

            _timer.Interval = 60000;
            _timer.Start();
        }

        public void Dispose()
        {
            _timer.Stop();
            _timer.Dispose();
            _timer.Elapsed -= OnTimerElapsed;
            disposed = true;
            GC.SuppressFinalize(this);
        }

        ~TaskManager()
        {
            Dispose();
        }
    }
}
