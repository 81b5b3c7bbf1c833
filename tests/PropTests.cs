/*
 * Exercises the prop layer inside the harness app. A CPropBase subclass borrows a pooled panel,
 * takes attribute values as Lua tables, routes messages and per-frame updates, and goes back to
 * its pool. CUnityModel is checked for pinch zoom, scene placement, collider boxing and video
 * pausing. The pointer and shake listeners are checked for forwarding to C# or Lua delegates.
 * Every test first calls Harness.App. Time moves through EngineHost frames, and touches and
 * acceleration are set through Input. Tests undo what they change so later ones start from the
 * same scene.
 */
using System;
using System.Collections.Generic;
using LuaFramework;
using LuaInterface;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using V = CPropBase.ValType;

namespace Tests
{
    /// <summary>Props, the model and the input listeners, then the rules they rest on.</summary>
    public class PropTests
    {
        /// <summary>
        /// Gives the tests a concrete CPropBase type they can construct.
        /// </summary>
        class Prop : CPropBase { }

        /// <summary>A prop script as a prefab carries it: its attributes and assets are serialized.</summary>
        class Panel : CUnityBase
        {
            /// <summary>
            /// Fills the serialized _Attr and _Assets fields the way a prefab would, before the
            /// object goes into a pool; GetAttr later finds the attribute transforms by their
            /// names, label and bar.
            /// </summary>
            public void Set(Transform[] attr, KVP[] assets) { _Attr = attr; _Assets = assets; }
        }

        /// <summary>
        /// Runs "return {values}" and casts the first result, so "1, 2, 3" becomes the array table
        /// {1, 2, 3} that SetAttrVal reads.
        /// </summary>
        static LuaTable Table(string values) { return (LuaTable)LuaBindingTests.Do("return {" + values + "}")[0]; }
        /// <summary>
        /// Evaluates a Lua function expression and wraps it as a delegate of type T, so Lua code
        /// can sit wherever the code under test expects a C# callback.
        /// </summary>
        static T Lua<T>(string code) where T : Delegate { return (T)DelegateFactory.CreateDelegate(typeof(T), (LuaFunction)LuaBindingTests.Do("return " + code)[0]); }
        /// <summary>
        /// A tolerance of one thousandth, for positions that pass through float rotations.
        /// </summary>
        static bool Near(Vector3 a, Vector3 b) { return (a - b).magnitude < 1e-3f; }
        /// <summary>
        /// Compares by the absolute dot product because q and -q are the same rotation; 0.9999
        /// allows for float error from Euler conversions.
        /// </summary>
        static bool Same(Quaternion a, Quaternion b) { return Math.Abs(a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w) > 0.9999f; }

        /// <summary>
        /// Adds each component before parenting; adding RectTransform turns the plain Transform
        /// into one, which the sizeDelta cast in the prop test needs.
        /// </summary>
        static GameObject Child(GameObject parent, string name, params Type[] comps)
        {
            var go = new GameObject(name);
            foreach (var t in comps) go.AddComponent(t);
            go.transform.SetParent(parent.transform);
            return go;
        }

        /// <summary>A pooled panel prefab: label (RectTransform, Text), bar (Image), slider; attributes label and bar, asset icon.</summary>
        static Texture2D PanelPool(string pool, bool assets)
        {
            var root = new GameObject("panel");
            // Kept inactive so the template itself stays out of the scene; the prop test checks
            // that an instance handed out is active.
            root.SetActive(false);
            var label = Child(root, "label", typeof(RectTransform), typeof(Text));
            var bar = Child(root, "bar", typeof(Image));
            Child(root, "slider", typeof(Slider));
            var icon = new Texture2D(2, 2, TextureFormat.RGBA32, false);
            root.AddComponent<Panel>().Set(new[] { label.transform, bar.transform }, assets ? new[] { new CUnityBase.KVP { key = "icon", value = icon } } : new CUnityBase.KVP[0]);
            // CreatePool gets the inactive root as its template. The pool names here line up with
            // the autoctor paths PropTest/Panel and PropTest\Bare, lowercased with the separator
            // turned into an underscore. The tests depend on that pairing.
            AppFacade.Instance.GetManager<ObjectPoolManager>("ObjectPoolManager").CreatePool(pool, 0, 200, root);
            // Returned so the caller can check that GetAsset hands back this very texture.
            return icon;
        }

