// Stand-in for Unity: UnityEngine.SceneManagement, UnityEngine.Events and UnityEngine.Assertions.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public partial struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
        public bool isLoaded { get { return true; } }
        public bool IsValid() { return name != null; }
    }

    /// <summary>Scenes are not written here: a load records the scene, clears what is not kept, and tells the scripts.</summary>
    public static partial class SceneManager
    {
        /// <summary>The scenes in the build, by index; the start or a test fills it.</summary>
        public static readonly List<string> buildScenes = new List<string>();
        static Scene active = new Scene { name = "", buildIndex = 0 };
        static readonly List<(Scene scene, AsyncOperation op, int frame)> pending = new List<(Scene, AsyncOperation, int)>();
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        internal static bool Loading { get { return pending.Count > 0; } }

        public static int sceneCountInBuildSettings { get { return buildScenes.Count; } }
        public static int sceneCount { get { return 1; } }
        public static Scene GetActiveScene() { return active; }

        /// <summary>Makes the named scene the one playing now, with nothing unloaded (the start's first scene).</summary>
        public static void SetStartScene(int index) { active = ByIndex(index); }

        static Scene ByIndex(int i) { return new Scene { buildIndex = i, name = i >= 0 && i < buildScenes.Count ? buildScenes[i] : "Scene" + i }; }
        static Scene ByName(string n) { return new Scene { name = n, buildIndex = buildScenes.IndexOf(n) }; }

        // A load is done at the end of the frame; an asynchronous one takes one frame more.
        public static void LoadScene(int index) { Queue(ByIndex(index), 0); }
        public static void LoadScene(string name) { Queue(ByName(name), 0); }
        public static void LoadScene(string name, LoadSceneMode mode) { if (mode == LoadSceneMode.Single) Queue(ByName(name), 0); }
        public static AsyncOperation LoadSceneAsync(int index) { return Queue(ByIndex(index), 1); }
        public static AsyncOperation LoadSceneAsync(string name) { return Queue(ByName(name), 1); }
        static AsyncOperation Queue(Scene s, int frames)
        {
            var op = new AsyncOperation();
            pending.Add((s, op, Time.frameCount + frames));
            return op;
        }

        internal static void LoadPending()
        {
            while (pending.Count > 0)
            {
                var p = pending[0];
                if (!p.op.allowSceneActivation || p.frame > Time.frameCount) return;
                pending.RemoveAt(0);
                var old = active;
                foreach (var g in GameObject.all.Where(g => g.transform.parent == null && !g.keepOnLoad && !g.isAsset).ToList())
                    EngineDriver.DestroyNow(g);
                active = p.scene;
                Time.LevelLoaded();
                Debug.Log("Scene loaded: " + active.buildIndex + " " + active.name);
                sceneUnloaded?.Invoke(old);
                foreach (var b in GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<MonoBehaviour>().ToList())
                    EngineDriver.Message(b, "OnLevelWasLoaded", active.buildIndex);
                sceneLoaded?.Invoke(active, LoadSceneMode.Single);
                p.op.Complete();
            }
        }

        internal static void Reset() { pending.Clear(); active = new Scene { name = "", buildIndex = 0 }; sceneLoaded = null; sceneUnloaded = null; }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public partial class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveListener(UnityAction call) { listeners.Remove(call); }
        public void RemoveAllListeners() { listeners.Clear(); }
        public void Invoke() { foreach (var l in listeners.ToList()) l(); }
    }

    [Serializable]
    public partial class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { listeners.Remove(call); }
        public void RemoveAllListeners() { listeners.Clear(); }
        public void Invoke(T0 arg) { foreach (var l in listeners.ToList()) l(arg); }
    }
}

namespace UnityEngine.Assertions
{

    /// <summary>Unity's assertions: a failed one logs an assertion error and goes on, as in a device build.</summary>
    public static partial class Assert
    {
        static void Check(bool ok, string message) { if (!ok) Debug.LogError("Assertion failed. " + message); }
        public static void IsTrue(bool condition) { Check(condition, "Value was False"); }
        public static void IsTrue(bool condition, string message) { Check(condition, message); }
        public static void IsNotNull(object value) { Check(!(value == null || value is Object o && !o), "Value was Null"); }
        public static void IsNotNull(object value, string message) { Check(!(value == null || value is Object o && !o), message); }
        public static void AreEqual<T>(T expected, T actual) { Check(Equals(expected, actual), "Values are not equal. Expected: " + expected + " == " + actual); }
        public static void AreEqual<T>(T expected, T actual, string message) { Check(Equals(expected, actual), message); }
    }
}
