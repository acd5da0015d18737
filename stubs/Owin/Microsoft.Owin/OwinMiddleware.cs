// Stands in for Microsoft.Owin's OwinMiddleware: a pipeline step that holds the next one.
using System.Threading.Tasks;

namespace Microsoft.Owin
{
    public abstract class OwinMiddleware
    {
        protected OwinMiddleware(OwinMiddleware next)
        {
            Next = next;
        }

        protected OwinMiddleware Next { get; }

        public abstract Task Invoke(IOwinContext context);
    }
}