        [Fact]
        public void PropFromPoolTakesLuaValuesMessagesAndGoesBack()
        {
            Harness.App();
            var icon = PanelPool("proptest_panel", true);
            var holder = new GameObject("holder").transform;
            var prop = new Prop();
            // autoctor takes an object from the pool and parents it under holder; GetAttr("self")
            // gives the same object's transform.
            CUnityBase o = prop.autoctor(holder, "PropTest/Panel");
            // slider is no registered attribute, so it is found as a child by name instead.
            Transform label = prop.GetAttr("label"), bar = prop.GetAttr("bar"), slider = o.m_Tran.Find("slider");
            Assert.True(holder == o.transform.parent && o.gameObject.activeInHierarchy && label.parent == o.transform && prop.GetAttr("self") == o.transform);
            Assert.Same(icon, prop.GetAsset("icon"));

            // Each value is a Lua array table. color takes four numbers in r, g, b, a order, and
            // sizeDelta uses only the first two of three. Single values such as text, fillAmount
            // and sliderValue sit in a one-element table.
            CPropBase.SetAttrVal(V.localPosition, o.m_Tran, Table("1, 2, 3"));
            CPropBase.SetAttrVal(V.localScale, o.m_Tran, Table("2, 2, 2"));
            CPropBase.SetAttrVal(V.text, label, Table("'hello'"));
            CPropBase.SetAttrVal(V.color, label, Table("0.5, 0.25, 1, 0.75"));
            CPropBase.SetAttrVal(V.sizeDelta, label, Table("300, 40, 0"));
            CPropBase.SetAttrVal(V.fillAmount, bar, Table("0.25"));
            CPropBase.SetAttrVal(V.sliderValue, slider, Table("0.75"));
            // All seven results are compared in one Assert.Equal on object arrays, so a mismatch
            // reports its position among them.
            Assert.Equal(new object[] { new Vector3(1, 2, 3), new Vector3(2, 2, 2), "hello", new Color(0.5f, 0.25f, 1, 0.75f), new Vector2(300, 40), 0.25f, 0.75f },
                new object[] { o.m_Tran.localPosition, o.m_Tran.localScale, label.GetComponent<Text>().text, label.GetComponent<Text>().color,
                    ((RectTransform)label).sizeDelta, bar.GetComponent<Image>().fillAmount, slider.GetComponent<Slider>().value });

            // A Lua global collects the messages, because the callback is a Lua closure.
            LuaBindingTests.Do("proptest_msgs = {}");
            prop.RegisterMessage(Lua<Action<string>>("function(m) table.insert(proptest_msgs, m) end"));
            o.OnMessage("open");
            // After RemoveMessage the next OnMessage must not reach Lua, so the joined list holds
            // only "open".
            prop.RemoveMessage();
            o.OnMessage("ignored");
            Assert.Equal("open", LuaBindingTests.Do("return table.concat(proptest_msgs, ',')")[0]);
            int updates = 0;
            // OnUpdate is a plain delegate that the object calls once per frame.
            o.OnUpdate = () => updates++;
            EngineHost.RunFrame();
            Assert.Equal(1, updates);

            // The release is delayed by 0.5 s. After 10 frames the object is still active, and
            // within 30 more it is back in the pool, inactive and no longer under holder. At about
            // 33 ms a frame, which is what the video tests' positions imply, 10 frames are roughly
            // 0.33 s.
            prop.ReleaseMemory(0.5f);
            EngineHost.RunFrames(10);
            Assert.True(o.gameObject.activeSelf);
            Assert.True(Harness.Frames(() => !o.gameObject.activeSelf, 30));
            Assert.True(prop.m_Obj == null && o.transform.parent != holder);
            var again = new Prop();
            // A new prop for the same path gets the very same object, which shows the object went
            // back to the pool rather than being destroyed.
            Assert.Same(o, again.autoctor(holder, "PropTest/Panel"));
            // With no delay, ReleaseMemory deactivates at once, without running any frames.
            again.ReleaseMemory();
            Assert.False(o.gameObject.activeSelf);
            UnityEngine.Object.DestroyImmediate(holder.gameObject);
        }

