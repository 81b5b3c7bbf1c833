// Stand-in for the Unity engine: the host-facing frame loop, frame clock, coroutines and WWW.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace UnityEngine
{
    public static class EngineHost
    {
        public const float FrameTime = 1f / 30f;
        internal static int frame;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> pending = new List<Object>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();

        static List<MonoBehaviour> Live() { return objects.ToArray().SelectMany(g => g.comps.ToArray()).OfType<MonoBehaviour>().ToList(); }

        public static void RunFrame()
        {
            var comps = Live();
            foreach (var c in comps) if (c.live && !c.started) { c.started = true; c.Send("Start"); }
            foreach (var c in comps) if (c.live && c.started) c.Send("Update");
            Resume(false);
            foreach (var c in comps) if (c.live && c.started) c.Send("LateUpdate");
            Resume(true);
            while (pending.Count > 0) { var o = pending[0]; pending.RemoveAt(0); o.Kill(); }
            frame++;
            Input.EndFrame();
        }

        static void Resume(bool endOfFrame)
        {
            foreach (var co in routines.ToArray())
            {
                if (co.done) continue;
                if (co.owner == null || !co.owner.gameObject.activeInHierarchy) { co.done = true; continue; }
                if (co.Ready(endOfFrame)) co.Step();
            }
            routines.RemoveAll(c => c.done);
        }

        public static void RunFrames(int n) { for (int i = 0; i < n; i++) RunFrame(); }

        // Sleeps a little between frames while real I/O is pending or the wait grows long.
        public static bool RunUntil(Func<bool> done, int maxFrames)
        {
            for (int i = 0; i < maxFrames && !done(); i++) { RunFrame(); if (i >= 10 || WWW.pendingCount > 0) Thread.Sleep(5); }
            return done();
        }

        public static void Pause(bool paused) { Broadcast("OnApplicationPause", paused); }
        public static void Quit() { Broadcast("OnApplicationQuit"); }
        static void Broadcast(string msg, params object[] args)
        {
            foreach (var c in Live()) if (c.awoken && !c.destroyed && c.gameObject.activeInHierarchy) c.Send(msg, args);
        }

        public static void Reset()
        {
            foreach (var g in objects.ToArray()) if (g.transform.p == null) g.Kill();
            objects.Clear(); pending.Clear(); routines.Clear();
            frame = 0;
            Input.Reset();
        }
    }

    public static class Time
    {
        /// <summary>
        /// Unity's Time.time follows the real clock, but here it advances a fixed 1/30 s per
        /// RunFrame, so after 30 frames it reads 1, and deltaTime never varies.
        /// </summary>
        public static float time { get { return EngineHost.frame * EngineHost.FrameTime; } }
        public static float deltaTime { get { return EngineHost.FrameTime; } }
    }

    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        object wait;
        int yieldFrame;
        float until;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; stack.Push(routine); }

        internal bool Ready(bool endOfFrame)
        {
            if (wait is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            // A WaitForSeconds delay is counted on this frame clock, so it ends after enough
            // RunFrame calls, however much real time has passed.
            if (wait is WaitForSeconds) return Time.time >= until;
            if (wait is WWW w) return w.isDone;
            if (wait is Coroutine c) return c.done;
            return EngineHost.frame > yieldFrame;
        }

        // Runs to the next yield; a yielded IEnumerator runs nested.
        internal void Step()
        {
            while (!done && stack.Count > 0)
            {
                var e = stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); break; }
                if (!more) { stack.Pop(); continue; }
                if (e.Current is IEnumerator n) { stack.Push(n); continue; }
                wait = e.Current;
                yieldFrame = EngineHost.frame;
                if (wait is WaitForSeconds s) until = Time.time + s.seconds;
                return;
            }
            done = true;
        }
    }

    public sealed class WWWForm
    {
        readonly StringBuilder sb = new StringBuilder();
        public void AddField(string fieldName, string value)
        {
            if (sb.Length > 0) sb.Append('&');
            sb.Append(Uri.EscapeDataString(fieldName)).Append('=').Append(Uri.EscapeDataString(value ?? ""));
        }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
        public byte[] data { get { return Encoding.UTF8.GetBytes(sb.ToString()); } }
    }

    // Reads plain paths, file:// and http(s) URLs on a background thread; POST when a form is given.
    public class WWW : IDisposable
    {
        internal static int pendingCount;
        byte[] m_bytes;
        string m_error;
        volatile bool m_done;
        volatile float m_progress;
        volatile HttpWebRequest m_req;

        public WWW(string url) : this(url, null) { }
        public WWW(string url, WWWForm form)
        {
            this.url = url;
            Interlocked.Increment(ref pendingCount);
            var data = form?.data;
            new Thread(() => Load(data)) { IsBackground = true }.Start();
        }

        public string url { get; private set; }
        public bool isDone { get { return m_done; } }
        public float progress { get { return m_done ? 1f : m_progress; } }
        public string error { get { return m_done ? m_error : null; } }
        public byte[] bytes { get { return m_done ? m_bytes ?? new byte[0] : null; } }
        public string text
        {
            get
            {
                var b = bytes;
                if (b == null) return null;
                int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(b, skip, b.Length - skip);
            }
        }

        void Load(byte[] post)
        {
            try
            {
                if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase)) Http(post);
                else
                {
                    string path = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? url.Substring(7) : url;
                    if (!File.Exists(path)) m_error = "Couldn't open file " + path;
                    else m_bytes = File.ReadAllBytes(path);
                }
            }
            catch (Exception e) { m_error = e.Message; }
            finally { m_done = true; Interlocked.Decrement(ref pendingCount); }
        }

        void Http(byte[] post)
        {
            var req = (HttpWebRequest)WebRequest.Create(url);
            req.Proxy = null;
            m_req = req;
            if (post != null)
            {
                req.Method = "POST";
                req.ContentType = "application/x-www-form-urlencoded";
                using (var s = req.GetRequestStream()) s.Write(post, 0, post.Length);
            }
            HttpWebResponse res;
            try { res = (HttpWebResponse)req.GetResponse(); }
            catch (WebException e) when (e.Response != null) { res = (HttpWebResponse)e.Response; }
            using (res)
            using (var s = res.GetResponseStream())
            {
                var ms = new MemoryStream();
                var buf = new byte[16384];
                long len = res.ContentLength;
                int n;
                while ((n = s.Read(buf, 0, buf.Length)) > 0) { ms.Write(buf, 0, n); if (len > 0) m_progress = (float)ms.Length / len; }
                m_bytes = ms.ToArray();
                if ((int)res.StatusCode >= 400) m_error = (int)res.StatusCode + " " + res.StatusDescription;
            }
        }

        public void Dispose() { try { m_req?.Abort(); } catch (Exception) { } }
    }
}
