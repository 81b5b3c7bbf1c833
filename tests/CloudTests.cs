/*
 * Provides Env, the setup each case or cloud test wraps itself in, and the cloud-recognition tests
 * that use it. Env points SourceManager.apiurl at its own LocalServer, records host messages as
 * the registered host and answers MsgToMsg through the replaceable Local function. Disposing it
 * switches back to base mode and restores the earlier URL and host. The tests fake recognition
 * with HiAREngine.See and Lose, then check the server hits, the host messages and the resulting
 * DataBase and interface state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using LitJson;
using Lorvevio;
using LuaFramework;
using LuaInterface;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// A case test's surroundings: a local server as the case API (SourceManager.apiurl), and this
    /// object as the recording host activity, whose Local answers MsgToMsg by ApiID and Args.
    /// Dispose returns to base mode and restores the start's host and apiurl.
    /// </summary>
    public class Env : RecordingHost
    {
        /// <summary>
        /// Each Env starts its own server. Its Url is the base for routes such as "b/case81.zip",
        /// and it is disposed last.
        /// </summary>
        public readonly LocalServer Server = new LocalServer();
        /// <summary>
        /// By default every MsgToMsg gets null. Tests replace this to answer particular ApiIDs.
        /// </summary>
        public Func<string, string, string> Local = (api, args) => null;
        readonly string apiurl;

        public Env()
        {
            apiurl = SourceManager.apiurl;
            SourceManager.apiurl = Server.Url;
        }

        public override string MsgToMsg(string json)
        {
            // The message is recorded before Local runs, so Told and Api see it whatever Local
            // answers. ApiID and Args are read as strings.
            Calls.Add(json);
            JsonData d = JsonMapper.ToObject(json);
            return Local((string)d["ApiID"], (string)d["Args"]);
        }

        /// <summary>
        /// True if any recorded message carries this ApiID, using Api's substring match.
        /// </summary>
        public bool Told(string apiId) { return Api(apiId).Count > 0; }
        public int Hits(string path) { return Server.Count(path); }

        public static void Mode(string mode)
        {
            RecoController.instance.SwitchInterface(mode, null, null);
            // "single" maps to SingleCase, "cloud" to CloudReco and any other name to
            // BaseInterface. The test fails if the switch does not land within 20 frames.
            Type t = mode == "single" ? typeof(SingleCase) : mode == "cloud" ? typeof(CloudReco) : typeof(BaseInterface);
            Assert.True(Harness.Frames(() => RecoController.instance.m_iReco.GetType() == t, 20));
        }

        public static LuaTable Lua(string module)
        {
            // require hands back the module's table, so tests read fields that the app's Lua code
            // sets on it.
            return (LuaTable)AppFacade.Instance.GetManager<LuaManager>("LuaManager").CallFunction("_G.require", module)[0];
        }

        /// <summary>A case JSON: each key a target (width 4, height 3) whose content is url.</summary>
        public static string Case(int id, string url, params string[] keys)
        {
            // For example, Case(5, "u", "a") gives
            // {"id":5,"name":"Case5","instance":[{"targetId":"a","name":"Na","width":4,"height":3,"resource":[{"resourceData":"u"}]}]}.
            // Keys and url go in unescaped.
            var inst = new List<string>();
            foreach (string k in keys)
                inst.Add("{\"targetId\":\"" + k + "\",\"name\":\"N" + k + "\",\"width\":4,\"height\":3,\"resource\":[{\"resourceData\":\"" + url + "\"}]}");
            return "{\"id\":" + id + ",\"name\":\"Case" + id + "\",\"instance\":[" + string.Join(",", inst) + "]}";
        }

        public override void Dispose()
        {
            // Base mode is entered while this object is still the host, so the switch's messages
            // are recorded here. Only then is the host re-registered, by base.Dispose.
            Mode("base");
            SourceManager.apiurl = apiurl;
            base.Dispose();
            Server.Dispose();
        }
    }

    public class CloudTests
    {
        /// <summary>
        /// The lookup that maps a recognised cloud target to its case.
        /// </summary>
        const string ARCase = "/v1/api/getArcaseByTargetId";

        /// <summary>Before the test method is compiled: compiling it sets SourceManager's paths.</summary>
        public CloudTests() { Harness.App(); }

        [Fact]
        public void FoundCloudTargetFetchesItsCaseAndEntersSingle()
        {
            using (var env = new Env())
            {
                // The lookup gives case id 71, but the case body comes from a second request whose
                // own JSON says id 0 and "Case0". The test expects the id from the lookup and the
                // name from the body.
                env.Server.Route(ARCase, "{\"retCode\":0,\"item\":{\"id\":71,\"name\":\"old\"}}");
                env.Server.Route("/v1/api/arcase/71", "{\"retCode\":0,\"item\":" + Env.Case(0, "http://h/c71.zip", "c71") + "}");
                env.Server.Route("/v1/api/arcase/71/getKey", Harness.Zip("c71.db", "key"));
                Env.Mode("cloud");
                // Simulates the engine recognising target c71.
                HiAREngine.See("c71");
                Assert.True(Harness.Frames(() => RecoController.instance.m_iReco is SingleCase));
                // The target made from the cloud result takes the size the case gives its key.
                LuaImageTarget target = RecoController.instance.GetTargetObj("c71").GetComponent<LuaImageTarget>();
                Assert.Equal(new[] { 4f, 3f }, new[] { target.imgWidth, target.imgHeight });
                HiAREngine.Lose("c71");

                // The first hit is the lookup, which carries targetId, appkey and a sign in its
                // query.
                Assert.Contains("?targetId=c71&appkey=", env.Server.Hits[0].PathAndQuery);
                Assert.Contains("&sign=", env.Server.Hits[0].PathAndQuery);
                LocalServer.Hit key = env.Server.Hits.Find(h => h.PathAndQuery.StartsWith("/v1/api/arcase/71/getKey"));
                // The key download is a POST whose body carries the appkey.
                Assert.Equal("POST", key.Method);
                Assert.Contains("appkey=", key.Body);
                Assert.True(File.Exists(SourceManager.dbpath + "c71.db"));
                Assert.True(DataBase.instance.IsCloud);
                Assert.Equal(71, DataBase.instance.CaseId);
                CaseData data = DataBase.instance.NowCaseData();
                Assert.Equal("Case0", data.GetCaseName());
                Assert.Equal("http://h/c71.zip", data.GetUrl("c71"));
                Assert.Equal("c71", Env.Lua("Core.Script.Recognition.SingleInterface")["baseKey"]);
            }
        }

        [Fact]
        public void CloudModeRegistersTheLocalDatabasesTheHostSizes()
        {
            using (var env = new Env())
            {
                Directory.CreateDirectory(SourceManager.dbpath);
                File.WriteAllText(SourceManager.dbpath + "loc1.db", "key");
                File.WriteAllText(SourceManager.dbpath + "loc2.db", "key");
                // Only loc1 gets a size from the host (100800); loc2 gets an empty string and is
                // expected to stay unregistered.
                env.Local = (api, args) => api == "100800" && args == "loc1" ? "{\"width\":5,\"height\":6}" : "";
                // Constructing the cloud interface directly is enough to register the local
                // databases.
                new CloudReco();
                Assert.NotNull(HiAREngine.instance.GetKey("loc1"));
                Assert.Null(HiAREngine.instance.GetKey("loc2"));
                LuaImageTarget target = RecoController.instance.GetTargetObj("loc1").GetComponent<LuaImageTarget>();
                Assert.Equal(5, target.imgWidth);
                Assert.Equal(6, target.imgHeight);
            }
        }

        /// <summary>
        /// A non-zero retCode and no network fall back to the host's local case (100300); a local
        /// case whose databases are missing cannot be entered offline; losing the target drops
        /// the fetch in flight.
        /// </summary>
        [Fact]
        public void CloudFallsBackToTheLocalCaseAndLosingTheTargetAborts()
        {
            using (var env = new Env())
            using (var gate = new ManualResetEventSlim())
            {
                Directory.CreateDirectory(SourceManager.dbpath);
                File.WriteAllText(SourceManager.dbpath + "c72.db", "key");
                // The host's local-case answer (100300) builds a case for whatever key it is asked
                // about: id 72 for c72 and 73 for any other key.
                env.Local = (api, args) => api != "100300" ? null : Env.Case(args == "c72" ? 72 : 73, "http://h/l.zip", args);
                // A non-zero retCode makes the client fall back to the host's local case.
                env.Server.Route(ARCase, "{\"retCode\":3}");
                Env.Mode("cloud");
                HiAREngine.See("c72");
                Assert.True(Harness.Frames(() => RecoController.instance.m_iReco is SingleCase));
                HiAREngine.Lose("c72");
                Assert.True(env.Told("100300"));
                Assert.Equal(72, DataBase.instance.CaseId);
                Assert.True(DataBase.instance.IsCloud);
                // One lookup was made before the fallback.
                Assert.Equal(1, env.Hits(ARCase));

                // Offline, c73 has no database on disk, so the interface is expected to stay
                // CloudReco for all 20 frames.
                Env.Mode("cloud");
                env.Network = 0;
                env.Calls.Clear();
                HiAREngine.See("c73");
                Assert.False(Harness.Frames(() => !(RecoController.instance.m_iReco is CloudReco), 20));
                HiAREngine.Lose("c73");
                Assert.True(env.Told("100300"));
                // The single hit is the earlier lookup: no request is made while offline, and the
                // current case stays 72.
                Assert.Single(env.Server.Hits);
                Assert.Equal(72, DataBase.instance.CaseId);

                env.Network = 1;
                // The lookup blocks on the gate so that it is still in flight when the target is
                // lost.
                env.Server.Route(ARCase, h => { gate.Wait(5000); return Tuple.Create(200, System.Text.Encoding.UTF8.GetBytes("{\"retCode\":0,\"item\":{\"id\":74}}")); });
                HiAREngine.See("c74");
                Assert.True(Harness.Frames(() => env.Hits(ARCase) == 2));
                HiAREngine.Lose("c74");
                // A few frames after losing the target, and before the gate opens, let the loss be
                // handled first.
                Harness.Frames(() => false, 5);
                gate.Set();
                Harness.Frames(() => false, 40);
                // The late lookup answer must not lead to a case fetch or to leaving cloud mode.
                Assert.Equal(0, env.Hits("/v1/api/arcase/74"));
                Assert.IsType<CloudReco>(RecoController.instance.m_iReco);
            }
        }
    }
}
