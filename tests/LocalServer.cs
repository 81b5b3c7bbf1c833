/*
 * Runs a real HTTP server on a free loopback port so tests can check what a client sent and
 * control what it gets back. The constructor starts a background thread that loops in Serve,
 * recording each request in Hits before looking up its answer. Answers are chosen by path without
 * the query, and unknown paths get 404 with an empty body. Route and Count lock the same
 * collections the serving thread uses, and Dispose ends that thread by closing the listener.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Tests
{
    /// <summary>
    /// A small HTTP server on 127.0.0.1 for the tests: each path answers with a status and body,
    /// and every request (method, path with query, form body) is recorded.
    /// </summary>
    public class LocalServer : IDisposable
    {
        public class Hit { public string Method, PathAndQuery, Body; }

        readonly HttpListener listener = new HttpListener();
        readonly Dictionary<string, Func<Hit, Tuple<int, byte[]>>> routes = new Dictionary<string, Func<Hit, Tuple<int, byte[]>>>();
        public readonly List<Hit> Hits = new List<Hit>();
        public readonly string Url;

        public LocalServer()
        {
            // Port 0 lets the OS pick a free port; the probe is stopped so that HttpListener can
            // bind the same port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(Url);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        /// <summary>Answers requests whose path (without query) is path.</summary>
        public void Route(string path, Func<Hit, Tuple<int, byte[]>> answer) { lock (routes) routes[path] = answer; }
        public void Route(string path, byte[] body) { Route(path, h => Tuple.Create(200, body)); }
        public void Route(string path, string body) { Route(path, System.Text.Encoding.UTF8.GetBytes(body)); }

        /// <summary>
        /// Only the part before '?' is compared, so "/a?x=1" counts as a hit on "/a".
        /// </summary>
        public int Count(string path) { lock (Hits) return Hits.FindAll(h => h.PathAndQuery.Split('?')[0] == path).Count; }

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                // Dispose closes the listener, which makes GetContext throw; the thread then
                // returns.
                try { ctx = listener.GetContext(); } catch { return; }
                var hit = new Hit { Method = ctx.Request.HttpMethod, PathAndQuery = ctx.Request.Url.PathAndQuery };
                // The body is read before routing so the answer function can see it in the Hit.
                using (var r = new StreamReader(ctx.Request.InputStream)) hit.Body = r.ReadToEnd();
                lock (Hits) Hits.Add(hit);
                Func<Hit, Tuple<int, byte[]>> answer;
                // AbsolutePath leaves out the query, matching how Count compares paths.
                lock (routes) routes.TryGetValue(ctx.Request.Url.AbsolutePath, out answer);
                var result = answer != null ? answer(hit) : Tuple.Create(404, new byte[0]);
                // If the client has already gone, writing fails; the error is dropped so the loop
                // keeps serving.
                try
                {
                    ctx.Response.StatusCode = result.Item1;
                    ctx.Response.ContentLength64 = result.Item2.Length;
                    ctx.Response.OutputStream.Write(result.Item2, 0, result.Item2.Length);
                    ctx.Response.Close();
                }
                catch { }
            }
        }

        public void Dispose() { listener.Close(); }
    }
}
