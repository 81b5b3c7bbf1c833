/*
 * Drives recognition mode switching through RecoController and the engine flags. It also follows
 * target events from the see and lose console commands down to the current mode's Lua or C#
 * handlers, and builds dynamic targets through TartgetDynamic. SwitchTo waits on the done callback
 * of SwitchInterface. InCase installs a temporary case 9100 in single mode, and afterwards
 * restores the Lua handlers, the base mode and the previous case. Record swaps the mode's handlers
 * for loggers so a test sees the order of found, tracked and lost events.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Lorvevio;
using LuaFramework;
using LuaInterface;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class RecognitionTests
    {
        /// <summary>
        /// Cast to HiAREngineBehaviour for the isReco, isCloud and frontCamera flags that the tests
        /// read.
        /// </summary>
        static HiAREngineBehaviour Engine { get { return (HiAREngineBehaviour)HiAREngine.instance; } }
        static RecoController Reco { get { return RecoController.instance; } }

        /// <summary>Switches through RecoController and runs frames until the mode is T.</summary>
        static void SwitchTo<T>(string name) where T : RecoInterface
        {
            bool done = false;
            // The failure callback is null here; 10 frames leave room for the swap, which comes a
            // couple of frames after the call.
            Reco.SwitchInterface(name, o => done = true, null);
            Assert.True(Harness.Frames(() => done, 10));
            Assert.IsType<T>(Reco.m_iReco);
        }

        /// <summary>A key database folder under the data folder holding keyId.db for each key.</summary>
        static string Db(params string[] keyIds)
        {
            string dir = Path.Combine(Harness.Data, "recodb");
            Directory.CreateDirectory(dir);
            // The tests never read the content; what matters is that keyId.db exists, because a
            // folder without it makes AddImageTarget fail.
            foreach (var k in keyIds) File.WriteAllText(Path.Combine(dir, k + ".db"), "key");
            return dir;
        }

        static LuaTable Module(string name)
        {
            // Goes through _G.require, which returns the cached module table, so changing a field
            // on it changes what the running modes call.
            return (LuaTable)AppFacade.Instance.GetManager<LuaManager>("LuaManager").CallFunction("_G.require", name)[0];
        }

        [Fact]
        public void SwitchInterfaceStopsSetsUpAndRestartsRecognition()
        {
            Harness.App();
            // RecordingHost captures the API messages the app sends, read back with Api(code).
            using (var host = new RecordingHost())
            {
                RecoInterface old = Reco.m_iReco;
                SwitchTo<SingleCase>("single");
                Assert.True(Engine.isReco && !Engine.isCloud);
                // Each mode's Lua table carries an active flag: it is set on the new mode and
                // cleared on the one left.
                Assert.Equal(true, Reco.m_iReco.luaInterface["active"]);
                Assert.Equal(false, old.luaInterface["active"]);

                // Recognition stops at once and the modes swap two frames later.
                var done = new List<object>();
                RecoInterface single = Reco.m_iReco;
                Reco.SwitchInterface("cloud", done.Add, null);
                // isReco drops at the call itself, before any frame runs.
                Assert.False(Engine.isReco);
                EngineHost.RunFrame();
                Assert.Same(single, Reco.m_iReco);
                Assert.False(Engine.isReco);
                Assert.True(Harness.Frames(() => Reco.m_iReco is CloudReco, 5));
                Assert.True(Engine.isReco && Engine.isCloud);
                Assert.Single(done);
                Assert.Equal(false, single.luaInterface["active"]);
                // Entering cloud mode sends API 101000 once, with a prompt string as its Args.
                Assert.Equal("对准识别图扫描", (string)host.Api("101000").Single()["Args"]);

                SwitchTo<SingleCase>("single");
                Assert.True(Engine.isReco && !Engine.isCloud);
                // Coming back to single mode sends 101001 exactly once.
                Assert.Single(host.Api("101001"));
                SwitchTo<BaseInterface>("base");
                Assert.False(Engine.isReco || Engine.isCloud);
            }
        }

        [Fact]
        public void UnknownNamesFallBackToBaseWhichKeepsRecognitionStopped()
        {
            Harness.App();
            SwitchTo<SingleCase>("single");
            // An unknown name with no callbacks ends in BaseInterface within 10 frames.
            Reco.SwitchInterface("nonsense", null, null);
            Assert.True(Harness.Frames(() => Reco.m_iReco is BaseInterface, 10));
            Assert.False(Engine.isReco);
        }

        [Fact]
        public void ApiLockAnswers100AndFailedSetupsLeaveThePreviousMode()
        {
            Harness.App();
            var codes = new List<object>();
            // Under apilock, SwitchInterface throws and reports code 100 to the failure callback.
            // The finally clears the lock even if the assert fails.
            Reco.apilock = true;
            try { Assert.ThrowsAny<Exception>(() => Reco.SwitchInterface("single", null, codes.Add)); }
            finally { Reco.apilock = false; }
            EngineHost.RunFrames(3);
            Assert.IsType<BaseInterface>(Reco.m_iReco);

            // loadstring compiles a function that raises an error, and that function stands in the
            // place of Setup.
            LuaFunction fail = (LuaFunction)AppFacade.Instance.GetManager<LuaManager>("LuaManager").CallFunction("loadstring", "error('setup failed')")[0];
            // Breaks the single mode's Setup first, then the base mode's. Each failed switch calls
            // only the failure callback and leaves BaseInterface with recognition off.
            foreach (var mod in new[] { "Core.Script.Recognition.SingleInterface", "Core.Script.Recognition.BaseInterface" })
            {
                LuaTable table = Module(mod);
                object setup = table["Setup"];
                // The original Setup is put back in finally, because the cached module table is
                // shared with every later test.
                table["Setup"] = fail;
                try
                {
                    var ok = new List<object>();
                    Reco.SwitchInterface("single", ok.Add, codes.Add);
                    EngineHost.RunFrames(3);
                    Assert.Empty(ok);
                }
                finally { table["Setup"] = setup; }
                Assert.IsType<BaseInterface>(Reco.m_iReco);
                Assert.False(Engine.isReco);
            }
            // 102: the new mode failed to set up; 101: the old one failed to leave.
            Assert.Equal(new object[] { 100, 102, 101 }, codes);
        }

        [Fact]
        public void CameraSwitchAndPauseKeepRecognitionAsItWas()
        {
            Harness.App();
            SwitchTo<SingleCase>("single");
            bool front = Engine.frontCamera;
            // In single mode a camera switch flips frontCamera and keeps recognition running.
            CUnityRoot.instance.SwitchCamera();
            Assert.True(Engine.frontCamera != front && Engine.isReco);
            CUnityRoot.instance.SwitchCamera();
            Assert.Equal(front, Engine.frontCamera);

            // pause stops recognition and resume restarts it, because it was running; in base mode
            // the same commands leave it off.
            Program.Command("pause");
            Assert.False(Engine.isReco);
            Program.Command("resume");
            Assert.True(Engine.isReco);

            SwitchTo<BaseInterface>("base");
            CUnityRoot.instance.SwitchCamera();
            Assert.False(Engine.isReco);
            CUnityRoot.instance.SwitchCamera();
            Program.Command("pause");
            Program.Command("resume");
            Assert.False(Engine.isReco);
        }

        /// <summary>Records the current mode's RecoCall delegates as "event key".</summary>
        static List<string> Record(List<GameObject> objs)
        {
            var log = new List<string>();
            RecoInterface mode = Reco.m_iReco;
            // objs collects the GameObject passed with found and lost, so the caller can check
            // that it is the target.
            mode.OnFound = (t, r, g) => { log.Add("found " + r.KeyId); objs.Add(g); };
            // Repeated tracked events for the same key fold into one entry, so a log shows tracked
            // once however many frames the target stays.
            mode.OnTracked = (t, r, g) => { if (log[log.Count - 1] != "tracked " + r.KeyId) log.Add("tracked " + r.KeyId); };
            mode.OnLost = (t, r, g) => { log.Add("lost " + r.KeyId); objs.Add(g); };
            return log;
        }

        static void InCase(Action test, params string[] keyIds)
        {
            // Saves the current case so the finally can switch back to it.
            int before = DataBase.instance.CaseId;
            // Builds one case instance per key; only the listed keys belong to case 9100, so
            // events for other keys are dropped.
            string targets = string.Join(",", Array.ConvertAll(keyIds, k =>
                "{\"targetId\":\"" + k + "\",\"name\":\"n\",\"resource\":[{\"resourceData\":\"http://127.0.0.1/c.zip\"}]}"));
            DataBase.instance.AddCase(9100, "{\"id\":9100,\"name\":\"t\",\"instance\":[" + targets + "]}");
            DataBase.instance.SwitchCase(9100);
            // Switching through the API command takes effect at once, which the IsType check right
            // after relies on.
            Program.Command("api " + RecordingHost.Msg("400100", "single"));
            RecoInterface mode = Reco.m_iReco;
            // Keeps the Lua handlers so a test may replace them and the finally can put them back.
            RecoCall[] lua = { mode.OnFound, mode.OnTracked, mode.OnLost };
            try
            {
                Assert.IsType<SingleCase>(mode);
                test();
            }
            finally
            {
                mode.OnFound = lua[0]; mode.OnTracked = lua[1]; mode.OnLost = lua[2];
                // Leaves in base mode and removes the case, so the next test starts with neither.
                Program.Command("api " + RecordingHost.Msg("400100", "base"));
                DataBase.instance.SwitchCase(before);
                DataBase.instance.RemoveCase(9100);
            }
        }

        [Fact]
        public void SeeAndLoseReachTheCurrentModeThroughTheTarget()
        {
            Harness.App();
            // AddImageTarget creates the engine's target object for rk1; every handler call is
            // expected to pass this same object.
            Assert.True(TartgetDynamic.instance.AddImageTarget(Db("rk1"), "rk1", 400, 300));
            GameObject target = Engine.GetTargetObj("rk1");
            InCase(() =>
            {
                // The Lua single mode's own handlers log the key.
                var output = new StringWriter();
                // Console output is redirected to catch what the Lua handlers print, and it is
                // restored in finally.
                TextWriter was = Console.Out;
                Console.SetOut(output);
                try { Program.Command("see rk1"); Program.Command("lose rk1"); }
                finally { Console.SetOut(was); }
                // Line endings are normalised, and other lines may come between found and lost.
                Assert.Matches("(?s)found: rk1\n.*lost: rk1\n", output.ToString().Replace("\r", ""));

                var objs = new List<GameObject>();
                var log = Record(objs);
                Program.Command("see rk1");
                Program.Command("lose rk1");
                // see gives found followed by tracked; lose gives lost.
                Assert.Equal(new[] { "found rk1", "tracked rk1", "lost rk1" }, log);
                Assert.All(objs, g => Assert.Same(target, g));
            }, "rk1");
        }

        [Fact]
        public void EventsOutsideTheCaseAreDroppedAndShadowFollowsOnlyWithRecieveShadow()
        {
            Harness.App();
            string db = Db("rk2", "rk3");
            TartgetDynamic.instance.AddImageTarget(db, "rk2", 400, 300);
            TartgetDynamic.instance.AddImageTarget(db, "rk3", 400, 300);
            // A renderer is given to the target's LuaImageTarget as ren, the one that the shadow
            // setting switches.
            Renderer ren = Engine.GetTargetObj("rk2").AddComponent<MeshRenderer>();
            Engine.GetTargetObj("rk2").GetComponent<LuaImageTarget>().ren = ren;
            // Saved and restored because RecieveShadow is a global setting.
            bool shadow = AppConst.RecieveShadow;
            InCase(() =>
            {
                var log = Record(new List<GameObject>());
                try
                {
                    AppConst.RecieveShadow = true;
                    ren.enabled = false;
                    Program.Command("see rk2");
                    // rk3 is not in the case, so its see and lose reach no handler and do not
                    // touch rk2's renderer.
                    Program.Command("see rk3");
                    Assert.True(ren.enabled);
                    Program.Command("lose rk2");
                    Program.Command("lose rk3");
                    Assert.False(ren.enabled);

                    // With RecieveShadow off, see and lose leave the renderer as it is.
                    AppConst.RecieveShadow = false;
                    Program.Command("see rk2");
                    Assert.False(ren.enabled);
                    ren.enabled = true;
                    Program.Command("lose rk2");
                    Assert.True(ren.enabled);
                }
                finally { AppConst.RecieveShadow = shadow; }
                Assert.DoesNotContain(log, e => e.EndsWith("rk3"));
                Assert.Equal(new[] { "found rk2", "tracked rk2", "lost rk2", "found rk2", "tracked rk2", "lost rk2" }, log);
            }, "rk2");
        }

        [Fact]
        public void DynamicTargetsFromKeyDatabasesAndCloudResults()
        {
            Harness.App();
            var dyn = TartgetDynamic.instance;
            // A group database file kept apart from the key files; its name without the extension,
            // grp, becomes the KeyGroup.
            string group = Path.Combine(Db(), "grp.db");
            File.WriteAllText(group, "keys");
            Assert.True(dyn.AddImageTarget(Db("dk1"), "dk1", 400, 300));
            Assert.True(dyn.AddDynamicTarget(Db("dk2"), "dk2", 10, 20));
            Assert.True(dyn.AddImageTargetFromGroup(group, "dk3", 10, 20));
            // A frame marker target is named by its number and grouped as FrameMarker.
            dyn.AddFramMarkerTarget(9017);
            var t1 = Engine.GetTargetObj("dk1").GetComponent<LuaImageTarget>();
            // Name and image name both come from the key id; width and height are kept as given.
            Assert.Equal("dk1 dk1 400 300", t1.name + " " + t1.imageName + " " + t1.imgWidth + " " + t1.imgHeight);
            Assert.Same(HiAREngine.instance.GetKey("dk1"), t1.Recokey);
            Assert.False(t1.Recokey.IsDynamicLoad);
            Assert.True(Engine.GetTargetObj("dk2").GetComponent<LuaImageTarget>().Recokey.IsDynamicLoad);
            Assert.Equal("grp", Engine.GetTargetObj("dk3").GetComponent<LuaImageTarget>().Recokey.KeyGroup);
            Assert.Equal("FrameMarker", Engine.GetTargetObj("9017").GetComponent<LuaImageTarget>().Recokey.KeyGroup);

            var content = new GameObject("content");
            // Binding parents the content under the key's target.
            Assert.True(dyn.bindingGameObject(content, "dk1"));
            Assert.Same(t1.transform, content.transform.parent);

            // A cloud result becomes a target, and its found event reaches the cloud mode (offline: the host's local case).
            using (var host = new RecordingHost { Network = 0 })
            {
                // A key seen in cloud mode gets a LuaImageTarget although it was never added. Its
                // found event reaches the cloud mode, which sends API 100300 with the key id.
                SwitchTo<CloudReco>("cloud");
                try
                {
                    Program.Command("see cloudk1");
                    Program.Command("lose cloudk1");
                    Assert.NotNull(Engine.GetTargetObj("cloudk1").GetComponent<LuaImageTarget>());
                    Assert.Equal("cloudk1", (string)host.Api("100300")[0]["Args"]);
                }
                finally { SwitchTo<BaseInterface>("base"); }
            }
        }

        [Fact]
        public void MissingDatabaseAddsNothingAndAKeyKeepsItsTarget()
        {
            Harness.App();
            var dyn = TartgetDynamic.instance;
            // A folder with no database gives false and creates no target, so binding to that key
            // fails and leaves the content unparented.
            Assert.False(dyn.AddImageTarget(Path.Combine(Harness.Data, "nodb"), "mk0", 1, 1));
            Assert.True(Engine.GetTargetObj("mk0") == null);
            var content = new GameObject("content");
            Assert.False(dyn.bindingGameObject(content, "mk0"));
            Assert.Null(content.transform.parent);

            string db = Db("mk1");
            dyn.AddImageTarget(db, "mk1", 1, 1);
            GameObject first = Engine.GetTargetObj("mk1");
            // Adding the same key again succeeds without creating a new object.
            Assert.True(dyn.AddImageTarget(db, "mk1", 1, 1));
            Assert.Same(first, Engine.GetTargetObj("mk1"));
            // Destroy takes effect at the end of the frame. After that the engine returns no
            // object, and the == null check uses Unity's equality, which treats a destroyed object
            // as null.
            UnityEngine.Object.Destroy(first);
            EngineHost.RunFrame();
            Assert.True(Engine.GetTargetObj("mk1") == null);
            // A fresh add then creates a new object.
            Assert.True(dyn.AddImageTarget(db, "mk1", 1, 1));
            Assert.True(Engine.GetTargetObj("mk1") != null && Engine.GetTargetObj("mk1") != first);
        }
    }
}
