// Stands in for ElemarJR.FunctionalCSharp's Try<TFailure, TSuccess>: a failure (an exception,
// held, not thrown) or a success value.
using System;

namespace ElemarJR.FunctionalCSharp
{
    public sealed class Try<TFailure, TSuccess> where TFailure : Exception
    {
        private readonly bool isSuccess;
        private readonly TFailure failure;
        private readonly TSuccess success;

        public Try(TFailure failure)
            : this(false, failure ?? throw new ArgumentNullException(nameof(failure)), default(TSuccess))
        {
        }

        private Try(bool isSuccess, TFailure failure, TSuccess success)
        {
            this.isSuccess = isSuccess;
            this.failure = failure;
            this.success = success;
        }

        public static implicit operator Try<TFailure, TSuccess>(TSuccess success)
            => new Try<TFailure, TSuccess>(true, null, success);

        public Try<TFailure, R> Map<R>(Func<TSuccess, R> func)
            => isSuccess ? func(success) : new Try<TFailure, R>(failure);

        public R Match<R>(Func<TFailure, R> onFailure, Func<TSuccess, R> onSuccess)
            => isSuccess ? onSuccess(success) : onFailure(failure);

        public TSuccess GetSuccessOrThrow() => isSuccess ? success : throw failure;
    }
}
