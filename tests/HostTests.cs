/*
 * Stands in for the Android host activity and checks what the app sends it. RecordingHost
 * registers itself under the UnityPlayer class name, so the app's NativeApi, MsgToMsg and
 * OnActionCallBack calls land in its Calls list. Disposing it registers a fresh UnityPlayerHost.
 * HostTests drives UnityAPI through Program.Command or API directly and covers interface
 * switching, the back key, garbage collection, failure reports, debug mode, host utilities,
 * screenshot paths and Token.Sign. Shared statics such as AppConst._DebugMode and
 * Application.platform are restored in finally blocks, because every test runs in the same started
 * app.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using LitJson;
using Lorvevio;
using LuaFramework;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>A host activity that records what the app tells it; registered until disposed.</summary>
    public class RecordingHost : IDisposable
    {
        /// <summary>
        /// The Java class name the app looks up. Registering under it routes the app's host calls
        /// to this object, and currentActivity returns the same object.
        /// </summary>
        const string Player = "com.unity3d.player.UnityPlayer";
        public readonly List<string> Calls = new List<string>();
        /// <summary>The answer to the network status request (100500).</summary>
        public int Network = 1;
        /// <summary>The answer to MsgToMsg.</summary>
        public string Reply;
        public RecordingHost currentActivity { get { return this; } }

        public RecordingHost() { AndroidJavaObject.Register(Player, this); }
        /// <summary>
        /// Each call is recorded. A network status request (ApiID 100500) gets Network, and every
        /// other request gets 1.
        /// </summary>
        public int NativeApi(string json) { Calls.Add(json); return json.Contains("\"100500\"") ? Network : 1; }
        public virtual string MsgToMsg(string json) { Calls.Add(json); return Reply; }
        /// <summary>
        /// Recorded as "code des", for example "500 des999999" for an unknown ApiID.
        /// </summary>
        public void OnActionCallBack(int code, string des) { Calls.Add(code + " " + des); }
        public virtual void Dispose() { AndroidJavaObject.Register(Player, new UnityPlayerHost()); }

        /// <summary>The messages with this ApiID, parsed.</summary>
        public List<JsonData> Api(string id)
        {
            // The match is on the exact text "ApiID":"id", with no space after the colon, so it
            // depends on how the app serialises its messages.
            return Calls.Where(c => c.Contains("\"ApiID\":\"" + id + "\"")).Select(c => JsonMapper.ToObject(c)).ToList();
        }

        /// <summary>A host message as UnityAPI.API gets it.</summary>
        public static string Msg(string id, string args) { return "{\"ApiID\":\"" + id + "\",\"ApiDes\":\"des" + id + "\",\"Args\":\"" + args + "\"}"; }
    }

    public class HostTests
    {
        [Fact]
        public void ApiReachesLuaBackKeyAndMemoryCallReachTheHost()
        {
            Harness.App();
            using (var host = new RecordingHost())
            {
                // 400100 switches the interface named in Args. Entering cloud is expected to tell
                // the host 101000, and entering base 101001.
                Program.Command("api " + RecordingHost.Msg("400100", "cloud"));
                Assert.True(Harness.Frames(() => RecoController.instance.m_iReco is CloudReco, 10));
                Assert.Single(host.Api("101000"));
                Program.Command("api " + RecordingHost.Msg("400100", "base"));
                Assert.True(Harness.Frames(() => RecoController.instance.m_iReco is BaseInterface, 10));
                Assert.Single(host.Api("101001"));

                // The back key held for three frames.
                Input.PressKey(KeyCode.Escape);
                EngineHost.RunFrames(3);
                Input.ReleaseKey(KeyCode.Escape);
                EngineHost.RunFrames(2);
                // Keeps the back-key messages and expects one 200100, three 200101 and one 200102
                // for a key held three frames and then released.
                var back = host.Calls.Where(c => c.Contains("\"20010")).Select(c => (string)JsonMapper.ToObject(c)["ApiID"]);
                Assert.Equal(new[] { "200100", "200101", "200101", "200101", "200102" }, back);
                Assert.DoesNotContain(host.Calls, c => c.StartsWith("500"));

                var garbage = new[] { new GameObject("g1"), new GameObject("g2"), new GameObject("g3") };
                foreach (var g in garbage) LuaFramework.ResourceManager.instance.Garbage.Enqueue(g);
                // MemoryCall is expected to empty the whole garbage queue, with the objects gone
                // after one frame.
                GameObject.Find("UnityAPI").GetComponent<UnityAPI>().MemoryCall();
                EngineHost.RunFrame();
                Assert.All(garbage, g => Assert.True(g == null));
            }
        }

        [Fact]
        public void LuaFailureAnswers500WithApiDes()
        {
            Harness.App();
            var api = GameObject.Find("UnityAPI").GetComponent<UnityAPI>();
            using (var host = new RecordingHost())
            {
                // An unknown ApiID is answered through OnActionCallBack with 500 and the message's
                // ApiDes.
                api.API(RecordingHost.Msg("999999", ""));
                Assert.Equal(new[] { "500 des999999" }, host.Calls);

                // A C# failure under the Lua handler: a locked switch throws.
                RecoController.instance.apilock = true;
                try { api.API(RecordingHost.Msg("400100", "single")); }
                finally { RecoController.instance.apilock = false; }
                Assert.Equal("500 des400100", host.Calls.Last());
                // After the failed switch, the interface is expected to stay BaseInterface.
                EngineHost.RunFrames(3);
                Assert.IsType<BaseInterface>(RecoController.instance.m_iReco);
            }
        }

        [Fact]
        public void DebugModeAnswersLocallyHostModeAsksTheHost()
        {
            Harness.App();
            using (var host = new RecordingHost { Reply = "reply" })
            {
                AppConst._DebugMode = true;
                try
                {
                    // In debug mode, NativeApi answers 1 and MsgToMsg answers null without
                    // reaching the host, and the same holds for callbacks, API and WebView, as the
                    // empty Calls shows.
                    Assert.Equal(1, UnityAPI.NativeApi("{}"));
                    Assert.Null(UnityAPI.MsgToMsg("{}"));
                    UnityAPI.OnActionCallBack(0, "x");
                    GameObject.Find("UnityAPI").GetComponent<UnityAPI>().API(RecordingHost.Msg("999999", ""));
                    Lorvevio.Util.WebView("http://127.0.0.1/page", 10, 20);
                    // WebView opens the URL through Application instead of messaging the host.
                    Assert.Equal("http://127.0.0.1/page", Application.openedUrls.Last());
                    host.Network = 0;
                    // Here NetCore.Require follows Application.internetReachability and ignores
                    // the host's Network answer.
                    Assert.True(NetCore.Require());
                    Application.internetReachability = NetworkReachability.NotReachable;
                    Assert.False(NetCore.Require());
                    Assert.Empty(host.Calls);
                }
                finally
                {
                    AppConst._DebugMode = false;
                    Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
                }
                // Outside debug mode, replies and callbacks go through the host.
                Assert.Equal("reply", UnityAPI.MsgToMsg("{}"));
                UnityAPI.OnActionCallBack(7, "y");
                Assert.Equal("7 y", host.Calls.Last());
                Assert.False(NetCore.Require());
                host.Network = 1;
                Assert.True(NetCore.Require());
                // Both Require calls made after debug mode ended asked the host.
                Assert.Equal(2, host.Api("100500").Count);
            }
        }

        [Fact]
        public void HostUtilitiesTellTheHost()
        {
            Harness.App();
            using (var host = new RecordingHost())
            {
                // The platform is set to Android for the capture, then restored in finally because
                // it is a shared static.
                Application.platform = RuntimePlatform.Android;
                try { Lorvevio.Util.ScreenShot("shot"); }
                finally { Application.platform = RuntimePlatform.WindowsEditor; }
                // The action callback with code 0 and the description comes first, and the 100200
                // message's Args is a path to a file that exists.
                Assert.Equal("0 shot", host.Calls[0]);
                Assert.True(File.Exists((string)host.Api("100200").Single()["Args"]));

                Lorvevio.Util.WebView("http://127.0.0.1/page", 10, 20);
                JsonData web = host.Api("300000").Single()["Args"];
                // The WebView message's Args is an object with Url, Height and Width.
                Assert.Equal("http://127.0.0.1/page 10 20", (string)web["Url"] + " " + (int)web["Height"] + " " + (int)web["Width"]);
                Lorvevio.Util.JumpBack();
                Assert.Single(host.Api("101200"));
                Lorvevio.Util.Toast("hello");
                Assert.Equal("hello", (string)host.Api("101300").Single()["Args"]);
            }
            // Only the last extension is dropped, so dots in folder names do not matter.
            Assert.Equal("clip", Lorvevio.Util.FileName("/a/b.c/clip.mp4"));
            // Util.Time is Unix time in milliseconds, expected at or up to a second before now.
            Assert.InRange(Lorvevio.Util.Time() - DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), -1000, 1);
            // An HMAC-SHA1 digest is 20 bytes long, so the Base64 string decodes to 20 bytes.
            Assert.Equal(20, Convert.FromBase64String(Token.Sign("1500000000", "abc")).Length);
        }

        [Fact]
        public void ScreenShotPathDropsRuntimedirAndAFailedCaptureAnswers200()
        {
            Harness.App();
            using (var host = new RecordingHost())
            {
                long before = AppConst.GetTimeStamp(false);
                Application.platform = RuntimePlatform.Android;
                try { Lorvevio.Util.ScreenShot("a"); }
                finally { Application.platform = RuntimePlatform.WindowsEditor; }
                string path = (string)host.Api("100200").Single()["Args"];
                string dir = Application.persistentDataPath + "/runtimedir/Package/Saveshot/";
                Assert.StartsWith(dir, path);
                // The file is named by its timestamp, so it must fall between the stamps read
                // before and after the capture.
                Assert.InRange(long.Parse(Path.GetFileNameWithoutExtension(path)), before, AppConst.GetTimeStamp(false));
                Assert.Equal(".png", Path.GetExtension(path));

                // Off the device the capture path is rooted at "/runtimedir", which does not exist.
                host.Calls.Clear();
                Lorvevio.Util.ScreenShot("b");
                // A failed capture is reported as 200 with the description.
                Assert.Equal(new[] { "200 b" }, host.Calls);
            }
        }

        [Fact]
        public void TokenSignSortsItsInput()
        {
            Harness.App();
            // Both argument orders are expected to sign "1500000000lorveviozz", which is the two
            // inputs and "lorvevio" in ascending order, joined. Changing one input changes the
            // signature.
            string expected = Convert.ToBase64String(new HMACSHA1(Encoding.UTF8.GetBytes("YOUR_HMAC_KEY"))
                .ComputeHash(Encoding.UTF8.GetBytes("1500000000lorveviozz")));
            Assert.Equal(expected, Token.Sign("zz", "1500000000"));
            Assert.Equal(expected, Token.Sign("1500000000", "zz"));
            Assert.NotEqual(expected, Token.Sign("1500000000", "aa"));
        }
    }
}
