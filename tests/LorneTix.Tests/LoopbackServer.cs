/*
 * Serves HTTP on a free loopback port, so a test can see what a client sends and script the
 * replies. The constructor picks the port, starts the listener and launches a loop that takes one
 * request at a time. The loop records each request in Requests, then replies with the next status
 * and body queued by Answer, or with 404 and an empty body when none is queued. Dispose closes the
 * listener, which ends the loop.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace LorneTix.Tests
{
    /// <summary>
    /// An HTTP listener on a free loopback port that records each request and answers with the
    /// status and body the test queued.
    /// </summary>
    public sealed class LoopbackServer : IDisposable
    {
        public record Request(string Method, string Path, string Body, string Authorization, string Query);

        private readonly HttpListener _listener = new HttpListener();
        private readonly ConcurrentQueue<(int Status, string Body)> _answers = new ConcurrentQueue<(int, string)>();

        public ConcurrentQueue<Request> Requests { get; } = new ConcurrentQueue<Request>();
        public string Url { get; }

        public LoopbackServer()
        {
            // Binding to port 0 lets the system choose a free port, and the probe is stopped at
            // once so the listener can take that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = $"http://127.0.0.1:{port}/";
            _listener.Prefixes.Add(Url);
            _listener.Start();
            Task.Run(ServeAsync);
        }

        public void Answer(int status, string body) => _answers.Enqueue((status, body));

        private async Task ServeAsync()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                // Once Dispose closes the listener, the pending wait throws and the loop returns
                // instead of faulting.
                try { context = await _listener.GetContextAsync(); }
                catch (Exception) { return; }
                using (var reader = new StreamReader(context.Request.InputStream))
                {
                    // The request is recorded before any reply is written, so a client that
                    // already has its response will find its request queued.
                    Requests.Enqueue(new Request(context.Request.HttpMethod, context.Request.Url.AbsolutePath,
                        await reader.ReadToEndAsync(), context.Request.Headers["Authorization"], Uri.UnescapeDataString(context.Request.Url.Query)));
                }
                var (status, body) = _answers.TryDequeue(out var answer) ? answer : (404, "");
                var bytes = Encoding.UTF8.GetBytes(body);
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json";
                await context.Response.OutputStream.WriteAsync(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        public void Dispose() => _listener.Close();
    }
}
