// Stands in for Nowin's ServerBuilder: configures and starts an HTTP server for an OWIN AppFunc.
// The server itself is System.Net.HttpListener (see OwinHttpListener.cs).
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;

namespace Nowin
{
    public class ServerBuilder
    {
        private IPAddress address;
        private int port;
        private Func<IDictionary<string, object>, Task> app;

        public static ServerBuilder New() => new ServerBuilder();

        public ServerBuilder SetPort(int port)
        {
            this.port = port;
            return this;
        }

        public ServerBuilder SetAddress(IPAddress address)
        {
            this.address = address;
            return this;
        }

        public ServerBuilder SetOwinApp(Func<IDictionary<string, object>, Task> app)
        {
            this.app = app;
            return this;
        }

        /// <summary>Starts listening; disposing the result stops the server.</summary>
        public IDisposable Start()
            => new OwinHttpListener(address, port, app ?? throw new InvalidOperationException("No OWIN app was set."));
    }
}
