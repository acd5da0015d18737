// Stands in for Nowin's server: serves an OWIN AppFunc over System.Net.HttpListener, one task per
// request. Each request gets an OWIN environment (owin.Request*, owin.Response*); the status and
// headers the app set are sent when it first writes to owin.ResponseBody, or when it returns.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace Nowin
{
    internal sealed class OwinHttpListener : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly Func<IDictionary<string, object>, Task> app;

        public OwinHttpListener(IPAddress address, int port, Func<IDictionary<string, object>, Task> app)
        {
            this.app = app;

            // HttpListener, unlike Nowin, which listens on a plain socket, serves only requests
            // whose Host header matches one of these prefixes. A request that names the server by
            // any other host name is not matched.
            listener.Prefixes.Add("http://" + address + ":" + port + "/");
            // HttpListener matches requests by their Host header, and clients of a loopback server
            // also call it "localhost".
            if (IPAddress.IsLoopback(address))
            {
                listener.Prefixes.Add("http://localhost:" + port + "/");
            }

            listener.Start();
            Task.Run(AcceptAsync);
        }

        private async Task AcceptAsync()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception) when (!listener.IsListening)
                {
                    return;
                }
                catch (HttpListenerException)
                {
                    continue;
                }

                _ = Task.Run(() => HandleAsync(context));
            }
        }

        private async Task HandleAsync(HttpListenerContext context)
        {
            var request = context.Request;
            var response = context.Response;

            var requestHeaders = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
            foreach (var name in request.Headers.AllKeys)
            {
                requestHeaders[name] = request.Headers.GetValues(name);
            }

            // The environment has no owin.RequestProtocol, owin.CallCancelled or owin.Version. The
            // OWIN specification requires a server such as Nowin to supply all three.
            var environment = new Dictionary<string, object>(StringComparer.Ordinal)
            {
                ["owin.RequestMethod"] = request.HttpMethod,
                ["owin.RequestScheme"] = request.Url.Scheme,
                ["owin.RequestPathBase"] = string.Empty,
                ["owin.RequestPath"] = Uri.UnescapeDataString(request.Url.AbsolutePath),
                ["owin.RequestQueryString"] = request.Url.Query.TrimStart('?'),
                ["owin.RequestHeaders"] = requestHeaders,
                ["owin.RequestBody"] = request.InputStream,
                ["owin.ResponseHeaders"] = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase),
            };
            var body = new ResponseStream(response.OutputStream, () => SendHeaders(environment, response));
            environment["owin.ResponseBody"] = body;

            try
            {
                try
                {
                    await app(environment);
                }
                catch (Exception) when (!body.HeadersSent)
                {
                    environment["owin.ResponseStatusCode"] = 500;
                    environment["owin.ResponseHeaders"] = new Dictionary<string, string[]>();
                }

                body.SendHeaders();
                response.Close();
            }
            catch (Exception)
            {
                // The app failed after its response had begun, or the client went away.
                response.Abort();
            }
        }

        private static void SendHeaders(IDictionary<string, object> environment, HttpListenerResponse response)
        {
            response.StatusCode = environment.TryGetValue("owin.ResponseStatusCode", out var status) ? (int)status : 200;

            foreach (var header in (IDictionary<string, string[]>)environment["owin.ResponseHeaders"])
            {
                if (string.Equals(header.Key, "Content-Length", StringComparison.OrdinalIgnoreCase))
                {
                    response.ContentLength64 = long.Parse(header.Value[0]);
                }
                else if (string.Equals(header.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
                {
                    response.ContentType = header.Value[0];
                }
                else
                {
                    foreach (var value in header.Value)
                    {
                        response.AppendHeader(header.Key, value);
                    }
                }
            }
        }

        public void Dispose() => listener.Close();

        /// <summary>
        /// owin.ResponseBody: sends the status and headers before the first byte or flush.
        /// </summary>
        private sealed class ResponseStream : Stream
        {
            private readonly Stream inner;
            private readonly Action sendHeaders;

            public ResponseStream(Stream inner, Action sendHeaders)
            {
                this.inner = inner;
                this.sendHeaders = sendHeaders;
            }

            public bool HeadersSent { get; private set; }

            public void SendHeaders()
            {
                if (!HeadersSent)
                {
                    HeadersSent = true;
                    sendHeaders();
                }
            }

            public override bool CanRead => false;

            public override bool CanSeek => false;

            public override bool CanWrite => true;

            public override long Length => throw new NotSupportedException();

            public override long Position
            {
                get => throw new NotSupportedException();
                set => throw new NotSupportedException();
            }

            public override void Write(byte[] buffer, int offset, int count)
            {
                SendHeaders();
                inner.Write(buffer, offset, count);
            }

            public override Task WriteAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
            {
                SendHeaders();
                return inner.WriteAsync(buffer, offset, count, cancellationToken);
            }

            public override void Flush()
            {
                SendHeaders();
                inner.Flush();
            }

            public override Task FlushAsync(CancellationToken cancellationToken)
            {
                SendHeaders();
                return inner.FlushAsync(cancellationToken);
            }

            public override int Read(byte[] buffer, int offset, int count) => throw new NotSupportedException();

            public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();

            public override void SetLength(long value) => throw new NotSupportedException();
        }
    }
}
