/*
 * Tests the branerix SDK layer: the stored auth result that provides the token and service URLs,
 * and key database and asset bundle downloads served by a LocalServer. It also plays MP4 headers
 * built here byte by byte, and places targets and movements from recognition poses. Events records
 * the bundle, video and tracking callbacks in one string log, so tests compare their order.
 * Helpers build targets with registered keys and video players configured while inactive. Destroy
 * runs a frame so removals have happened before the next step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using branerix;
using HIAR.SDK.Soldatia;
using UnityEngine;
using Xunit;
using SdkResources = branerix.ResourceManager;

namespace Tests
{
    /// <summary>The SDK side (branerix): the auth result, key and bundle downloads, video, target tracking and movement, then the rules they rest on.</summary>
    public class SdkTests
    {
        /// <summary>Records what the SDK tells its bundle, video and tracking handlers.</summary>
        class Events : ILoadBundleEventHandler, ILoadVideoEventHandler, ITrackableEventHandler
        {
            /// <summary>
            /// One log serves all three handler kinds; bundle and video events use the same
            /// wording, so the expected sequences read alike.
            /// </summary>
            public readonly List<string> Log = new List<string>();
            public readonly List<float> Progress = new List<float>();
            /// <summary>
            /// The pose from the last tracked call, checked against the image centre.
            /// </summary>
            public Matrix4x4 Pose;
            public void OnLoadBundleStart(string url) => Log.Add("start " + url);
            public void OnLoadBundleProgress(float p) => Progress.Add(p);
            public void OnLoadBundleComplete() => Log.Add("complete");
            public void OnLoadBundleError(Exception e) => Log.Add("error " + e.Message);
            public void OnLoadStart(string url) => Log.Add("start " + url);
            public void OnLoadProgress(float p) => Progress.Add(p);
            public void OnLoadComplete() => Log.Add("complete");
            public void OnLoadError(Exception e) => Log.Add("error " + e.Message);
            public void OnTargetFound(RecoResult r) => Log.Add("found " + r.KeyId);
            public void OnTargetTracked(RecoResult r, Matrix4x4 pose) { Log.Add("tracked " + r.KeyId); Pose = pose; }
            public void OnTargetLost(RecoResult r) => Log.Add("lost " + r.KeyId);
            public int Count(string e) => Log.Count(x => x == e);
        }

        class CountingPlayer : VideoPlayer
        {
            /// <summary>
            /// Counts how often the SDK calls MulitVideoError, which happens when a second player
            /// is shown while one is playing.
            /// </summary>
            public int multi;
            public override void MulitVideoError() { multi++; }
        }

        /// <summary>
        /// Builds the JSON that setResult parses: token tok1 plus crash, recognize and get_keys
        /// URLs under baseUrl. A null keyPath leaves get_keys empty, which makes downloadKey fail
        /// with "url is null or empty".
        /// </summary>
        static string Auth(string baseUrl, string keyPath)
        {
            return "{\"token\":\"tok1\",\"apis\":{\"log\":{\"crash\":\"" + baseUrl + "crash\"},\"recognize\":{\"recognize\":\""
                + baseUrl + "reco\",\"get_keys\":\"" + (keyPath == null ? "" : baseUrl + keyPath) + "\"}}}";
        }

        /// <summary>
        /// Big-endian 32-bit integer, the byte order MP4 box fields use.
        /// </summary>
        static byte[] Be(int v) { return new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }; }
        /// <summary>
        /// Builds an MP4 box: a 4-byte size that counts the 8-byte header, the 4-letter type, then
        /// the parts joined. For tkhd the body is 76 + 4 + 4 = 84 bytes, so the size field says 92.
        /// </summary>
        static byte[] Box(string type, params byte[][] parts)
        {
            var body = parts.SelectMany(p => p).ToArray();
            return Be(8 + body.Length).Concat(Encoding.ASCII.GetBytes(type)).Concat(body).ToArray();
        }

        // An MP4 header: ftyp, then moov with mvhd (duration, timescale 1000) and a track's tkhd (size).
        static byte[] Mp4(int width, int height, int ms)
        {
            // mvhd starts with 12 bytes of version, flags, creation and modification times. Next
            // come timescale 1000 and the duration, which is therefore in milliseconds. The 80
            // trailing bytes fill out the 100-byte version-0 body.
            var mvhd = Box("mvhd", new byte[12], Be(1000), Be(ms), new byte[80]);
            // tkhd keeps width and height after 76 bytes, in 16.16 fixed point, hence the shift by
            // 16: 320 becomes 320 * 65536.
            var tkhd = Box("tkhd", new byte[76], Be(width << 16), Be(height << 16));
            // ftyp carries major brand isom, minor version 512 and two compatible brands; moov
            // follows, holding mvhd and one trak.
            return Box("ftyp", Encoding.ASCII.GetBytes("isom"), Be(512), Encoding.ASCII.GetBytes("isommp41"))
                .Concat(Box("moov", mvhd, Box("trak", tkhd))).ToArray();
        }

        /// <summary>
        /// Lowercase hex MD5 of the UTF-8 URL, the name the video cache file is expected under.
        /// </summary>
        static string Md5(string s)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(s)).Select(b => b.ToString("x2")));
        }

        /// <summary>
        /// Puts a target component on a new object and registers its key with HiAREngine, passing
        /// the dynamic flag to AddKey.
        /// </summary>
        static T MakeTarget<T>(string keyId, bool dynamic = false) where T : Target
        {
            var t = new GameObject("sdk-" + keyId).AddComponent<T>();
            t.Recokey = HiAREngine.instance.AddKey(null, keyId, null, dynamic);
            return t;
        }

        // A video player (with its renderer) under parent, set up before it wakes.
        static T Video<T>(Transform parent, Action<T> setup) where T : VideoPlayer
        {
            var go = new GameObject("sdk-video");
            // Created inactive so setup runs before Unity calls the player's Awake and OnEnable,
            // which happen at SetActive(true).
            go.SetActive(false);
            go.transform.SetParent(parent);
            go.AddComponent<MeshRenderer>();
            var vp = go.AddComponent<T>();
            setup(vp);
            go.SetActive(true);
            return vp;
        }

        static void Destroy(params Component[] cs)
        {
            // Destroy is deferred to the end of the frame, so the frame that follows completes the
            // removal; null entries are skipped for players that were never made.
            foreach (var c in cs) if (c != null) UnityEngine.Object.Destroy(c.gameObject);
            EngineHost.RunFrame();
        }

        static bool Near(Vector3 a, Vector3 b, float eps = 0.01f) { return (a - b).magnitude < eps; }
        static bool Same(Quaternion a, Quaternion b) { return Math.Abs(a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w) > 0.9999f; }

        static VideoPlayer Web(string url, Events ev)
        {
            // A player with a remote URL, with the events handler registered before it wakes.
            return Video<VideoPlayer>(null, v => { v.IsLocal = false; v.VideoUrl = url; v.RegisterLoadVideoEventHandler(ev); });
        }

        /// <summary>
        /// The tests treat the renderer's enabled flag as the sign that the player shows a picture.
        /// </summary>
        static bool Shows(VideoPlayer vp) { return vp.GetComponent<Renderer>().enabled; }

        [Fact]
        public void AuthResultGivesTheStoredUrlsOrAsksTheSignIn()
        {
            Harness.App();
            // No answer stored yet (as before any sign-in).
            foreach (var f in new[] { "crashUrl", "token", "recognizeUrl", "keyUrl", "oauthResult" })
                typeof(AuthResult).GetField(f, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, f == "oauthResult" ? "" : null);
            // The console is captured because getToken reports a missing result by printing "auth
            // fail".
            TextWriter log = new StringWriter(), was = Console.Out;
            Console.SetOut(log);
            try { Assert.Null(AuthResult.getToken()); }
            finally { Console.SetOut(was); }
            Assert.Contains("auth fail", log.ToString());
            // Without a stored result the key URL is null too.
            Assert.Null(AuthResult.getKeyUrl());

            // These URLs are only read back, never requested.
            AuthResult.setResult(Auth("http://127.0.0.1:1/", "keys"));
            Assert.Equal("tok1", AuthResult.getToken());
            Assert.Equal("http://127.0.0.1:1/crash", AuthResult.getCrashUrl());
            Assert.Equal("http://127.0.0.1:1/reco", AuthResult.getRecognizeUrl());
            Assert.Equal("http://127.0.0.1:1/keys", AuthResult.getKeyUrl());
        }

        [Fact]
        public void DownloadKeyPostsTheRequestAndUnpacksTheDb()
        {
            Harness.App();
            var rm = SdkResources.Instance();
            using (var srv = new LocalServer())
            {
                // /keys answers with a zip holding sdk-key.db, whose content is KEYDB.
                srv.Route("/keys", Harness.Zip("sdk-key.db", "KEYDB"));
                AuthResult.setResult(Auth(srv.Url, "keys"));
                // Removed first so that a db left by an earlier run cannot satisfy the call
                // without a download.
                rm.removeKey("sdk-key");
                int ok = 0;
                var fails = new List<Exception>();
                rm.downloadKey("sdk-key", () => ok++, fails.Add, null);
                Assert.True(Harness.Frames(() => ok == 1));
                Assert.Empty(fails);
                string db = Path.Combine(rm.tempkeyPath, "sdk-key.db");
                Assert.Equal("KEYDB", File.ReadAllText(db));
                // The downloaded zip is deleted after unpacking.
                Assert.False(File.Exists(Path.Combine(rm.tempkeyPath, "sdk-key.zip")));
                var hit = srv.Hits.Single();
                Assert.Equal("POST", hit.Method);
                // The request is a form POST, and these four fields must be among its &-separated
                // pairs.
                foreach (var p in new[] { "type=files", "files=sdk-key", "retType=package", "token=tok1" }) Assert.Contains(p, hit.Body.Split('&'));

                rm.removeKey("sdk-key");
                Assert.False(File.Exists(db));
                // A stray file is put back so that clearKeySet removes it along with the folder.
                File.WriteAllText(db, "x");
                rm.clearKeySet();
                Assert.False(Directory.Exists(rm.tempkeyPath));
            }
        }

        [Fact]
        public void DownloadKeyUsesAnExistingDbAndFailsWithoutUrlOrOnServerError()
        {
            Harness.App();
            var rm = SdkResources.Instance();
            using (var srv = new LocalServer())
            {
                srv.Route("/keys", h => Tuple.Create(500, new byte[0]));
                AuthResult.setResult(Auth(srv.Url, "keys"));
                Directory.CreateDirectory(rm.tempkeyPath);
                File.WriteAllText(Path.Combine(rm.tempkeyPath, "sdk-old.db"), "OLD");
                int ok = 0;
                var fails = new List<Exception>();
                // An existing db answers at once: ok is counted synchronously and no request is
                // made.
                rm.downloadKey("sdk-old", () => ok++, fails.Add, null);
                Assert.Equal(1, ok);

                rm.removeKey("sdk-bad");
                // With the server answering 500, the failure is a WebException and no db is left
                // behind.
                rm.downloadKey("sdk-bad", () => ok++, fails.Add, null);
                Assert.True(Harness.Frames(() => fails.Count == 1));
                Assert.IsType<System.Net.WebException>(fails[0]);
                // Only this call reached /keys; the sdk-old call made no request.
                Assert.Equal(1, srv.Count("/keys"));
                Assert.False(File.Exists(Path.Combine(rm.tempkeyPath, "sdk-bad.db")));

                // An empty get_keys URL fails synchronously with its message, without a request or
                // a success call.
                AuthResult.setResult(Auth(srv.Url, null));
                rm.downloadKey("sdk-bad", () => ok++, fails.Add, null);
                Assert.Equal("url is null or empty", fails[1].Message);
                EngineHost.RunFrames(3);
                Assert.Equal(1, ok);
                Assert.Equal(1, srv.Count("/keys"));
                rm.removeKey("sdk-old");
            }
        }

        [Fact]
        public void BundlesDownloadUnpackAndReachTheHandler()
        {
            Harness.App();
            var rm = SdkResources.Instance();
            using (var srv = new LocalServer())
            {
                srv.Route("/b.zip", Harness.Zip("b.unity3d", "BUNDLE"));
                var target = MakeTarget<ImageTarget>("sdk-img");
                var ev = new Events();
                target.RegisterILoadBundleEventHandler(ev);
                try
                {
                    // A cloud result carries the bundle URL. Its download reports start, progress
                    // ending at 1, and complete, and the bundle is stored as keyId.unity3d.
                    target.downloadBundleFromHiAR(new RecoResult("sdk-img", true, new CloudData("sdk-img", srv.Url + "b.zip")));
                    Assert.True(Harness.Frames(() => ev.Log.Count == 2));
                    Assert.Equal(new[] { "start " + srv.Url + "b.zip", "complete" }, ev.Log);
                    Assert.Equal(1f, ev.Progress.Last());
                    string file = Path.Combine(rm.assetBundlePath, "sdk-img.unity3d");
                    Assert.Equal("BUNDLE", File.ReadAllText(file));
                    rm.removeBundle("sdk-img");
                    Assert.False(File.Exists(file));

                    ev.Log.Clear();
                    // Two failures follow: LoadBundle with a URL the server does not route, and a
                    // result with no cloud data. The empty URL fails straight away, so its start
                    // and error come second and third. The missing file's error arrives later as
                    // the fourth entry.
                    target.LoadBundle(srv.Url + "missing.zip");
                    target.downloadBundleFromHiAR(new RecoResult("sdk-img"));
                    Assert.True(Harness.Frames(() => ev.Log.Count == 4));
                    Assert.Equal(new[] { "start " + srv.Url + "missing.zip", "start ", "error url is null or empty" }, ev.Log.Take(3));
                    Assert.StartsWith("error ", ev.Log[3]);
                    Assert.False(File.Exists(file));

                    // An empty url given to the manager itself does nothing at all.
                    rm.downloadBundle("sdk-none", "", () => ev.Log.Add("ok"), e => ev.Log.Add("fail"), ev.Progress.Add);
                    EngineHost.RunFrames(3);
                    // No event and no request: the log keeps its four entries, and the server saw
                    // only b.zip and missing.zip.
                    Assert.Equal(4, ev.Log.Count);
                    Assert.Equal(2, srv.Hits.Count);
                }
                finally { Destroy(target); }
                // clearBundleSet removes the whole bundle folder.
                rm.clearBundleSet();
                Assert.False(Directory.Exists(rm.assetBundlePath));
            }
        }

        [Fact]
        public void VideoOnATargetPlaysALocalClip()
        {
            Harness.App();
            // The clip sits under streamingAssets because LocalPath is relative to it; the
            // reenable test uses AbsolutePath for a file elsewhere.
            string clip = Path.Combine(Application.streamingAssetsPath, "sdk-test.mp4"), big = clip + ".big.mp4";
            File.WriteAllBytes(clip, Mp4(320, 240, 5000));
            var target = MakeTarget<Target>("sdk-video");
            VideoPlayer vp = null;
            try
            {
                vp = Video<VideoPlayer>(target.transform, v => v.LocalPath = "sdk-test.mp4");
                // Not shown at once; the clip opens over the next frames.
                Assert.False(Shows(vp));
                Assert.True(Harness.Frames(() => Shows(vp), 5));
                // Width comes from the tkhd box, duration from mvhd.
                Assert.Equal(320, vp.PlayMaterial.mainTexture.width);
                Assert.Equal(5000, vp.getDuration());
                // 30 frames of about 33 ms put the position near 1000; the range allows one frame
                // either way.
                EngineHost.RunFrames(30);
                Assert.InRange(vp.getCurrentPosition(), 966, 1034);

                vp.Pause();
                int at = vp.getCurrentPosition();
                EngineHost.RunFrames(10);
                Assert.Equal(at, vp.getCurrentPosition());
                // Seeking works while paused. Ten frames of play from 4900 pass the 5000 end and
                // wrap to about 233.
                vp.seekTo(4900);
                Assert.Equal(4900, vp.getCurrentPosition());
                vp.Play();
                EngineHost.RunFrames(10);
                Assert.InRange(vp.getCurrentPosition(), 200, 267);   // looped past the end
                vp.Stop();
                Assert.Equal(0, vp.getCurrentPosition());

                // Full screen and origin scale are flags set on the parent target.
                vp.playFullScreen();
                Assert.True(target.PlayFullScreen);
                vp.playOriginScale();
                Assert.False(target.PlayFullScreen);

                // The shared Windows player: a clip taken over by another back end, a changed clip and a
                // closed one are each opened anew, at their own size.
                File.WriteAllBytes(big, Mp4(640, 360, 3000));
                var win = new VideoPlayerForWindows(vp);
                Texture2D got = null;
                win.Open(clip, t => got = t);
                // A second wrapper of the same player opens big, taking the shared player over
                // before win opens big itself.
                new VideoPlayerForWindows(vp).Open(big, t => { });
                win.Open(big, t => got = t);
                Assert.Equal(360, got.height);
                win.Open(clip, t => got = t);
                Assert.Equal(240, got.height);
                // After Close, opening the clip again still delivers a texture at the clip's 320
                // width.
                win.Close();
                got = null;
                win.Open(clip, t => got = t);
                Assert.Equal(320, got.width);
            }
            finally { Destroy(vp, target); File.Delete(clip); File.Delete(big); }
        }

        [Fact]
        public void ReenabledPlayerReopensAndASecondPlayerIsRefused()
        {
            Harness.App();
            string clip = Path.Combine(Harness.Data, "sdk-test.mp4");
            File.WriteAllBytes(clip, Mp4(320, 240, 5000));
            CountingPlayer vp = null, other = null;
            try
            {
                // AbsolutePath, a full path outside streamingAssets.
                vp = Video<CountingPlayer>(null, v => v.AbsolutePath = clip);
                Assert.True(Harness.Frames(() => Shows(vp), 5));
                // Disabled, it pauses; enabled as a new player, it reopens and auto-plays from 0.
                EngineHost.RunFrames(10);
                vp.gameObject.SetActive(false);
                EngineHost.RunFrames(30);
                vp.gameObject.SetActive(true);
                Assert.False(Shows(vp));
                Assert.True(Harness.Frames(() => Shows(vp), 5));
                // Reopened from the start, the player has had up to two frames of play, so the
                // position is 0 to 67 ms.
                Assert.InRange(vp.getCurrentPosition(), 0, 67);
                EngineHost.RunFrames(10);
                // Ten more frames, about 333 ms, land between 300 and 400.
                Assert.InRange(vp.getCurrentPosition(), 300, 400);

                // Re-added after its last removal, a paused player stays paused.
                vp.Pause();
                int at = vp.getCurrentPosition();
                // Deactivated and reactivated in the same frame while paused; the position holds
                // through the next 10 frames.
                vp.gameObject.SetActive(false);
                vp.gameObject.SetActive(true);
                Assert.True(Harness.Frames(() => Shows(vp), 5));
                EngineHost.RunFrames(10);
                Assert.Equal(at, vp.getCurrentPosition());

                // A second player shown at once is refused.
                other = Video<CountingPlayer>(null, v => v.AbsolutePath = clip);
                // The second player on the same clip is toggled to be shown while vp plays. It
                // gets one MulitVideoError and stays hidden, while vp gets none.
                EngineHost.RunFrames(2);
                other.gameObject.SetActive(false);
                other.gameObject.SetActive(true);
                EngineHost.RunFrames(3);
                Assert.Equal(1, other.multi);
                Assert.False(Shows(other));
                Assert.Equal(0, vp.multi);
            }
            finally { Destroy(vp, other); File.Delete(clip); }
            // Once both players are destroyed, VideoControl holds none.
            Assert.Equal(0, VideoControl.getInstance().getVideoListCount());
        }

        [Fact]
        public void WebClipIsDownloadedOnceIntoTheMd5Cache()
        {
            Harness.App();
            using (var srv = new LocalServer())
            {
                srv.Route("/clip.mp4", Mp4(640, 360, 3000));
                string url = srv.Url + "clip.mp4";
                // The cache file is named by the URL's MD5 under streamingAssets/Video; the folder
                // is deleted afterwards only if this test created it.
                string dir = Path.Combine(Application.streamingAssetsPath, "Video"), cached = Path.Combine(dir, Md5(url) + ".mp4");
                bool hadDir = Directory.Exists(dir);
                var ev = new Events();
                var ev2 = new Events();
                VideoPlayer a = null, b = null, bad = null;
                try
                {
                    a = Web(url, ev);
                    Assert.True(Harness.Frames(() => Shows(a)));
                    Assert.Equal(new[] { "start " + url, "complete" }, ev.Log);
                    Assert.Equal(1f, ev.Progress.Last());
                    Assert.True(File.Exists(cached));
                    Assert.Equal(640, a.PlayMaterial.mainTexture.width);
                    Assert.Equal(3000, a.getDuration());

                    // A second player for the same URL plays from the cache: its handler gets no
                    // events, and the server sees one request in all.
                    b = Web(url, ev2);
                    Assert.True(Harness.Frames(() => Shows(b), 5));
                    Assert.Empty(ev2.Log);
                    Assert.Equal(1, srv.Count("/clip.mp4"));

                    // Empty URL, no network, a failed download: each reaches the handler's error.
                    ev2.Log.Clear();
                    // An empty URL at start-up reports start with an empty URL and then the error,
                    // within 5 frames.
                    bad = Web("", ev2);
                    Assert.True(Harness.Frames(() => ev2.Log.Count == 2, 5));
                    // With no network, the download reports start and then fails with "Network
                    // unavaliable"; reachability is restored in finally.
                    Application.internetReachability = NetworkReachability.NotReachable;
                    try { bad.DownLoadVideo(url); }
                    finally { Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork; }
                    // With no handler registered, the empty URL reports nothing, which is why the
                    // last two calls add two entries to the log rather than four.
                    bad.RegisterLoadVideoEventHandler(null);
                    bad.DownLoadVideo("");
                    bad.RegisterLoadVideoEventHandler(ev2);
                    bad.DownLoadVideo(srv.Url + "gone.mp4");
                    Assert.True(Harness.Frames(() => ev2.Log.Count == 6));
                    Assert.Equal(new[] { "start ", "error url is null or empty", "start " + url, "error Network unavaliable", "start " + srv.Url + "gone.mp4" }, ev2.Log.Take(5));
                    Assert.StartsWith("error ", ev2.Log[5]);
                    Assert.False(Shows(bad));
                }
                finally { Destroy(a, b, bad); File.Delete(cached); if (!hadDir && Directory.Exists(dir)) Directory.Delete(dir, true); }
            }
        }

        [Fact]
        public void VideoTypePlatformPathAndFactory()
        {
            Harness.App();
            // On this platform the factory returns the Windows player.
            var bp = VideoPlayerFactory.create(null);
            Assert.IsType<VideoPlayerForWindows>(bp);
            // GetVideoType gives 1 for http or https in any letter case, 0 for a path, and 2 for
            // null, empty or nothing before ://.
            Assert.Equal(2, bp.GetVideoType(null));
            Assert.Equal(2, bp.GetVideoType(""));
            Assert.Equal(2, bp.GetVideoType("://x.mp4"));
            Assert.Equal(1, bp.GetVideoType("HTTP://h/x.mp4"));
            Assert.Equal(1, bp.GetVideoType("https://h/x.mp4"));
            Assert.Equal(0, bp.GetVideoType("/sdcard/x.mp4"));
            Assert.Equal("file:///", Platform.PlatformPath());
            var was = Application.platform;
            try
            {
                Application.platform = RuntimePlatform.Android;
                Assert.Equal("file://", Platform.PlatformPath());
                // For this platform value the factory returns null; the finally puts the platform
                // back.
                Application.platform = (RuntimePlatform)13;
                Assert.Null(VideoPlayerFactory.create(null));
            }
            finally { Application.platform = was; }
        }

        [Fact]
        public void TargetTracksAKeyFromFoundToLost()
        {
            Harness.App();
            var engine = HiAREngine.instance;
            var cam = engine.transform;
            Vector3 camPos = cam.position;
            Quaternion camRot = cam.rotation;
            // The recognition state is saved so the finally stops recognition only if this test
            // started it.
            bool wasReco = engine.Recognizing;
            var target = MakeTarget<Target>("sdk-track");
            // With the width of 1 that the pose numbers below imply, a height of 0.5 makes the
            // image 2:1.
            target.Height_Unity = 0.5f;   // a 2:1 image
            var ev = new Events();
            target.RegisterTrackableEventHandler(ev);
            try
            {
                cam.position = Vector3.zero;
                cam.rotation = Quaternion.identity;
                engine.StartRecognition();
                EngineHost.RunFrame();
                // The pose sits 2 units along z with an offset of (0.2, 0.1).
                HiAREngine.See("sdk-track", Matrix4x4.TRS(new Vector3(0.2f, 0.1f, -2), Quaternion.identity, Vector3.one));
                Assert.True(Harness.Frames(() => ev.Count("tracked sdk-track") == 1, 5));
                Assert.Equal(new[] { "found sdk-track", "tracked sdk-track" }, ev.Log);
                // The image centre (half a unit in), then in pixels (1 unit over 500 pixels), lying flat.
                Assert.True(Near(new Vector3(0.7f, 0.35f, 2), new Vector3(ev.Pose.m03, ev.Pose.m13, ev.Pose.m23)));
                // Worked through: x is 0.2 + 0.5 (half the width 1) = 0.7, y is 0.1 + 0.25 (half
                // the height) = 0.35, and z of -2 turns to 2. At 500 pixels a unit that gives
                // (350, 175, 1000).
                Assert.True(Near(new Vector3(350, 175, 1000), target.transform.position));
                // Euler 270 about x lays the target flat.
                Assert.True(Same(Quaternion.Euler(new Vector3(270, 0, 0)), target.transform.rotation));

                // Movement off: tracked still raised, the target stays.
                target.disableTargetMovement();
                target.transform.position = Vector3.zero;
                EngineHost.RunFrame();
                Assert.True(Near(Vector3.zero, target.transform.position));
                // tracked is still raised on the next frame, although the target no longer moves.
                Assert.Equal(2, ev.Count("tracked sdk-track"));

                // Centre mode: the camera moves instead, so the target sits at the same place relative to it.
                target.enableTargetMovement();
                target._isCenter = true;
                target.transform.position = new Vector3(1, 2, 3);
                EngineHost.RunFrame();
                Assert.True(Near(new Vector3(1, 2, 3), target.transform.position));
                // In camera space the target sits where tracking put it, within 0.1.
                Assert.True(Near(new Vector3(350, 175, 1000), cam.localToWorldMatrix.inverse.MultiplyPoint3x4(target.transform.position), 0.1f));
                target._isCenter = false;

                // Full screen: placed at the screen centre by setIdentifyPose, scaled by the larger of the
                // screen's aspect (1920:1080) and the target's (2:1), so it fills the screen.
                target.PlayFullScreen = true;
                cam.position = Vector3.zero;
                cam.rotation = Quaternion.identity;
                EngineHost.RunFrame();
                Assert.True(Near(Vector3.zero, new Vector3(target.transform.position.x, target.transform.position.y, 0)));
                // The scale 2 is the larger of 1920 / 1080 ≈ 1.78 and 2 / 1.
                Assert.True(Near(Vector3.one * 2, target.transform.localScale, 0.001f));
                target.PlayFullScreen = false;

                HiAREngine.Lose("sdk-track");
                Assert.True(Harness.Frames(() => ev.Count("lost sdk-track") == 1, 5));
                // Three more frames bring no second lost, and the key is FREE again.
                EngineHost.RunFrames(3);
                Assert.Equal(1, ev.Count("lost sdk-track"));
                Assert.Equal(KeyStatus.FREE, target.Recokey.Status);
            }
            finally
            {
                HiAREngine.Lose("sdk-track");
                if (!wasReco) engine.StopRecognition();
                Destroy(target);
                cam.position = camPos;
                cam.rotation = camRot;
            }
        }

        [Fact]
        public void TargetContentAndPixelRatio()
        {
            Harness.App();
            var target = MakeTarget<ImageTarget>("sdk-static");
            var child = new GameObject("sdk-child");
            child.transform.SetParent(target.transform);
            target.gameObject.AddComponent<MeshFilter>();
            target.gameObject.AddComponent<MeshRenderer>();
            // A cloud key, one with CloudData, on a plain Target; changes to its status drive the
            // target's events.
            var cloudKey = new RecoKey("sdk-cloud", null, true, true, new CloudData("sdk-cloud"));
            var cloud = new GameObject("sdk-cloud").AddComponent<Target>();
            cloud.Recokey = cloudKey;
            var ev = new Events();
            cloud.RegisterTrackableEventHandler(ev);
            try
            {
                // Hide and show switch the target's child content.
                target.HideModelGameObject();
                Assert.False(child.activeSelf);
                target.ShowModelGameObject();
                Assert.True(child.activeSelf);
                // RemoveBgImg removes the background mesh components, which are gone after one
                // frame because Destroy is deferred.
                Assert.True(target.RemoveBgImg());
                EngineHost.RunFrame();
                Assert.Null(target.GetComponent<MeshFilter>());
                Assert.Null(target.GetComponent<MeshRenderer>());

                // GetHsGameobject keeps one object per URL until DestroyGameOjbect clears them.
                var hs = target.GetHsGameobject("hs-a");
                Assert.Same(hs, target.GetHsGameobject("hs-a"));
                var hb = target.GetHsGameobject("hs-b");
                Assert.Equal("hs-b", hb.Url);
                target.DestroyGameOjbect();
                Assert.NotSame(hb, target.GetHsGameobject("hs-b"));

                // Pixel ratio: worked out from the unity width over the pixel width; a zero result falls back to 1.
                Assert.Equal(1f / 500, target.UnityPixelRatio, 6);
                // 1 unit over 1000 pixels gives a ratio of 1/1000, and the height follows the
                // aspect: 1 * 500 / 1000 = 0.5.
                target.imgWidth = 1000;
                target.imgHeight = 500;
                EngineHost.RunFrame();
                Assert.Equal(0.5f, target.Height_Unity);
                Assert.Equal(1f / 1000, target.UnityPixelRatio, 6);
                // With both the width and the stored ratio at zero, the property returns 1 rather
                // than 0.
                target.Width_Unity = 0;
                target.unityPixelRatio = 0;
                Assert.Equal(1f, target.UnityPixelRatio);

                // A cloud key found goes to the key manager; hiding a cloud target destroys it.
                cloudKey.Status = KeyStatus.RECOGNIZE;
                // RECOGNIZE on the key makes the target raise found and registers the key with
                // KeyManager.
                EngineHost.RunFrame();
                Assert.Equal(new[] { "found sdk-cloud" }, ev.Log);
                Assert.Same(cloudKey, KeyManager.Instance().Keys["sdk-cloud"]);
                cloudKey.Status = KeyStatus.FREE;
                cloud.HideModelGameObject();
                EngineHost.RunFrame();
                // The cloud target destroyed itself on hiding; == null uses Unity's
                // destroyed-object equality.
                Assert.True(cloud == null);
                Assert.False(cloudKey.HasTarget);
            }
            finally { target.DestroyGameOjbect(); Destroy(target, cloud); KeyManager.Instance().Keys.Remove("sdk-cloud"); }
        }

        [Fact]
        public void MovementsFollowThePointOfView()
        {
            Harness.App();
            var cam = HiAREngine.instance.transform;
            Vector3 camPos = cam.position;
            Quaternion camRot = cam.rotation;
            var a = HiARBaseObjectMovement.get(new GameObject("sdk-move-a"));
            var b = HiARBaseObjectMovement.get(new GameObject("sdk-move-b"));
            // get returns the same movement component every time for an object.
            Assert.Same(a, HiARBaseObjectMovement.get(a.gameObject));
            try
            {
                EngineHost.RunFrame();
                var poseB = Matrix4x4.TRS(new Vector3(1, 2, 3), Quaternion.Euler(new Vector3(0, 90, 0)), Vector3.one);
                // The second argument scales the translation, so (1, 2, 3) times 2 is (2, 4, 6)
                // while the rotation is kept; applyTransform then applies it.
                b.setTransform(poseB, 2f);
                b.applyTransform();
                Assert.True(Near(new Vector3(2, 4, 6), b.transform.position));
                Assert.True(Same(Quaternion.Euler(new Vector3(0, 90, 0)), b.transform.rotation));

                // With a point of view, the camera moves by its pose and others are placed relative to the camera.
                a.isPovObject = true;
                EngineHost.RunFrame();
                a.transform.position = new Vector3(5, 0, 0);
                // a stays at (5, 0, 0), and the camera is placed at a's position minus the pose
                // translation: (5, 0, 0) - (0, 0, 4) = (5, 0, -4).
                a.setTransform(Matrix4x4.TRS(new Vector3(0, 0, 4), Quaternion.identity, Vector3.one), 1f);
                a.applyTransform();
                Assert.True(Near(new Vector3(5, 0, -4), cam.position));
                b.applyTransform();
                // b is then placed so that, in camera space, it sits at its pose translation (1,
                // 2, 3).
                Assert.True(Near(new Vector3(1, 2, 3), cam.localToWorldMatrix.inverse.MultiplyPoint3x4(b.transform.position)));

                // With isRelateActive false, applyTransform leaves b where it is.
                b.isRelateActive = false;
                b.transform.position = Vector3.zero;
                b.applyTransform();
                Assert.True(Near(Vector3.zero, b.transform.position));
            }
            finally
            {
                // Clears the global point of view so later tests do not move the camera.
                HiARBaseObjectMovement.setPov(null);
                Destroy(a, b);
                cam.position = camPos;
                cam.rotation = camRot;
            }

            // Three RelativeMovement components on one object, with pov marked as the point of
            // view.
            var pov = new GameObject("sdk-rm").AddComponent<RelativeMovement>();
            var s1 = pov.gameObject.AddComponent<RelativeMovement>();
            var s2 = pov.gameObject.AddComponent<RelativeMovement>();
            var calls = new List<string>();
            foreach (var rm in new[] { pov, s1, s2 })
            {
                var name = rm == pov ? "pov" : rm == s1 ? "s1" : "s2";
                rm.onEnable += () => calls.Add(name + " enable");
                rm.onUpdate += () => calls.Add(name + " update");
            }
            pov._isPov = true;
            // s1 is added three times and s2 twice, and s2 is also a sub of s1. The expected log
            // still has each called once, enable before update, in the order pov, s1, s2.
            pov.addSubMovement(s1);
            pov.addSubMovement(s1);
            pov.addSubMovements(new[] { s2, s1, s2 });
            s1.addSubMovement(s2);
            pov.movementEnable();
            pov.movementUpdate();
            Assert.Equal(new[] { "pov enable", "s1 enable", "s2 enable", "pov update", "s1 update", "s2 update" }, calls);
            Destroy(pov);
        }
    }
}