        /// <summary>position and worldRotation are in world space, localPosition and rotation under the parent; texture changes nothing.</summary>
        [Fact]
        public void SetAttrValTellsWorldFromLocalSpace()
        {
            Harness.App();
            var parent = new GameObject("proptest-parent").transform;
            // The parent sits at x 10 and is turned 90° about y, so world and local values differ
            // for every setting below.
            parent.position = new Vector3(10, 0, 0);
            parent.rotation = Quaternion.Euler(new Vector3(0, 90, 0));
            var t = new GameObject("proptest-child").transform;
            t.SetParent(parent, false);
            // position is in world space: the world position matches (1, 2, 3) while the local one
            // does not.
            CPropBase.SetAttrVal(V.position, t, Table("1, 2, 3"));
            Assert.True(Near(new Vector3(1, 2, 3), t.position) && !Near(new Vector3(1, 2, 3), t.localPosition));
            // rotation is local: 90° under a parent turned 90° gives 180° in world space.
            CPropBase.SetAttrVal(V.rotation, t, Table("0, 90, 0"));
            Assert.True(Same(Quaternion.Euler(new Vector3(0, 180, 0)), t.rotation));
            // worldRotation is in world space: the world result is 90°, which leaves the local
            // rotation at identity under the 90° parent.
            CPropBase.SetAttrVal(V.worldRotation, t, Table("0, 90, 0"));
            Assert.True(Same(Quaternion.Euler(new Vector3(0, 90, 0)), t.rotation) && Same(Quaternion.identity, t.localRotation));
            var before = t.localPosition;
            // texture has nothing to set on a bare transform, and it must leave the transform
            // untouched.
            CPropBase.SetAttrVal(V.texture, t, Table("1, 2, 3"));
            Assert.Equal(before, t.localPosition);
            UnityEngine.Object.DestroyImmediate(parent.gameObject);
        }

        /// <summary>A name that is no attribute is looked up in the scene; a prop without an object has no assets.</summary>
        [Fact]
        public void AttributesFallBackToTheSceneAndMissingAssetsAreNull()
        {
            Harness.App();
            PanelPool("proptest_bare", false);
            var prop = new Prop();
            // Before autoctor the prop has no object, so neither lookup finds anything.
            Assert.True(prop.GetAttr("label") == null && prop.GetAsset("icon") == null);
            // A null parent is accepted, and the backslash path maps to the proptest_bare pool.
            CUnityBase o = prop.autoctor(null, "PropTest\\Bare");
            // m_GyroScene is no attribute of the panel, so GetAttr falls back to a scene search by
            // name; the harness scene holds an object of that name.
            Assert.Same(GameObject.Find("m_GyroScene").transform, prop.GetAttr("m_GyroScene"));
            Assert.Null(prop.GetAttr("no-such-thing"));
            // With no delay the object is deactivated immediately.
            prop.ReleaseMemory();
            Assert.False(o.gameObject.activeSelf);
        }

        /// <summary>
        /// Builds a model with a child that carries a MeshRenderer and a branerix VideoPlayer,
        /// which CheckVideo and GetVideoPlayer find. It then runs one frame so the new components
        /// have started before the test uses them.
        /// </summary>
        static CUnityModel Model(string name, out branerix.VideoPlayer video)
        {
            var go = new GameObject(name);
            var model = go.AddComponent<CUnityModel>();
            video = Child(go, "video", typeof(MeshRenderer)).AddComponent<branerix.VideoPlayer>();
            EngineHost.RunFrame();
            return model;
        }

        /// <summary>
        /// Sets two touches on the x axis that move apart by da each (a negative da brings them
        /// together), then runs a frame. The previous spread is (b - a) - 2*da. For example,
        /// Touch(0, 100, 10) moves the fingers from 10 and 90 to 0 and 100, so the spread goes from
        /// 80 to 100.
        /// </summary>
        static void Touch(float a, float b, float da, TouchPhase first = TouchPhase.Moved, TouchPhase second = TouchPhase.Moved)
        {
            Input.SetTouches(new Touch { position = new Vector2(a, 0), deltaPosition = new Vector2(-da, 0), phase = first },
                new Touch { position = new Vector2(b, 0), deltaPosition = new Vector2(da, 0), phase = second });
            EngineHost.RunFrame();
        }

