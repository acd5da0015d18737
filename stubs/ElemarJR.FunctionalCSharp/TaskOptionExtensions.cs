// Stands in for ElemarJR.FunctionalCSharp's extension methods on Task<Option<T>>: MatchAsync and
// MapResult (a function that returns null gives None).
using System;
using System.Threading.Tasks;

namespace ElemarJR.FunctionalCSharp
{
    public static class TaskOptionExtensions
    {
        public static async Task MatchAsync<T>(this Task<Option<T>> task, Func<T, Task> onSome, Func<Task> onNone)
        {
            var option = await task;
            await (option.IsSome ? onSome(option.Value) : onNone());
        }

        public static async Task<Option<R>> MapResult<T, R>(this Task<Option<T>> task, Func<T, R> func)
            => (await task).Map(func);
    }
}
