// Stand-in for the SDK's HTTP request queue (Ripple.Operation): a Request does a real GET or form POST on a worker
// thread and saves the body to a response file; the Queue runs entries and calls their progress and completion
// callbacks on the engine's frame loop (from a hidden MonoBehaviour's Update).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using UnityEngine;

namespace Ripple.Operation
{
    /// <summary>One shared instance of T, made on first use.</summary>
    public class Single<T> where T : class, new()
    {
        static T inst;
        public static T instance() { return inst ?? (inst = new T()); }
    }

    /// <summary>A piece of work the Queue runs; callbacks get the entry itself.</summary>
    public abstract class Entry
    {
        public List<Action<Entry>> OnComplete { get; } = new List<Action<Entry>>();
        public List<Action<Entry, float>> OnProgress { get; } = new List<Action<Entry, float>>();
        public Exception error { get; protected set; }
        /// <summary>True until the entry has completed or been cancelled.</summary>
        public bool live { get; private set; } = true;

        protected volatile bool done, cancelled;
        protected volatile float progress;
        float reported = -1f;

        internal abstract void Begin();

        /// <summary>Stops the entry; no callback runs after this.</summary>
        public virtual void Cancel() { cancelled = true; live = false; }

        /// <summary>Runs the callbacks due this frame; true when the entry is finished.</summary>
        internal bool Poll()
        {
            if (cancelled) return true;
            bool finished = done;
            float p = progress;
            if (p != reported) { reported = p; foreach (var a in OnProgress.ToArray()) a(this, p); }
            if (!finished) return false;
            live = false;
            foreach (var a in OnComplete.ToArray()) a(this);
            return true;
        }
    }

    /// <summary>
    /// An HTTP request. With parameters, a POST sends them as a form and a GET as the query string.
    /// On success responseFile holds the body; otherwise error says why (HTTP status, timeout, network).
    /// </summary>
    public class Request : Entry
    {
        readonly string url, method;
        readonly Hashtable param;
        readonly bool isPost;
        volatile HttpWebRequest web;

        public TimeSpan Timeout { get; set; } = new TimeSpan(0, 0, 60);
        public string responseFile { get; private set; }

        public Request(string url) : this(url, null, false, "GET") { }

        public Request(string url, Hashtable param, bool isPost, string method)
        {
            this.url = url; this.param = param; this.isPost = isPost; this.method = method;
        }

        internal override void Begin() { new Thread(Run) { IsBackground = true }.Start(); }

        public override void Cancel()
        {
            base.Cancel();
            var w = web;
            if (w != null) w.Abort();
        }

        void Run()
        {
            string file = Path.GetTempFileName();
            try
            {
                string form = param == null ? "" : string.Join("&", param.Keys.Cast<object>().Select(k =>
                    Uri.EscapeDataString(k.ToString()) + "=" + Uri.EscapeDataString(Convert.ToString(param[k]) ?? "")));
                string target = isPost || form.Length == 0 ? url : url + (url.Contains("?") ? "&" : "?") + form;
                var w = (HttpWebRequest)WebRequest.Create(target);
                web = w;
                w.Method = string.IsNullOrEmpty(method) ? (isPost ? "POST" : "GET") : method;
                w.Timeout = w.ReadWriteTimeout = (int)Timeout.TotalMilliseconds;
                DateTime end = DateTime.Now + Timeout;
                if (cancelled) throw new OperationCanceledException();
                if (isPost)
                {
                    byte[] body = Encoding.UTF8.GetBytes(form);
                    w.ContentType = "application/x-www-form-urlencoded";
                    using (var s = w.GetRequestStream()) s.Write(body, 0, body.Length);
                }
                using (var resp = w.GetResponse())
                using (var s = resp.GetResponseStream())
                using (var f = File.Create(file))
                {
                    long size = resp.ContentLength, got = 0;
                    var buf = new byte[65536];
                    for (int n; (n = s.Read(buf, 0, buf.Length)) > 0;)
                    {
                        if (cancelled) throw new OperationCanceledException();
                        if (DateTime.Now > end) throw new TimeoutException("request timed out: " + url);
                        f.Write(buf, 0, n);
                        got += n;
                        if (size > 0) progress = (float)got / size;
                    }
                }
                progress = 1f;
                responseFile = file;
            }
            catch (Exception e)
            {
                error = e;
                File.Delete(file);
            }
            done = true;
        }
    }

    /// <summary>
    /// Runs entries: Add(entry) waits in line and runs one at a time, Add(entry, false) starts at once.
    /// </summary>
    public class Queue
    {
        readonly List<Entry> line = new List<Entry>();
        readonly List<Entry> running = new List<Entry>();
        Entry current;
        QueueDriver driver;

        public void Add(Entry entry, bool inLine = true)
        {
            if (driver == null)
            {
                var go = new GameObject("Ripple.Operation.Queue");
                go.hideFlags = HideFlags.HideAndDontSave;
                UnityEngine.Object.DontDestroyOnLoad(go);
                driver = go.AddComponent<QueueDriver>();
                driver.queue = this;
            }
            if (inLine) line.Add(entry);
            else { running.Add(entry); entry.Begin(); }
        }

        internal void Tick()
        {
            if (current == null && line.Count > 0) { current = line[0]; line.RemoveAt(0); current.Begin(); }
            if (current != null && Poll(current)) current = null;
            foreach (var e in running.ToArray()) if (Poll(e)) running.Remove(e);
        }

        static bool Poll(Entry e)
        {
            try { return e.Poll(); }
            catch (Exception ex) { Debug.LogError(ex.ToString()); return true; }
        }
    }

    /// <summary>Drives the Queue once a frame.</summary>
    internal sealed class QueueDriver : MonoBehaviour
    {
        internal Queue queue;
        void Update() { queue.Tick(); }
    }
}
