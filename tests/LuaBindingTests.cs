/*
 * Drives the Lua bindings by running chunks in the program's own Lua state, with C# objects handed
 * in as globals named lb_*. Each chunk returns its observations as a multi-value result, which
 * comes back as an object array with Lua numbers as doubles. The first test goes through UnityAPI,
 * ExtraEventListener, DownloadManager against a LocalServer, the engine, dynamic targets and a
 * target with a video built from hand-made MP4 boxes. The second checks the messages of binding
 * errors and the equality of destroyed objects. The third builds every delegate type
 * DelegateFactory registers and removes handlers by Lua function.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using branerix;
using HIAR.SDK.Soldatia;
using LuaFramework;
using LuaInterface;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The Lua bindings driven by chunks in the program's own Lua state, then their error paths and DelegateFactory.</summary>
    public class LuaBindingTests
    {
        /// <summary>
        /// Receives the calls UnityAPIClass forwards to the Android activity; NativeApi returns 7,
        /// which Lua reads back as 7.0.
        /// </summary>
        public class Activity
        {
            public readonly List<string> Log = new List<string>();
            public int NativeApi(string json) { Log.Add("native " + json); return 7; }
            public string MsgToMsg(string json) { Log.Add("msg " + json); return "re:" + json; }
            public void OnActionCallBack(int code, string des) { Log.Add(code + " " + des); }
        }
        /// <summary>
        /// Registered as com.unity3d.player.UnityPlayer, so its static currentActivity is the
        /// Activity the bindings reach.
        /// </summary>
        public class Host { public static Activity currentActivity; }

        /// <summary>
        /// Logs only bundle start, complete and error, video start and error, and target lost, so
        /// the asserted log order stays short.
        /// </summary>
        class Events : ILoadBundleEventHandler, ITrackableEventHandler, ILoadVideoEventHandler
        {
            public readonly List<string> Log = new List<string>();
            public void OnLoadStart(string url) { Log.Add("vstart"); }
            public void OnLoadProgress(float p) { }
            public void OnLoadComplete() { }
            public void OnLoadError(Exception e) { Log.Add("verror " + e.Message); }
            public void OnLoadBundleStart(string url) { Log.Add("start"); }
            public void OnLoadBundleProgress(float p) { }
            public void OnLoadBundleComplete() { Log.Add("complete"); }
            public void OnLoadBundleError(Exception e) { Log.Add("error " + e.Message); }
            public void OnTargetFound(RecoResult r) { }
            public void OnTargetTracked(RecoResult r, Matrix4x4 pose) { }
            public void OnTargetLost(RecoResult r) { Log.Add("lost " + r.KeyId); }
        }

        /// <summary>
        /// Put into RecoController.m_iReco during the test; logs each callback with the
        /// GameObject's name.
        /// </summary>
        class Modes : Lorvevio.RecoInterface
        {
            public readonly List<string> Log = new List<string>();
            public override void Setup(bool set) { }
            public override void OnTargetFound(RecoResult r, GameObject g) { Log.Add("found " + g.name); }
            public override void OnTargetTracked(RecoResult r, GameObject g) { Log.Add("tracked " + g.name); }
            public override void OnTargetLost(RecoResult r, GameObject g) { Log.Add("lost " + g.name); }
        }

        class Message : IMessage { public string Name { get { return "m"; } } public object Body { get; set; } public string Type { get; set; } }
        /// <summary>
        /// Keeps the last message so the test can see that OnMessage called from Lua reached C#.
        /// </summary>
        class Recorder : View { public IMessage got; public override void OnMessage(IMessage m) { got = m; } }

        /// <summary>The program's own Lua state (the one LuaManager started).</summary>
        internal static LuaState Lua
        {
            get
            {
                // The state is taken from a function handle; Dispose releases only that handle,
                // and the state is read from it afterwards.
                LuaFunction f = AppFacade.Instance.GetManager<LuaManager>("LuaManager").GetFunction("print");
                f.Dispose();
                return f.GetLuaState();
            }
        }

        /// <summary>
        /// Returns the chunk's return values; Lua numbers arrive as double, hence 7.0 and 400.0 in
        /// the asserts.
        /// </summary>
        internal static object[] Do(string chunk) { return Lua.DoString(chunk); }
        /// <summary>
        /// Big-endian 32-bit bytes, e.g. Be(1000) gives 00 00 03 E8.
        /// </summary>
        static byte[] Be(int v) { return new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }; }
        /// <summary>
        /// An MP4 box: a 4-byte size counting the 8-byte header, the 4-letter type, then the body;
        /// Box("ftyp", new byte[8]) is 16 bytes with size 16.
        /// </summary>
        static byte[] Box(string type, params byte[][] parts)
        {
            var body = parts.SelectMany(p => p).ToArray();
            return Be(8 + body.Length).Concat(System.Text.Encoding.ASCII.GetBytes(type)).Concat(body).ToArray();
        }

        [Fact]
        public void WrappedMembersWorkFromLua()
        {
            Harness.App();
            var host = Host.currentActivity = new Activity();
            AndroidJavaObject.Register("com.unity3d.player.UnityPlayer", new Host());
            var L = Lua;
            var srv = new LocalServer();
            var engine = (HiAREngineBehaviour)HiAREngine.instance;
            var eg = new GameObject("lb-engine");
            // Saved so the finally block can put the recognition interface back.
            var was = RecoController.instance.m_iReco;
            try
            {
                srv.Route("/ok", "hello");
                var go = new GameObject("lb-go");
                var junk = new GameObject("lb-junk");
                // The later Assert.False(junk) expects this object destroyed by the time
                // DownloadManager.Dispose has run.
                LuaFramework.ResourceManager.instance.Garbage.Enqueue(junk);
                var view = go.AddComponent<Recorder>();
                L["lb_url"] = srv.Url; L["lb_api"] = GameObject.Find("UnityAPI").GetComponent<UnityAPI>(); L["lb_go"] = go; L["lb_tr"] = go.transform;
                L["lb_model"] = go.AddComponent<CUnityModel>(); L["lb_view"] = view; L["lb_msg"] = new Message();
                L["lb_mgr"] = AppFacade.Instance.GetManager<LuaManager>("LuaManager"); L["lb_res"] = LuaFramework.ResourceManager.instance;
                // r[6] checks that Get on a GameObject, its Transform and a component of it all
                // give one listener. The second Require passes true and hits the unrouted "/no",
                // so it records a POST and its error callback gets 404.
                var r = Do(@"local api, r = UnityAPIClass, {}
                    r[1] = DialogType.IntToEnum(2) == DialogType.Top and tostring(DialogType.Editor)
                    r[2] = api.NativeApi('{}') r[3] = api.MsgToMsg('hi') api.OnActionCallBack(200, 'ok')
                    api.API(lb_api, '{""ApiID"":""0"",""ApiDes"":""bad""}') api.MemoryCall(lb_api)
                    r[4] = api.apilock api.apilock = true r[5] = api.apilock api.apilock = false
                    lb_view:OnMessage(lb_msg) r[9] = tostring(lb_mgr) r[10] = lb_mgr == lb_res
                    local l = ExtraEventListener.Get(lb_go)
                    r[6] = l == ExtraEventListener.Get(lb_tr) and l == ExtraEventListener.Get(lb_model) and tostring(l)
                    l.onShake = function(a) lb_shake = a.y end
                    l.onPinch = ExtraEventListener.PinchDelegate(function(d) lb_pinch = d end)
                    r[7] = l.onPinch r[8] = tostring(DownloadManager.New()) r[11] = ExtraEventListener.ShakeDelegate(function() end)
                    DownloadManager.Require(lb_url .. 'ok', false, '', false, nil, function(w) lb_got = w end, function(c) lb_got = c end)
                    lb_net = DownloadManager.Require(lb_url .. 'no', true, '', false, nil, function(w) lb_err = w end, function(c) lb_err = c end)
                    return unpack(r, 1, 11)");
                var l0 = go.GetComponent<ExtraEventListener>();
                // r is 0-based, so r[10] is the chunk's r[11].
                Assert.IsType<ExtraEventListener.ShakeDelegate>(r[10]);
                Assert.Equal(new object[] { "Editor", 7.0, "re:hi", false, true, l0.ToString(), l0.onPinch, "DownloadManager", "GameManager (LuaFramework.LuaManager)", false },
                    r.Take(10));
                // The API call with ApiID "0" is expected to report code 500 with its ApiDes.
                Assert.Equal(new[] { "native {}", "msg hi", "200 ok", "500 bad" }, host.Log);
                // 512 while DownloadManager is live; after its Dispose the limit is back to 2.
                Assert.Equal(512, System.Net.ServicePointManager.DefaultConnectionLimit);
                // Waits through frames until both download callbacks have stored a result.
                Assert.True(Harness.Frames(() => L["lb_got"] != null && L["lb_err"] != null));
                Assert.Equal("hello", ((WWW)L["lb_got"]).text);
                Assert.Equal(404.0, L["lb_err"]);
                Assert.IsType<NetRequire>(L["lb_net"]);
                Assert.Equal("POST", srv.Hits.Single(h => h.PathAndQuery == "/no").Method);
                Do("DownloadManager.Dispose()");
                Assert.Equal(2, System.Net.ServicePointManager.DefaultConnectionLimit);
                Assert.False(junk);
                Assert.NotNull(view.got);
                l0.onPinch(2.5f);
                // Shake is read from Input.acceleration during one frame, so the chunk's handler
                // sees a.y = 3; the value is reset right after.
                Input.acceleration = new Vector3(0, 3, 0);
                EngineHost.RunFrame();
                Input.acceleration = Vector3.zero;
                Assert.Equal(new object[] { 2.5, 3.0 }, new[] { L["lb_pinch"], L["lb_shake"] });

                // The engine on an object of its own (inactive: the scene's engine stays current), and the dynamic targets.
                eg.SetActive(false);
                // Added to an inactive object so this engine does not replace the scene's.
                var eng = eg.AddComponent<HiAREngineBehaviour>();
                string db = Path.Combine(Harness.Data, "lb-key.db");
                // An empty key file: r[8] expects AddImageTarget to succeed on it, while r[9]
                // expects the path with 'x' appended to fail.
                File.WriteAllText(db, "");
                engine.AddKey(null, "lb-dyn");
                L["lb_eng"] = eng; L["lb_td"] = TartgetDynamic.instance; L["lb_db"] = db; L["lb_reco"] = new RecoResult("lb-dyn");
                // startreco sets isReco, SwitchCamera keeps it, stopreco clears it; ClearDict
                // empties the target map, so GetTargetObj('k') gives nil.
                r = Do(@"local e, td, r = lb_eng, lb_td, {}
                    e:startreco() r[1] = e.isReco e:SwitchCamera() r[2] = e.isReco e:stopreco() r[3] = e.isReco
                    e.isReco = true r[4] = e.isReco e.isReco = false e.isCloud = true r[5] = e.isCloud
                    e:AddTargetObj('k', lb_go) r[6] = e:GetTargetObj('k') == lb_go e:ClearDict() r[7] = e:GetTargetObj('k') == nil
                    r[8] = td:AddImageTarget(lb_db, 'lb-img', 200, 100) r[9] = td:AddImageTarget(lb_db .. 'x', 'lb-none', 1, 1)
                    r[10] = td:AddImageTargetFromGroup(lb_db, 'lb-grp', 2, 2) td:AddFramMarkerTarget(4242)
                    r[11] = td:bindingGameObject(lb_go, 'lb-img') td:OnDynamicReco(lb_reco)
                    return unpack(r, 1, 11)");
                Assert.Equal(new object[] { true, true, false, true, true, true, true, true, false, true, true }, r);
                // One SwitchCamera turns the engine to the front camera.
                Assert.True(eng.frontCamera);
                var img = engine.GetTargetObj("lb-img").GetComponent<LuaImageTarget>();
                Assert.Equal(200f, img.imgWidth);
                // bindingGameObject reparents lb_go under the image target.
                Assert.Same(img.transform, go.transform.parent);
                Assert.Equal("lb-key", engine.GetTargetObj("lb-grp").GetComponent<LuaImageTarget>().Recokey.KeyGroup);
                // The frame marker 4242 becomes a target named "4242" in group FrameMarker.
                Assert.Equal("FrameMarker", engine.GetTargetObj("4242").GetComponent<LuaImageTarget>().Recokey.KeyGroup);

                // A target: its own members, those of ImageTarget and Target found through the base classes, and its video.
                var t = engine.GetTargetObj("lb-dyn").GetComponent<LuaImageTarget>();
                var ren = t.gameObject.AddComponent<MeshRenderer>();
                var ev = new Events();
                var modes = new Modes();
                RecoController.instance.m_iReco = modes;
                string clip = Path.Combine(Harness.Data, "lb-clip.mp4");
                // mvhd holds 12 bytes of version and times, then timescale 1000 and duration 4000,
                // i.e. 4 seconds, which getDuration reports as 4000. tkhd puts 76 bytes before
                // width and height in 16.16 fixed point: 320 by 240.
                File.WriteAllBytes(clip, Box("ftyp", new byte[8]).Concat(Box("moov", Box("mvhd", new byte[12], Be(1000), Be(4000), new byte[80]),
                    Box("trak", Box("tkhd", new byte[76], Be(320 << 16), Be(240 << 16))))).ToArray());
                var vg = new GameObject("lb-video");
                // Kept inactive until AbsolutePath is set, so the player is enabled only with its
                // path in place.
                vg.SetActive(false);
                vg.transform.SetParent(t.transform);
                vg.AddComponent<MeshRenderer>();
                var vp = vg.AddComponent<branerix.VideoPlayer>();
                vp.AbsolutePath = clip;
                vg.SetActive(true);
                string bundles = branerix.ResourceManager.Instance().assetBundlePath;
                Directory.CreateDirectory(bundles);
                File.WriteAllText(Path.Combine(bundles, "lb-dyn.unity3d"), "");
                // Up to 30 frames for the clip header to be read.
                Assert.True(Harness.Frames(() => vp.getDuration() > 0, 30));
                L["lb_t"] = t; L["lb_ev"] = ev; L["lb_pose"] = Matrix4x4.identity; L["lb_v"] = vp; L["lb_cloud"] = new CloudData("lb-cloud");
                L["lb_realeng"] = engine; L["lb_key"] = t.Recokey; L["lb_ttr"] = t.transform; L["lb_tgo"] = t.gameObject;
                L["lb_mat"] = vp.PlayMaterial; L["lb_clip"] = clip; L["lb_ren"] = ren;
                // With imgWidth 400 and imgHeight 100, Update gives Height_Unity 100/400 = 0.25
                // and PixelWidth 400. After seekTo(1500) the position is 1500; Stop sets it back
                // to 0. r[16] and r[17] check that each property and its m_ field read through to
                // each other.
                r = Do(@"local t, v, r = lb_t, lb_v, {}
                    t:OnTargetFound(lb_reco) t:OnTargetTracked(lb_reco, lb_pose) t:OnTargetLost(lb_reco)
                    t:Progress(0.5) t:Unzip() t.tran = lb_ttr t.ren = lb_ren r[1] = t.tran == lb_ttr and t.ren == lb_ren
                    t.imgWidth = 400 t.imgHeight = 100 t:Update() r[2] = t.Height_Unity r[3] = t.PixelWidth
                    t.UnityPixelRatio = 0.25 r[4] = t.unityPixelRatio r[5] = t.DefaultNFTDataIndex r[6] = t.Recokey == lb_key
                    t.nftDataIndex = 2 t.nftDataGroupIndex = 3 t.imageName = 'img' t.keyID_Editor = 'kid' t.keyGroup_Editor = 'g'
                    t._isCenter = true t.PixelHeight = 50 t.Width_Unity = 2 t.Recokey = lb_key
                    t:RegisterILoadBundleEventHandler(lb_ev) t:LoadBundle('') t:downloadBundleFromHiAR(lb_reco)
                    local hs = t:GetHsGameobject('http://127.0.0.1/lb') t:Check(hs) t:ConfigCloudObject(hs)
                    r[7] = t.TargetGameObject == lb_tgo t:DestroyGameOjbect() t:disableTargetMovement()
                    r[8] = t:RemoveBgImg() r[9] = #t:setIdentifyPose(1) t:OnCloudRecognationSuccess(lb_cloud)
                    t:RegisterTrackableEventHandler(lb_ev) r[10] = t:getEngine() == lb_realeng
                    r[11] = v:getDuration() v:seekTo(1500) r[12] = v:getCurrentPosition() v:Pause() v:Stop() r[13] = v:getCurrentPosition()
                    v:playFullScreen() r[14] = t.PlayFullScreen v:playOriginScale() r[15] = t.PlayFullScreen v:Play()
                    v.VideoUrl = 'u' v.IsLoop = false v.AutoPlay = false v.IsLocal = false v.LocalPath = 'p' v.IsTransparent = true
                    r[16] = v.m_webUrl .. tostring(v.m_isLoop) .. tostring(v.m_autoPlay) .. tostring(v.m_isLocal) .. v.m_localPath .. tostring(v.m_isTransparent)
                    v.m_webUrl = 'w' v.m_isLoop = true v.m_autoPlay = true v.m_isLocal = true v.m_localPath = 'q' v.m_isTransparent = false
                    r[17] = v.VideoUrl .. tostring(v.IsLoop) .. tostring(v.AutoPlay) .. tostring(v.IsLocal) .. v.LocalPath .. tostring(v.IsTransparent)
                    r[18] = v.AbsolutePath == lb_clip and v.PlayMaterial == lb_mat and v.m_isFirstCreate
                    v:RegisterLoadVideoEventHandler(lb_ev) v:DownLoadVideo('') v:MulitVideoError() v:FixPlayer() v:OnEnable()
                    return unpack(r, 1, 18)");
                Assert.Equal(new object[] { true, 0.25, 400.0, 0.25, 0.0, true, true, true, 16.0, true, 4000.0, 1500.0, 0.0, true, false,
                    "ufalsefalsefalseptrue", "wtruetruetrueqfalse", true }, r);
                Assert.Equal(new[] { "found lb-dyn", "tracked lb-dyn", "lost lb-dyn" }, modes.Log);
                Assert.Equal(new[] { "start", "error url is null or empty", "start", "error url is null or empty", "complete", "complete",
                    "vstart", "verror url is null or empty" }, ev.Log);
                // The video's renderer is still off right after the chunk; the next assert waits
                // up to 10 frames for it to turn on.
                Assert.Equal(new object[] { 0.5f, true, 2, 3, "img", "kid", "g", true, 50f, 2f, false },
                    new object[] { t.progress, t.unzipping, t.nftDataIndex, t.nftDataGroupIndex, t.imageName, t.keyID_Editor, t.keyGroup_Editor, t._isCenter,
                        t.PixelHeight, t.Width_Unity, vg.GetComponent<Renderer>().enabled });
                Assert.True(Harness.Frames(() => vg.GetComponent<Renderer>().enabled, 10));
                // Marking the key lost and running a frame makes the target report OnTargetLost to
                // the registered handler.
                t.Recokey.Status = KeyStatus.LOST;
                EngineHost.RunFrame();
                Assert.Equal("lost lb-dyn", ev.Log.Last());
                Assert.Null(t.GetComponent<MeshRenderer>());
                // The field is private to Target, so it is read by reflection;
                // disableTargetMovement left it false.
                Assert.False((bool)typeof(Target).GetField("_canTargetMove", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(t));
                Do("lb_t:SetState(false, true, false)");
                // SetState(false, true, false) leaves the target detected but not tracked, with
                // its video object inactive.
                Assert.True(t.detected && !t.tracked && !vg.activeSelf);
                Do("lb_t:ShowModelGameObject() lb_t:enableTargetMovement() lb_t:HideModelGameObject()");
                Assert.True(vg.activeSelf);
                EngineHost.RunFrame();
                // A destroyed Unity object converts to false, so this checks the target is gone
                // after the frame.
                Assert.False(t);
            }
            finally
            {
                // Restores the recognition interface and the UnityPlayer host, stops the server
                // and destroys every target and object made here, then runs a frame.
                RecoController.instance.m_iReco = was;
                AndroidJavaObject.Register("com.unity3d.player.UnityPlayer", new UnityPlayerHost());
                srv.Dispose();
                foreach (var k in new[] { "lb-img", "lb-grp", "4242", "lb-dyn" }) UnityEngine.Object.DestroyImmediate(engine.GetTargetObj(k));
                UnityEngine.Object.DestroyImmediate(eg);
                EngineHost.RunFrame();
            }
        }

        /// <summary>A wrong argument count or a variable with no setter is a Lua error; a wrong type or a C# exception errors with the message; __eq compares as the engine does.</summary>
        [Fact]
        public void ErrorsCarryTheMessageAndEqualityFollowsTheEngine()
        {
            Harness.App();
            var a = new GameObject("lb-a").AddComponent<ExtraEventListener>();
            var b = new GameObject("lb-b").AddComponent<ExtraEventListener>();
            var off = new GameObject("lb-off");
            off.SetActive(false);
            var L = Lua;
            L["lb_a"] = a; L["lb_b"] = b; L["lb_eng"] = HiAREngine.instance; L["lb_v"] = off.AddComponent<branerix.VideoPlayer>();
            L["lb_api"] = GameObject.Find("UnityAPI").GetComponent<UnityAPI>();
            object[] r;
            // With no UnityPlayer registered, NativeApi fails with the off-device message; the
            // finally block registers it again.
            AndroidJavaObject.Unregister("com.unity3d.player.UnityPlayer");
            try
            {
                // e strips a "name:line: " prefix, e.g. "chunk:2: msg" becomes "msg"; the or
                // expression keeps only gsub's first result, so the replacement count is not
                // returned. fails only reports whether an error was raised.
                r = Do(@"local function e(f) local ok, m = pcall(f) return ok and 'no error' or m:gsub('^[^:]*:%d+: ', '') end
                    local function fails(f) return not pcall(f) end
                    return fails(function() lb_eng:GetTargetObj() end), e(function() lb_eng:AddTargetObj('k', 5) end),
                        e(function() lb_eng.isCloud = 'yes' end), e(function() lb_api.NativeApi('{}') end),
                        e(function() ExtraEventListener.Get(lb_api) end), e(function() DownloadManager.New(1) end),
                        e(function() DownloadManager.Require('u', false, '', false, nil, 5, nil) end),
                        fails(function() DialogType.Top = 1 end), fails(function() lb_v.PlayMaterial = nil end),
                        lb_a == lb_b, tostring(lb_a)");
            }
            finally
            {
                AndroidJavaObject.Register("com.unity3d.player.UnityPlayer", new UnityPlayerHost());
            }
            // The two live listeners are different objects, so lb_a == lb_b is false.
            Assert.Equal(new object[] { true, "bad argument #3 (UnityEngine.GameObject expected, got number)",
                "bad argument #2 (boolean expected, got string)", "AndroidJavaClass com.unity3d.player.UnityPlayer: no Java VM off-device",
                "invalid arguments to method: ExtraEventListener.Get", "invalid arguments to ctor method: DownloadManager.New",
                "bad argument #6 (System.Action<System.Object> expected, got number)", true, true, false, a.ToString() }, r);
            UnityEngine.Object.DestroyImmediate(a.gameObject);
            UnityEngine.Object.DestroyImmediate(b.gameObject);
            UnityEngine.Object.DestroyImmediate(off);
            // Once both are destroyed they compare equal, as Unity treats destroyed objects as
            // equal to null.
            Assert.Equal(true, Do("return lb_a == lb_b")[0]);
            // An extra argument to stopreco surfaces in C# as a LuaException.
            Assert.Throws<LuaException>(() => Do("lb_eng:stopreco(1)"));
        }

        /// <summary>
        /// One argument for each parameter type the registered delegates use; any other type gets
        /// null.
        /// </summary>
        static object Sample(Type t, GameObject go, LuaTable table)
        {
            if (t == typeof(string) || t == typeof(object)) return "s";
            if (t == typeof(int)) return 7;
            if (t == typeof(float)) return 1.5f;
            if (t == typeof(bool)) return true;
            if (t == typeof(char)) return 'x';
            if (t == typeof(Vector3)) return new Vector3(1, 2, 3);
            if (t == typeof(float[])) return new[] { 1f, 2f };
            if (t == typeof(LogType)) return LogType.Warning;
            if (t == typeof(GameObject)) return go;
            return t == typeof(LuaTable) ? table : null;
        }

        /// <summary>Every registered type is made from a Lua function (its arguments in order) or from none (does nothing); RemoveDelegate takes back the first handler of a function.</summary>
        [Fact]
        public void DelegateFactoryBuildsEveryRegisteredTypeAndRemovesByFunction()
        {
            Harness.App();
            var L = Lua;
            // lb_f records its argument count and first argument and returns 65.7; lb_fa and lb_fb
            // append their letters to lb_calls.
            Do("function lb_f(...) lb_n, lb_first = select('#', ...), ... return 65.7 end lb_calls = '' function lb_fa() lb_calls = lb_calls .. 'a' end function lb_fb() lb_calls = lb_calls .. 'b' end");
            var go = new GameObject("lb-del");
            var table = (LuaTable)Do("return {}")[0];
            // Sixteen registered types; the loop calls each once with a Lua function and once with
            // none.
            Assert.Equal(16, DelegateFactory.dict.Count);
            foreach (var type in DelegateFactory.dict.Keys)
            {
                var ps = type.GetMethod("Invoke").GetParameters();
                var args = ps.Select(p => Sample(p.ParameterType, go, table)).ToArray();
                var d = DelegateFactory.CreateDelegate(type, (LuaFunction)L["lb_f"]);
                Assert.Same(type, d.GetType());
                object ret = d.DynamicInvoke(args), none = DelegateFactory.CreateDelegate(type).DynamicInvoke(args);
                // The Lua function must see exactly as many arguments as Invoke declares.
                Assert.Equal((double)ps.Length, L["lb_n"]);
                object first = args.Length > 0 ? args[0] : null, got = L["lb_first"];
                // A Vector3 reaches Lua with y readable as 2.0, a float[] as a table whose [2] is
                // 2.0, a char as its code number.
                if (first is Vector3) Assert.Equal(2.0, L["lb_first.y"]);
                else if (first is float[]) Assert.Equal(2.0, ((LuaTable)got)[2]);
                else if (first is int || first is float || first is char) Assert.Equal(Convert.ToDouble(first is char ? (int)(char)first : first), got);
                else Assert.Equal(first, got);
                // Only OnValidateInput returns a value: 65.7 becomes char 65, 'A', and the
                // function-less delegate returns '\0'; the other types return nothing, seen as
                // null.
                Assert.Equal(type == typeof(UnityEngine.UI.InputField.OnValidateInput) ? new object[] { 'A', '\0' } : new object[] { null, null }, new[] { ret, none });
            }
            // Types outside the dictionary throw with this message.
            Assert.Equal("Delegate System.Action<System.Int32> not register", Assert.Throws<LuaException>(() => DelegateFactory.CreateDelegate(typeof(Action<int>))).Message);

            int cs = 0;
            // Chain fa, fb, a C# lambda, fa; removing fa takes only the first, leaving fb, the
            // lambda, fa: calls "ba", cs 1, three handlers.
            var all = (Action)DelegateFactory.CreateDelegate(typeof(Action), (LuaFunction)L["lb_fa"]) + (Action)DelegateFactory.CreateDelegate(typeof(Action), (LuaFunction)L["lb_fb"])
                + (() => cs++) + (Action)DelegateFactory.CreateDelegate(typeof(Action), (LuaFunction)L["lb_fa"]);
            all = (Action)DelegateFactory.RemoveDelegate(all, (LuaFunction)L["lb_fa"]);
            all();
            Assert.Equal("ba", L["lb_calls"]);
            Assert.Equal(new[] { 1, 3 }, new[] { cs, all.GetInvocationList().Length });
            var fb = (LuaFunction)L["lb_fb"];
            // Removing the only handler leaves nothing, so the result is null.
            Assert.Null(DelegateFactory.RemoveDelegate(DelegateFactory.CreateDelegate(typeof(Action), fb), fb));
            UnityEngine.Object.DestroyImmediate(go);
        }
    }
}
