/*
 * Exercises the case-loading path against the one app that Harness starts. It covers CasePipeline
 * from key download through bundle to the single-case interface, BundleLoader's local shortcuts,
 * SourceManager's texture and key downloads, DataBase and CaseData lookups, Zip's background unzip
 * and ResourceManager's bundle pools. Tests that need the network or the host wrap an Env, whose
 * local server serves routed zips built by Pack or Harness.Zip. Harness.Frames pumps engine frames
 * until a condition holds, so asynchronous callbacks are awaited by polling the variables they
 * set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using Lorvevio;
using LuaInterface;
using UnityEngine;
using Xunit;
using RM = LuaFramework.ResourceManager;

namespace Tests
{
    /// <summary>
    /// All tests here share one started app and one data folder, so a bundle loaded into
    /// ResourceManager stays loaded for later tests; that is why several tests end by releasing the
    /// bundles they loaded.
    /// </summary>
    public class CaseTests
    {
        /// <summary>Before the test method is compiled: compiling it sets SourceManager's paths.</summary>
        public CaseTests() { Harness.App(); }

        /// <summary>A bundle zip: one binary entry (the .unity3d, itself a zip of assets).</summary>
        static byte[] Pack(string name, byte[] data)
        {
            var ms = new MemoryStream();
            // The stream is left open so it can still be read once the archive is disposed;
            // disposal writes the zip's central directory, so ToArray has to come after the using
            // block.
            using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
            using (var s = zip.CreateEntry(name).Open()) s.Write(data, 0, data.Length);
            return ms.ToArray();
        }

        /// <summary>
        /// Bundle content used by several tests: an empty model.prefab and a
        /// maininterface.lua.bytes. Later tests expect it to list its single asset as "model" and
        /// to pass CheckLua.
        /// </summary>
        static readonly byte[] Assets = Harness.Zip("model.prefab", "", "maininterface.lua.bytes", "return {}");

        static void Write(string path, byte[] data)
        {
            // Tests write into subfolders such as bundlepath + "bl1/" that may not exist yet in
            // the fresh data folder.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, data);
        }

        [Fact]
        public void PipelineLoadsKeysAndBundleThenEntersSingle()
        {
            using (var env = new Env())
            {
                // The key request answers with a zip holding k81.db, and the bundle URL serves a
                // zip wrapping case81.unity3d.
                env.Server.Route("/v1/api/arcase/81/getKey", Harness.Zip("k81.db", "key"));
                env.Server.Route("/b/case81.zip", Pack("case81.unity3d", Assets));
                // Lua's require returns the module table the loading dialog works on, so its
                // shown, unzipping and progress fields can be read while the pipeline runs.
                LuaTable dlg = Env.Lua("Core.Lua.Download.LoadingProgress");
                // The result starts as "none" so that a null success result can be told apart from
                // a callback that never ran.
                object got = "none";
                bool shown = false, unzip = false;
                double progress = 0;
                CasePipeline.instance.BuildPipeline(Env.Case(81, env.Server.Url + "b/case81.zip", "k81"), o => got = o, null);
                // The dialog flags are ORed and the progress is maxed on every frame, because the
                // dialog is hidden again by the time the single interface appears.
                Assert.True(Harness.Frames(() =>
                {
                    shown |= (bool)dlg["shown"];
                    unzip |= (bool)dlg["unzipping"];
                    progress = Math.Max(progress, Convert.ToDouble(dlg["progress"]));
                    return RecoController.instance.m_iReco is SingleCase;
                }));
                Assert.Null(got);
                Assert.True(shown && unzip);
                Assert.Equal(1.0, progress);
                Assert.False((bool)dlg["shown"]);
                Assert.Equal("k81", Env.Lua("Core.Script.Recognition.SingleInterface")["baseKey"]);
                Assert.NotNull(HiAREngine.instance.GetKey("k81"));
                Assert.False(DataBase.instance.IsCloud);
                Assert.Equal(81, DataBase.instance.CaseId);
                Assert.True(RM.instance.CheckLua("case81"));
                // The downloaded zip is expected to be gone from the cache once it has been
                // unzipped into the bundle folder.
                Assert.False(File.Exists(SourceManager.cachepath + "case81.zip"));
                // Released so that later tests do not find case81 already loaded.
                RM.instance.ReleaseBundle("case81", true);
            }
        }

        [Fact]
        public void PipelineFailureToastsJumpsBackAndAbortCancels()
        {
            using (var env = new Env())
            using (var gate = new ManualResetEventSlim())
            {
                LuaTable dlg = Env.Lua("Core.Lua.Download.LoadingProgress");
                // A 500 with an empty body from the key request is expected to end in a toast
                // (101300), a jump back (101200) and a hidden dialog.
                env.Server.Route("/v1/api/arcase/82/getKey", h => Tuple.Create(500, new byte[0]));
                CasePipeline.instance.BuildPipeline(Env.Case(82, env.Server.Url + "b/case82.zip", "k82"), null, null);
                Assert.True(Harness.Frames(() => env.Told("101300")));
                Assert.True(env.Told("101200"));
                Assert.False((bool)dlg["shown"]);

                // With a k83.db already on disk, no key request is expected (0 hits). The bundle
                // URL has no route, so the one bundle request fails and causes the same toast and
                // jump back.
                Write(SourceManager.dbpath + "k83.db", new byte[1]);
                // Cleared so that Told only sees this phase's host messages.
                env.Calls.Clear();
                CasePipeline.instance.BuildPipeline(Env.Case(83, env.Server.Url + "b/case83.zip", "k83"), null, null);
                Assert.True(Harness.Frames(() => env.Told("101300")));
                Assert.True(env.Told("101200"));
                Assert.Equal(1, env.Hits("/b/case83.zip"));
                Assert.Equal(0, env.Hits("/v1/api/arcase/83/getKey"));

                Write(SourceManager.dbpath + "k84.db", new byte[1]);
                env.Calls.Clear();
                // The handler blocks for up to five seconds on the gate, which keeps the bundle
                // download in flight so that Abort arrives mid-request.
                env.Server.Route("/b/case84.zip", h => { gate.Wait(5000); return Tuple.Create(200, Pack("case84.unity3d", Assets)); });
                CasePipeline.instance.BuildPipeline(Env.Case(84, env.Server.Url + "b/case84.zip", "k84"), null, null);
                Assert.True(Harness.Frames(() => env.Hits("/b/case84.zip") == 1));
                CasePipeline.instance.Abort();
                gate.Set();
                // The condition never holds, so this just runs 40 frames to let any late download
                // callback fire before the checks.
                Harness.Frames(() => false, 40);
                Assert.IsType<BaseInterface>(RecoController.instance.m_iReco);
                Assert.False(File.Exists(SourceManager.cachepath + "case84.zip"));
                Assert.False(RM.instance.CheckBundle("case84"));
                Assert.False(env.Told("101300"));
            }
        }

        /// <summary>A loaded bundle is handed over at once; a local bundle or a local zip is used without a request.</summary>
        [Fact]
        public void BundleLoaderUsesLoadedThenLocalBundleThenLocalZip()
        {
            using (var env = new Env())
            {
                var got = new List<object>();
                int unzips = 0;
                // A null result is stored as "null" so that the list can be compared against a
                // plain array later. unzip counts how many times unzipping is reported.
                Action<object> cb = o => got.Add(o ?? "null"), unzip = o => unzips++;
                string url = env.Server.Url + "b/";
                // An unpacked bundle in bundlepath/bl1 lets the loader use it without a download.
                Write(SourceManager.bundlepath + "bl1/bundle.unity3d", Assets);
                new BundleLoader("bl1", url + "bl1.zip", false, this, cb, cb, null, unzip);
                Assert.True(Harness.Frames(() => got.Count == 1));
                Assert.True(RM.instance.CheckBundle("bl1"));
                // The upper-case name is expected to find the already loaded bl1 and hand it over
                // at once; got[1] is checked without pumping any frames.
                new BundleLoader("BL1", url + "bl1.zip", false, this, cb, cb, null, unzip);
                Assert.Same(RM.instance.GetBundle("bl1"), got[1]);

                // Only a cached zip exists for bl2, so the loader is expected to unzip it once,
                // load the bundle and delete the zip.
                Write(SourceManager.cachepath + "bl2.zip", Pack("bl2.unity3d", Assets));
                new BundleLoader("bl2", url + "bl2.zip", false, this, cb, cb, null, unzip);
                Assert.True(Harness.Frames(() => got.Count == 3));
                // The expected order is: null for the first load's success, the bundle object
                // handed over for BL1, and null for bl2's success.
                Assert.Equal(new object[] { "null", got[1], "null" }, got);
                Assert.True(RM.instance.CheckBundle("bl2"));
                Assert.False(File.Exists(SourceManager.cachepath + "bl2.zip"));
                Assert.Equal(1, unzips);

                // The host now reports the network as down, so bl3 fails at once with 100500. The
                // empty hit list also shows that none of the earlier loads made a request.
                env.Network = 0;
                new BundleLoader("bl3", url + "bl3.zip", false, this, cb, cb, null, unzip);
                Assert.Equal(100500, got[3]);
                Assert.Empty(env.Server.Hits);
                RM.instance.ReleaseBundle("bl1", true);
                RM.instance.ReleaseBundle("bl2", true);
            }
        }

        [Fact]
        public void SourcesDownloadTexturesAndKeys()
        {
            using (var env = new Env())
            {
                env.Server.Route("/img/tex1.jpg", "jpeg");
                env.Server.Route("/v1/api/arcase/91/getKey", Harness.Zip("k91.db", "key"));
                object tex = null, keys = "none";
                // A non-null return means a download was started. The success callback then gets
                // the texture's name, not the image.
                Assert.NotNull(SourceManager.GetTexture("tex1", env.Server.Url + "img/tex1.jpg", false, this, o => tex = o, null, o => { }));
                SourceManager.DownloadKeys("91", o => keys = o, o => keys = o);
                // Polling waits for both downloads, since DownloadKeys reports success with null.
                Assert.True(Harness.Frames(() => tex != null && keys == null));
                Assert.Equal("tex1", tex);
                Assert.Equal("jpeg", File.ReadAllText(SourceManager.LocalUrl("Texture", "tex1")));
                Assert.True(SourceManager.CheckSource("Database", "k91"));
                // With the file now local, the call is expected to return null and call back at
                // once, with no second request to the server.
                Assert.Null(SourceManager.GetTexture("tex1", env.Server.Url + "img/tex1.jpg", false, this, o => tex = o + "again", null, null));
                Assert.Equal("tex1again", tex);
                Assert.Single(env.Server.Hits, h => h.PathAndQuery == "/img/tex1.jpg");

                // The case JSON is decoded through the Lua cjson module, because InitARCase takes
                // a LuaTable.
                LuaTable data = (LuaTable)Env.Lua("cjson").CallLuaFunction("decode", Env.Case(91, "http://h/c.zip", "k91"))[0];
                keys = "none";
                // k91.db is already on disk, so InitARCase is expected to return null, report
                // success synchronously with null and create the target object for k91.
                Assert.Null(SourceManager.InitARCase(data, o => keys = o, null));
                Assert.Null(keys);
                Assert.NotNull(RecoController.instance.GetTargetObj("k91"));
            }
        }

        /// <summary>Keys that the downloaded databases lack report 500; a texture offline reports 100500.</summary>
        [Fact]
        public void SourcesReportMissingKeysAndOffline()
        {
            using (var env = new Env())
            {
                // The key zip holds other.db rather than k92.db, so the case's key stays missing
                // after the download.
                env.Server.Route("/v1/api/arcase/92/getKey", Harness.Zip("other.db", "key"));
                LuaTable data = (LuaTable)Env.Lua("cjson").CallLuaFunction("decode", Env.Case(92, "http://h/c.zip", "k92"))[0];
                object err = null;
                // A non-null return means a download started. The missing key is reported later as
                // 500, while other.db is still saved.
                Assert.NotNull(SourceManager.InitARCase(data, null, o => err = o));
                Assert.True(Harness.Frames(() => err != null));
                Assert.Equal(500, err);
                Assert.True(SourceManager.CheckSource("Database", "other"));

                err = null;
                // Offline, GetTexture returns null and fails at once with 100500. The single hit
                // is the key request from the first half.
                env.Network = 0;
                Assert.Null(SourceManager.GetTexture("tex2", env.Server.Url + "img/tex2.jpg", false, this, null, o => err = o, null));
                Assert.Equal(100500, err);
                Assert.Single(env.Server.Hits);
            }
        }

        [Fact]
        public void DataBaseSwitchesLooksUpAndRemovesCases()
        {
            // Constructing a DataBase replaces DataBase.instance, so the shared instance is saved
            // here and put back in finally.
            DataBase saved = DataBase.instance;
            try
            {
                var db = new DataBase();
                Assert.Same(db, DataBase.instance);
                db.AddCase(5, Env.Case(5, "http://h/g.zip", "a", "b"));
                db.AddCase(6, Env.Case(6, "http://h/g.zip", "c"));
                db.SwitchCase(5);
                Assert.True(db.ContainsKey("b"));
                Assert.False(db.ContainsKey("c"));
                Assert.Equal("Case5", db.NowCaseData().GetCaseName());
                db.SwitchCase(6);
                Assert.True(db.ContainsKey("c"));
                db.RemoveCase(6);
                // After the current case 6 is removed, the current id still names it, so the
                // lookup throws instead of returning false.
                Assert.Throws<KeyNotFoundException>(() => db.ContainsKey("c"));
                // An id that was never added is expected to give an empty CaseData rather than
                // throw.
                db.SwitchCase(-1);
                Assert.Equal(0, db.NowCaseData().GetCount());
                db.ClearCase();
                // After ClearCase, even the current-case lookup throws.
                Assert.Throws<KeyNotFoundException>(() => db.NowCaseData());
            }
            finally { DataBase.instance = saved; }
        }

        /// <summary>Targets group by their content's file name (first one is the group's main key); a malformed entry is skipped or half kept.</summary>
        [Fact]
        public void CaseDataGroupsByContentFileAndSkipsMalformedEntries()
        {
            string json = Env.Case(7, "http://h/p/g.zip", "t1", "t2");
            // Env.Case ends in "]}", the close of the instance array and of the object. Cutting
            // those two characters lets three more entries join the array, and "]}" is appended
            // again.
            json = json.Remove(json.Length - 2) + ","
                + "{\"targetId\":\"t3\",\"name\":\"C\",\"resource\":[{\"resourceData\":\"http://h/h.zip\"}]},"
                + "{\"targetId\":\"t4\",\"name\":\"D\"},"
                + "{\"targetId\":\"t5\",\"resource\":[{\"resourceData\":\"http://h/k.zip\"}]}]}";
            var data = new CaseData(json);
            // Count 4 is t1, t2, t3 and t5. t4 has no resource and is dropped.
            Assert.Equal(4, data.GetCount());
            Assert.Equal("t1", data.GetMainKey());
            Assert.Equal("t1", data.GetMainKey("g"));
            Assert.Equal("t3", data.GetMainKey("h"));
            Assert.Equal(2, data.GetGroupCount("g"));
            Assert.Equal("Nt1+Nt2", data.GetGroupName("g"));
            Assert.Equal("http://h/h.zip", data.GetUrl("t3"));
            Assert.False(data.ContainsKey("t4"));
            Assert.True(data.ContainsKey("t5"));
            // t5, which has no name, is kept as a key, but its group "k" gets no count, and its
            // name comes back null.
            Assert.Null(data.GetTargetName("t5"));
            Assert.Null(data.GetGroupName("k"));
            Assert.Throws<KeyNotFoundException>(() => data.GetGroupCount("k"));
            data.RemoveKey("t1");
            Assert.Equal("t2", data.GetMainKey());
            // After Clear the keys are gone, but the group names and counts are still expected to
            // answer as before.
            data.Clear();
            Assert.Null(data.GetMainKey());
            Assert.Null(data.GetMainKey("g"));
            Assert.Equal("Nt1+Nt2", data.GetGroupName("g"));
            Assert.Equal(2, data.GetGroupCount("g"));
        }

        [Fact]
        public void UnzipNamesTheBundleAndDeletesTheZip()
        {
            string zip = SourceManager.cachepath + "uz1.zip", dir = SourceManager.bundlepath + "uz1";
            // The .unity3d entry is expected to be written as bundle.unity3d, while the other
            // entries keep their names and nested folders.
            Write(zip, Harness.Zip("uz1.unity3d", "bundle", "notes.txt", "n", "sub/b.txt", "b", "p/q/1.txt", "1", "r/s/2.txt", "2", "p/q/3.txt", "3"));
            object got = "none";
            // Success passes null and failure passes a code, and both go to got so that the poll
            // can see either.
            Zip.DcompressFileAsync(zip, dir, o => got = o, o => got = o);
            Assert.True(Harness.Frames(() => got == null));
            Assert.Equal("bundle", File.ReadAllText(dir + "/bundle.unity3d"));
            Assert.Equal("n", File.ReadAllText(dir + "/notes.txt"));
            Assert.Equal("b3", File.ReadAllText(dir + "/sub/b.txt") + File.ReadAllText(dir + "/p/q/3.txt"));
            Assert.False(File.Exists(zip));
        }

        /// <summary>Entries outside the folder are skipped; abort reports 0 and keeps the zip; a bad zip reports 201 and is deleted.</summary>
        [Fact]
        public void UnzipSkipsOutsideEntriesAndReportsAbortAndBadZip()
        {
            string zip = SourceManager.cachepath + "uz2.zip", dir = SourceManager.bundlepath + "uz2";
            // The "../" entry would land beside the target folder, so it is expected to be skipped
            // while in.txt is extracted.
            Write(zip, Harness.Zip("../uz2-out.txt", "x", "in.txt", "y"));
            object got = "none";
            Zip.DcompressFileAsync(zip, dir, o => got = o, o => got = o);
            Assert.True(Harness.Frames(() => got == null));
            Assert.Equal(new[] { "in.txt" }, Directory.GetFiles(dir).Select(Path.GetFileName));
            Assert.False(File.Exists(SourceManager.bundlepath + "uz2-out.txt"));

            Write(zip, Harness.Zip("uz2.unity3d", "bundle"));
            got = "none";
            // Abort is called on the returned handle before any frame runs. The failure callback
            // is expected to get 0, the zip is kept and no bundle is written.
            Zip.DcompressFileAsync(zip, dir, o => got = o, o => got = o).Abort();
            // got is boxed, so the test compares through "none".Equals rather than with ==.
            Assert.True(Harness.Frames(() => !"none".Equals(got)));
            Assert.Equal(0, got);
            Assert.True(File.Exists(zip));
            Assert.False(File.Exists(dir + "/bundle.unity3d"));

            // A file that is not a zip is expected to fail with 201 and to be deleted.
            File.WriteAllText(zip, "this is not a zip file but plain text");
            got = "none";
            Zip.DcompressFileAsync(zip, dir, o => got = o, o => got = o);
            Assert.True(Harness.Frames(() => !"none".Equals(got)));
            Assert.Equal(201, got);
            Assert.False(File.Exists(zip));
        }

        [Fact]
        public void ResourceManagerLoadsBundlesIntoPools()
        {
            RM rm = RM.instance;
            Write(SourceManager.bundlepath + "rz1/bundle.unity3d", Assets);
            object got = "none";
            // The bundle is registered and looked up under the lower-case name, even though it was
            // loaded as "RZ1".
            rm.LoadBundle("RZ1", "rz1", o => got = o, null);
            Assert.True(Harness.Frames(() => got == null));
            Assert.True(rm.CheckBundle("rz1"));
            Assert.Equal(new[] { "model" }, SourceManager.LoadAllAssets(rm.GetBundle("rz1")));
            // The main asset is named folder/asset, which here is "rz1/model".
            Assert.Equal("rz1/model", rm.MainAsset("rz1"));
            // The backslash, upper-case path is expected to resolve to the same asset as
            // "rz1/model".
            GameObject go = SourceManager.GetObj("RZ1\\Model");
            Assert.NotNull(go);
            // Releasing under "rz1_model" deactivates the object and pools it, and the next GetObj
            // is expected to return that same instance.
            SourceManager.Release("rz1_model", go);
            Assert.False(go.activeSelf);
            Assert.Same(go, SourceManager.GetObj("rz1/model"));
            rm.ReleaseBundle("rz1", true);
            rm.ReleaseBundle("rz1", true);   // already released: nothing to remove
            Assert.False(rm.CheckBundle("rz1"));
            // Once the bundle is released, the pooled object can no longer be had.
            Assert.Null(SourceManager.GetObj("rz1/model"));

            GameObject a = new GameObject("a"), b = new GameObject("b"), c = new GameObject("c");
            rm.Garbage.Enqueue(a); rm.Garbage.Enqueue(b); rm.Garbage.Enqueue(c);
            // Without the flag, one collection destroys only the head of the queue, here a, and
            // leaves b and c queued.
            rm.GarbageCollect(false);
            Assert.Equal(new[] { b, c }, rm.Garbage.ToArray());
            EngineHost.RunFrame();
            // The object is destroyed at the end of the frame, so only after RunFrame does Unity's
            // overloaded == compare it equal to null.
            Assert.True(a == null);
            rm.GarbageCollect(true);
            EngineHost.RunFrame();
            Assert.True(b == null && c == null);
        }

        /// <summary>MainAsset skips scripts and the ignore list; CheckLua refuses a bundle with the old video script; an unreadable bundle reports 200.</summary>
        [Fact]
        public void MainAssetAndLuaChecksFollowTheBundlesContent()
        {
            RM rm = RM.instance;
            // The bundle holds a picture under a/ and three Lua scripts, one of them
            // videocontroller.
            Write(SourceManager.bundlepath + "rz2/bundle.unity3d", Harness.Zip("a/noticepic.png", "", "maininterface.lua.bytes", "", "videocontroller.lua.bytes", "", "caseinterface.lua.bytes", ""));
            object got = "none", err = null;
            rm.LoadBundle("rz2", "rz2", o => got = o, null);
            // rz3 has no bundle file, so its load fails with 200 and it is not registered.
            rm.LoadBundle("rz3", "rz3", null, o => err = o);
            Assert.True(Harness.Frames(() => got == null && err != null));
            Assert.Equal(200, err);
            Assert.False(rm.CheckBundle("rz3"));
            Assert.Null(rm.MainAsset("rz2"));
            Assert.True(rm.CheckOldVideo("rz2"));
            Assert.False(rm.CheckLua("rz2"));
            // The bundle is still accepted as a case even though CheckLua refuses it, and the
            // lookup ignores case.
            Assert.True(rm.CheckCase("RZ2"));
            Assert.Null(rm.MainAsset("rz3"));
            rm.ReleaseBundle("rz2", false);
        }
    }
}