        [Fact]
        public void ModelZoomsGoesToItsSceneBoxesAndPausesItsVideo()
        {
            Harness.App();
            branerix.VideoPlayer video;
            var model = Model("proptest-model", out video);
            try
            {
                // The spread grows by 20, from 80 to 100, which takes the scale from 1 to 1.4.
                Touch(0, 100, 10);
                Assert.Equal(1.4f, model.transform.localScale.x, 3);
                // SetType moves the model under the matching scene box below CUnityRoot.
                CUnityModel.SetType(ModelType.Static, model.transform);
                Assert.True(model.transform.parent.name == "m_StaticScene" && model.transform.parent.parent == CUnityRoot.instance.transform);
                CUnityModel.SetType(ModelType.Gyro, model.transform);
                Assert.Equal("m_GyroScene", model.transform.parent.name);
                Assert.True(CUnityModel.CheckVideo(model.transform));
                Assert.Same(video, CUnityModel.GetVideoPlayer(model.transform));
                // Afterwards the hierarchy holds exactly one collider.
                model.AddCollider();
                Assert.Single(model.GetComponentsInChildren<Collider>());
                // The application pause disables the model's video, and resuming turns it back on.
                EngineHost.Pause(true);
                Assert.False(video.enabled);
                EngineHost.Pause(false);
                Assert.True(video.enabled);
            }
            finally
            {
                // Clearing the touches keeps the pinch from carrying into later tests.
                Input.SetTouches();
                UnityEngine.Object.DestroyImmediate(model.gameObject);
                EngineHost.RunFrame();
            }
        }

        /// <summary>Spreading fingers zoom in and closing ones out by their relative motion; only a moving pair counts; 0.2 to 5; disabling resets.</summary>
        [Fact]
        public void PinchCountsMovingPairsOnlyAndClamps()
        {
            Harness.App();
            var model = new GameObject("proptest-pinch").AddComponent<CUnityModel>();
            Func<float> scale = () => model.transform.localScale.x;
            try
            {
                // The asserts move the scale by 0.4 for every 20 units of spread change, adding
                // rather than multiplying. It goes 1 to 1.4 here, then 1.8 (spread 100 to 120),
                // then 1.4 (120 to 100).
                Touch(0, 100, 10);
                Touch(-10, 110, 10);
                Assert.Equal(1.8f, scale(), 3);
                Touch(0, 100, -10);
                Assert.Equal(1.4f, scale(), 3);
                // With one finger moving, the pair still counts and both deltas are used. The
                // previous points are -5 and 105, so the spread goes from 110 to 100 and the scale
                // from 1.4 to 1.2.
                Touch(0, 100, -5, TouchPhase.Moved, TouchPhase.Stationary);
                Assert.Equal(1.2f, scale(), 3);
                // Two stationary fingers, and then a single touch, both leave the scale at 1.2.
                Touch(0, 500, 50, TouchPhase.Stationary, TouchPhase.Stationary);
                Input.SetTouches(new Touch { position = new Vector2(500, 0), deltaPosition = new Vector2(50, 0), phase = TouchPhase.Moved });
                EngineHost.RunFrame();
                Assert.Equal(1.2f, scale(), 3);
                // Each step spreads the fingers by 200, which would add 4 at a time; the scale
                // stops at the upper bound, 5.
                for (int i = 0; i < 10; i++) Touch(-100 * i, 100 + 100 * i, 100);
                Assert.Equal(5f, scale(), 3);
                // Closing by 200 a step drives the scale down to the lower bound, 0.2.
                for (int i = 10; i > 0; i--) Touch(-10 * i, 100 + 10 * i, -100);
                Assert.Equal(0.2f, scale(), 3);
                // With scalable false, even a wide pinch changes nothing.
                model.scalable = false;
                Touch(-500, 1000, 100);
                Assert.Equal(0.2f, scale(), 3);
                model.scalable = true;
                // Deactivating and reactivating the model resets scalable to false and distance to
                // 1.
                model.gameObject.SetActive(false);
                model.gameObject.SetActive(true);
                Assert.True(!model.scalable && model.distance == 1f);
            }
            finally
            {
                Input.SetTouches();
                UnityEngine.Object.DestroyImmediate(model.gameObject);
                EngineHost.RunFrame();
            }
        }

