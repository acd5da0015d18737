// Stands in for Microsoft.Owin.Builder.AppBuilder: collects middlewares (OwinMiddleware types with
// their arguments, or Func<IOwinContext, Func<Task>, Task> handlers) and builds them, in order,
// into one OWIN AppFunc. A request that no middleware answers ends as 404.
using Owin;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Microsoft.Owin.Builder
{
    public class AppBuilder : IAppBuilder
    {
        private readonly List<(Type type, object[] args)> middlewares = new List<(Type, object[])>();

        public IAppBuilder Use(object middleware, params object[] args)
        {
            switch (middleware)
            {
                case Type type when typeof(OwinMiddleware).IsAssignableFrom(type):
                    middlewares.Add((type, args));
                    return this;
                case Func<IOwinContext, Func<Task>, Task> handler:
                    middlewares.Add((typeof(HandlerMiddleware), new object[] { handler }));
                    return this;
                // The Katana AppBuilder accepts more forms than this stub. A Func<AppFunc,
                // AppFunc>, or a type with an Invoke(IDictionary<string, object>) method that is
                // not an OwinMiddleware, throws here.
                default:
                    throw new ArgumentException("Not a middleware this AppBuilder can use.", nameof(middleware));
            }
        }

        public IAppBuilder New() => new AppBuilder();

        public object Build(Type returnType)
        {
            // Katana's AppBuilder can convert the pipeline to other delegate types through its
            // signature conversions. This stub builds only the AppFunc.
            if (returnType != typeof(Func<IDictionary<string, object>, Task>))
            {
                throw new ArgumentException("Only the OWIN AppFunc can be built.", nameof(returnType));
            }

            return Build();
        }

        public Func<IDictionary<string, object>, Task> Build()
        {
            OwinMiddleware next = new NotFoundMiddleware();
            for (var i = middlewares.Count - 1; i >= 0; i--)
            {
                var (type, args) = middlewares[i];
                next = (OwinMiddleware)Activator.CreateInstance(type, new object[] { next }.Concat(args).ToArray());
            }

            var first = next;
            return environment => first.Invoke(new OwinContext(environment));
        }

        private sealed class HandlerMiddleware : OwinMiddleware
        {
            private readonly Func<IOwinContext, Func<Task>, Task> handler;

            public HandlerMiddleware(OwinMiddleware next, Func<IOwinContext, Func<Task>, Task> handler) : base(next)
            {
                this.handler = handler;
            }

            public override Task Invoke(IOwinContext context) => handler(context, () => Next.Invoke(context));
        }

        private sealed class NotFoundMiddleware : OwinMiddleware
        {
            public NotFoundMiddleware() : base(null)
            {
            }

            public override Task Invoke(IOwinContext context)
            {
                context.Response.StatusCode = 404;
                return Task.CompletedTask;
            }
        }
    }
}
