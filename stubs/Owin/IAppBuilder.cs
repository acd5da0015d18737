// Stands in for Owin's IAppBuilder (the Owin package): the pipeline a Startup configures.
using System;

namespace Owin
{
    public interface IAppBuilder
    {
        /// <summary>
        /// Adds a middleware: an OwinMiddleware type, constructed with the next middleware and then
        /// <paramref name="args"/>, or a Func&lt;IOwinContext, Func&lt;Task&gt;, Task&gt; that is
        /// given the context and a call of the next middleware.
        /// </summary>
        IAppBuilder Use(object middleware, params object[] args);

        /// <summary>A new, empty pipeline for a branch.</summary>
        IAppBuilder New();

        /// <summary>Builds the pipeline as the AppFunc, Func&lt;IDictionary&lt;string, object&gt;, Task&gt;.</summary>
        object Build(Type returnType);
    }
}
