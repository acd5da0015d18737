/*
 * An in-process publish/subscribe hub keyed by message type. Dispatch copies the handler list
 * under the lock and calls the handlers outside it, so a handler may register, unregister or
 * dispatch without deadlocking.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalneLin.Agent.Core.Helpers;

namespace RalneLin.Agent.Core.Infrastructure.Messaging
{
    public interface IMessageDispatcher
    {
        /// <summary>
        /// Disposing the result removes the handler.
        /// </summary>
        IDisposable Register<T>(Action<T> handler);

        /// <summary>
        /// Calls every handler of T on the caller's thread.
        /// </summary>
        void Dispatch<T>(T message);
    }

    public class MessageDispatcher : IMessageDispatcher
    {
        private readonly Dictionary<Type, List<Delegate>> handlers = new Dictionary<Type, List<Delegate>>();

        public IDisposable Register<T>(Action<T> handler)
        {
            lock (handlers)
            {
                if (!handlers.TryGetValue(typeof(T), out var list))
                {
                    handlers[typeof(T)] = list = new List<Delegate>();
                }
                list.Add(handler);
            }

            return new Disposable(() =>
            {
                lock (handlers)
                {
                    // The list always exists here because Register created it; disposing twice
                    // simply removes nothing, and a duplicate delegate loses one copy per dispose.
                    handlers[typeof(T)].Remove(handler);
                }
            });
        }

        public void Dispatch<T>(T message)
        {
            Action<T>[] toCall;
            lock (handlers)
            {
                // The cast holds because only Action<T> is stored under typeof(T); an unregistered
                // type yields an empty array, so dispatching it does nothing.
                toCall = handlers.TryGetValue(typeof(T), out var list) ? list.Cast<Action<T>>().ToArray() : new Action<T>[0];
            }

            foreach (var handler in toCall)
            {
                // A throwing handler skips the remaining handlers and reaches Dispatch's caller.
                handler(message);
            }
        }
    }
}
