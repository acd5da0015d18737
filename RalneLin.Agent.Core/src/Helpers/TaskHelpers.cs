/*
 * Small shared helpers: a completed-task shortcut, a timeout wrapper that hands the callee a
 * cancellation token, a do-nothing delegate target, and a dictionary-to-tuple enumerator.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace RalneLin.Agent.Core.Helpers
{
    public static class TaskHelpers
    {
        public static Task CompletedTask => Task.CompletedTask;

        /// <summary>
        /// Runs the function with a token that is cancelled once the timeout has passed.
        /// </summary>
        public static async Task<T> WithTimeout<T>(TimeSpan timeout, Func<CancellationToken, Task<T>> function)
        {
            // The source cancels its token once the timeout passes, but only the function can stop
            // on it; nothing here abandons an await that ignores the token.
            using (var cts = new CancellationTokenSource(timeout))
            {
                return await function(cts.Token);
            }
        }
    }

    public static class DelegateHelpers
    {
        public static void Noop()
        {
        }
    }

    public static class DictionaryExtensions
    {
        public static IEnumerable<(TKey, TValue)> GetValues<TKey, TValue>(this IDictionary<TKey, TValue> dictionary)
        {
            foreach (var pair in dictionary)
            {
                yield return (pair.Key, pair.Value);
            }
        }
    }
}
