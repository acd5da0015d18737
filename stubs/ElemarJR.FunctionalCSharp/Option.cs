// Stands in for ElemarJR.FunctionalCSharp's Option<T> and its static Option class (Option.Of,
// Option.None). Null is None everywhere: the implicit conversion from T, Option.Of, Map and Select.
using System;

namespace ElemarJR.FunctionalCSharp
{
    /// <summary>
    /// The value returned by <see cref="Option.None"/>; it converts to an empty Option of any type.
    /// </summary>
    public struct NoneType
    {
    }

    public static class Option
    {
        public static NoneType None => default(NoneType);

        public static Option<T> Of<T>(T value) => value;
    }

    public struct Option<T>
    {
        private readonly T value;

        private Option(T value)
        {
            this.value = value;
            IsSome = value != null;
        }

        public static Option<T> None => default(Option<T>);

        public bool IsSome { get; }

        public bool IsNone => !IsSome;

        public T Value => IsSome ? value : throw new InvalidOperationException("The option has no value.");

        public static implicit operator Option<T>(T value) => new Option<T>(value);

        public static implicit operator Option<T>(NoneType none) => None;

        public Option<R> Map<R>(Func<T, R> func) => IsSome ? func(value) : Option<R>.None;

        public Option<R> Select<R>(Func<T, R> func) => Map(func);

        public Option<R> Bind<R>(Func<T, Option<R>> func) => IsSome ? func(value) : Option<R>.None;

        public T GetOrElse(T defaultValue) => IsSome ? value : defaultValue;

        public T GetOrElse(Func<T> defaultValue) => IsSome ? value : defaultValue();

        public Option<T> IfNone(Action action)
        {
            if (IsNone)
            {
                action();
            }

            return this;
        }

        public R Match<R>(Func<T, R> onSome, Func<R> onNone) => IsSome ? onSome(value) : onNone();

        public void Match(Action<T> onSome)
        {
            if (IsSome)
            {
                onSome(value);
            }
        }

        public void Match(Action<T> onSome, Action onNone)
        {
            if (IsSome)
            {
                onSome(value);
            }
            else
            {
                onNone();
            }
        }
    }
}