        /// <summary>The box is measured in the model's own space around all renderers and replaces every collider below; the pose is kept.</summary>
        [Fact]
        public void AddColliderBoxesAllRenderersInOwnSpace()
        {
            Harness.App();
            var go = new GameObject("proptest-box");
            var model = go.AddComponent<CUnityModel>();
            // Child a brings its own BoxCollider, which AddCollider must remove.
            Child(go, "a", typeof(MeshRenderer), typeof(BoxCollider));
            Child(go, "b", typeof(MeshRenderer)).transform.localPosition = new Vector3(4, 0, 0);
            // The pose is moved, turned 45° and scaled by 2. This shows the box is computed in the
            // model's local space and that the pose survives AddCollider.
            go.transform.position = new Vector3(10, 5, 0);
            go.transform.rotation = Quaternion.Euler(new Vector3(0, 45, 0));
            go.transform.localScale = new Vector3(2, 2, 2);
            model.AddCollider();
            var box = Assert.IsType<BoxCollider>(Assert.Single(go.GetComponentsInChildren<Collider>()));
            Assert.Same(go, box.gameObject);
            // The expected box matches a unit extent around each child. On x it runs from -0.5
            // (around a) to 4.5 (around b at 4), giving size 5 and centre 2, with 1 in y and z.
            Assert.True(Near(new Vector3(2, 0, 0), box.center) && Near(new Vector3(5, 1, 1), box.size));
            Assert.True(Near(new Vector3(10, 5, 0), go.transform.position) && Near(new Vector3(2, 2, 2), go.transform.localScale));
            UnityEngine.Object.DestroyImmediate(go);
        }

        /// <summary>Only a video the pause stopped comes back: one stopped before stays stopped; one paused while the model was off comes back when it is on.</summary>
        [Fact]
        public void PauseResumesOnlyTheVideoItStopped()
        {
            Harness.App();
            branerix.VideoPlayer video;
            var model = Model("proptest-pause", out video);
            // The video is turned off before the pause, so the pause did not stop it and the
            // resume leaves it off.
            video.enabled = false;
            EngineHost.Pause(true);
            EngineHost.Pause(false);
            Assert.False(video.enabled);
            video.enabled = true;
            EngineHost.Pause(true);
            // The model is inactive at resume, so the video stays off until the model is active
            // again.
            model.gameObject.SetActive(false);
            EngineHost.Pause(false);
            Assert.False(video.enabled);
            model.gameObject.SetActive(true);
            Assert.True(video.enabled);
            UnityEngine.Object.DestroyImmediate(model.gameObject);
            EngineHost.RunFrame();
        }

        [Fact]
        public void PointerEventsAndShakesReachCSharpAndLua()
        {
            Harness.App();
            var go = new GameObject("proptest-button");
            var listener = EventTriggerListener.Get(go);
            // Get returns the existing listener whether it is given the GameObject or its
            // transform.
            Assert.Same(listener, EventTriggerListener.Get(go.transform));
            var data = new PointerEventData();
            GameObject clicked = null;
            listener.onClick = (g, d) => clicked = g;
            // A Lua function is stored as the down delegate and saves both arguments in a global
            // table.
            listener.onDown = Lua<EventTriggerListener.VoidDelegate>("function(g, d) proptest_down = {g = g, d = d} end");
            listener.OnPointerClick(data);
            listener.OnPointerDown(data);
            Assert.Same(go, clicked);
            // The Lua side received the same C# objects, read back by their path.
            Assert.Same(go, LuaBindingTests.Lua["proptest_down.g"]);
            Assert.Same(data, LuaBindingTests.Lua["proptest_down.d"]);

            // Vibrations are counted relative to the current count, because earlier tests may
            // already have raised it.
            int vibrations = Handheld.vibrateCount;
            ExtraEventListener.Get(go).onShake = Lua<ExtraEventListener.ShakeDelegate>("function(a) proptest_shake = a.y end");
            // A magnitude of 3 is over the 2 g threshold; acceleration is reset right after the
            // frame.
            Input.acceleration = new Vector3(0, -3, 0);
            EngineHost.RunFrame();
            Input.acceleration = Vector3.zero;
            Assert.Equal(vibrations + 1, Handheld.vibrateCount);
            // Lua numbers come back as double, hence -3.0.
            Assert.Equal(-3.0, LuaBindingTests.Lua["proptest_shake"]);
            UnityEngine.Object.DestroyImmediate(go);
        }

        /// <summary>Each pointer event goes to its own delegate; with none set nothing fails.</summary>
        [Fact]
        public void EveryPointerEventHasItsOwnDelegate()
        {
            Harness.App();
            var go = new GameObject("proptest-events");
            var l = EventTriggerListener.Get(go.transform);
            var p = new PointerEventData();
            var b = new BaseEventData();
            Action fire = () =>
            {
                l.OnPointerClick(p); l.OnPointerDown(p); l.OnPointerEnter(p); l.OnPointerExit(p); l.OnPointerUp(p); l.OnSelect(b);
                l.OnUpdateSelected(b); l.OnBeginDrag(p); l.OnDrag(p); l.OnDrop(p); l.OnEndDrag(p);
            };
            // With no delegates set, firing every event must not throw.
            fire();
            var log = new List<string>();
            // Each recorder logs its name, adding * when it received the BaseEventData. The
            // expected line therefore also shows that select and updateselect get the base data
            // rather than the pointer data.
            Func<string, EventTriggerListener.VoidDelegate> rec = n => (g, d) => log.Add(n + (d == b ? "*" : ""));
            l.onClick = rec("click"); l.onDown = rec("down"); l.onEnter = rec("enter"); l.onExit = rec("exit"); l.onUp = rec("up");
            l.onSelect = rec("select"); l.onUpdateSelect = rec("updateselect"); l.onBeginDrag = rec("begindrag"); l.onDrag = rec("drag");
            l.onDrop = rec("drop"); l.onEndDrag = rec("enddrag");
            fire();
            Assert.Equal("click down enter exit up select* updateselect* begindrag drag drop enddrag", string.Join(" ", log));
            UnityEngine.Object.DestroyImmediate(go);
        }

        /// <summary>A shake is over 2 g; it vibrates only with a handler, and comes at most once a second.</summary>
        [Fact]
        public void ShakeNeedsOverTwoGAndAHandlerAndComesOnceASecond()
        {
            Harness.App();
            var go = new GameObject("proptest-shake");
            var shaker = ExtraEventListener.Get(go.transform);
            var shakes = new List<Vector3>();
            int start = Handheld.vibrateCount;
            try
            {
                // Exactly 2 g for three frames is no shake, because the value must be over 2.
                Input.acceleration = new Vector3(0, 2, 0);
                EngineHost.RunFrames(3);
                // 3 g with no handler yet gives no vibration.
                Input.acceleration = new Vector3(3, 0, 0);
                EngineHost.RunFrame();
                Assert.Equal(start, Handheld.vibrateCount);
                shaker.onShake = a => shakes.Add(a);
                // No shake comes in the 20 frames after the handler is set, even though 3 g is
                // still applied. The frame at 3 g without a handler already started the one-second
                // spacing; in the pointer test, a fresh listener shakes on its first frame.
                EngineHost.RunFrames(20);
                Assert.Empty(shakes);
                // The first handled shake arrives within the next 20 frames and reports the
                // acceleration it saw.
                Assert.True(Harness.Frames(() => shakes.Count == 1, 20));
                Assert.Equal(new Vector3(3, 0, 0), shakes[0]);
                // After 25 more frames there is still one shake. The second arrives within 10 more
                // frames, about 30 frames or a second after the first, and each handled shake
                // vibrated once.
                EngineHost.RunFrames(25);
                Assert.Single(shakes);
                Assert.True(Harness.Frames(() => shakes.Count == 2, 10));
                Assert.Equal(start + 2, Handheld.vibrateCount);
                // With acceleration back at zero, no further shake comes in 40 frames.
                Input.acceleration = Vector3.zero;
                EngineHost.RunFrames(40);
                Assert.Equal(2, shakes.Count);
            }
            finally
            {
                Input.acceleration = Vector3.zero;
                UnityEngine.Object.DestroyImmediate(go);
            }
        }
    }
}
