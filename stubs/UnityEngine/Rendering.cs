// Stand-in for Unity: rendering, particles, audio and animation types. Plain holders of what the scripts set
// and read; nothing is drawn or heard.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public partial class Shader : Object
    {
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public partial class Material : Object
    {
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        public Shader shader;
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; props = new Dictionary<string, object>(source.props); }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
        T Get<T>(string n, T d) { return props.TryGetValue(n, out var v) && v is T t ? t : d; }
        public void SetColor(string n, Color c) { props[n] = c; }
        public Color GetColor(string n) { return Get(n, Color.white); }
        public void SetFloat(string n, float f) { props[n] = f; }
        public float GetFloat(string n) { return Get(n, 0f); }
        public void SetInt(string n, int i) { props[n] = i; }
        public void SetTexture(string n, Texture t) { props[n] = t; }
        public void SetTexture(int id, Texture t) { props["#" + id] = t; }
        public bool SetPass(int pass) { return true; }
        public Texture GetTexture(string n) { return Get<Texture>(n, null); }
        public void SetTextureOffset(string n, Vector2 o) { props[n + "_ST"] = o; }
        public Vector2 GetTextureOffset(string n) { return Get(n + "_ST", Vector2.zero); }
    }

    public partial class Renderer : Component
    {
        bool on = true;
        Material[] mats = { new Material((Shader)null) };
        public bool enabled { get { return on; } set { on = value; } }
        public bool isVisible { get { return on && gameObject.activeInHierarchy; } }
        public bool receiveShadows = true;
        public int sortingOrder;
        public string sortingLayerName = "Default";
        public Material material { get { return mats.Length > 0 ? mats[0] : null; } set { mats = new[] { value }; } }
        public Material sharedMaterial { get { return material; } set { material = value; } }
        public Material[] materials { get { return mats; } set { mats = value; } }
        public Material[] sharedMaterials { get { return mats; } set { mats = value; } }
        public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
        public Matrix4x4 localToWorldMatrix { get { return Matrix4x4.TRS(transform.position, transform.rotation, transform.lossyScale); } }
    }
    public partial class MeshRenderer : Renderer { }

    public partial class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0], normals = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public int[] triangles = new int[0];
        public Color[] colors = new Color[0];
        public Bounds bounds;
        public int vertexCount { get { return vertices.Length; } }
        public void Clear() { vertices = new Vector3[0]; normals = new Vector3[0]; uv = new Vector2[0]; triangles = new int[0]; }
    }
    public partial class MeshFilter : Component { public Mesh mesh = new Mesh(), sharedMesh; }

    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp }

    public partial class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode;
        public TextureWrapMode wrapMode;
        public int anisoLevel;
    }

    /// <summary>Keeps its pixels; LoadImage reads a PNG's size from its header and keeps the bytes.</summary>
    public partial class Texture2D : Texture
    {
        Color[] pixels;
        byte[] encoded;
        public TextureFormat format;
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width; this.height = height; this.format = format;
            pixels = new Color[width * height];
        }
        public Color GetPixel(int x, int y) { return pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)]; }
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = c; }
        public Color[] GetPixels() { return (Color[])pixels.Clone(); }
        public Color[] GetPixels(int x, int y, int w, int h)
        {
            var r = new Color[w * h];
            for (int j = 0; j < h; j++) for (int i = 0; i < w; i++) r[j * w + i] = GetPixel(x + i, y + j);
            return r;
        }
        public void SetPixels(Color[] c) { pixels = (Color[])c.Clone(); }
        public void SetPixels(int x, int y, int w, int h, Color[] c) { for (int j = 0; j < h; j++) for (int i = 0; i < w; i++) SetPixel(x + i, y + j, c[j * w + i]); }
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public bool Resize(int w, int h) { width = w; height = h; pixels = new Color[w * h]; return true; }
        public bool LoadImage(byte[] data)
        {
            encoded = data;
            // PNG: width and height are big-endian at bytes 16..23 of the IHDR chunk.
            if (data != null && data.Length >= 24 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
                height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
                pixels = new Color[width * height];
                return true;
            }
            return false;
        }
        public byte[] EncodeToPNG() { return encoded ?? new byte[0]; }
    }

    public partial class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect { get { return rect; } }
        public Vector2 pivot { get; private set; }
        public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(rect.width, rect.height, 0)); } }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture?.name }; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) { return Create(texture, rect, pivot); }
    }

    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }
    public partial class Camera : Behaviour
    {
        public static Camera main { get { return allCameras.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? allCameras.FirstOrDefault(); } }
        public static Camera current { get { return main; } }
        public static Camera[] allCameras { get { return FindObjectsOfType<Camera>().Where(c => c.enabled).ToArray(); } }
        public float fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f, orthographicSize = 5f, depth, aspect = 16f / 9f;
        public bool orthographic, hdr;
        public int cullingMask = -1;
        public Color backgroundColor;
        public CameraClearFlags clearFlags;
        public Rect rect = new Rect(0, 0, 1, 1);
        public float pixelWidth { get { return Screen.width; } }
        public float pixelHeight { get { return Screen.height; } }
        public Rect pixelRect { get { return new Rect(0, 0, Screen.width, Screen.height); } }
        public Vector3 velocity { get { return Vector3.zero; } }

        // A pinhole projection with the camera's field of view, viewport (0..1) and screen (pixels).
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            var l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            if (orthographic) return new Vector3(0.5f + l.x / (2f * orthographicSize * aspect), 0.5f + l.y / (2f * orthographicSize), l.z);
            float t = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float z = Mathf.Abs(l.z) < 1e-6f ? 1e-6f : l.z;
            return new Vector3(0.5f + l.x / (z * t * aspect) * 0.5f, 0.5f + l.y / (z * t) * 0.5f, l.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p) { var v = WorldToViewportPoint(p); return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z); }
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            float t = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            var l = orthographic
                ? new Vector3((v.x - 0.5f) * 2f * orthographicSize * aspect, (v.y - 0.5f) * 2f * orthographicSize, v.z)
                : new Vector3((v.x - 0.5f) * 2f * v.z * t * aspect, (v.y - 0.5f) * 2f * v.z * t, v.z);
            return transform.position + transform.rotation * l;
        }
        public Vector3 ScreenToWorldPoint(Vector3 s) { return ViewportToWorldPoint(new Vector3(s.x / Screen.width, s.y / Screen.height, s.z)); }
        public Vector3 ScreenToViewportPoint(Vector3 s) { return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z); }
        public Vector3 ViewportToScreenPoint(Vector3 v) { return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z); }
        public Ray ScreenPointToRay(Vector3 s)
        {
            var p = ViewportToWorldPoint(new Vector3(s.x / Screen.width, s.y / Screen.height, 1f));
            return new Ray(transform.position, p - transform.position);
        }
        public void Render() { }
    }

    public enum LightType { Spot, Directional, Point }
    public partial class Light : Behaviour { public Color color = Color.white; public float intensity = 1f, range = 10f, spotAngle = 30f; public LightType type; }
    public partial class LensFlare : Behaviour { public float brightness = 1f, fadeSpeed; public Color color = Color.white; }


    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum TextAlignment { Left, Center, Right }
    public partial class Font : Object { }
    public partial class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
        public float characterSize = 1f;
        public int fontSize;
        public Font font;
        public TextAnchor anchor;
        public TextAlignment alignment;
    }

    public partial class GUIStyle { }
    public partial class GUIContent { public string text; public GUIContent(string text) { this.text = text; } }

    // Immediate-mode GUI draws nothing here and no button is ever pressed.
    public static partial class GUI
    {
        public static Color color = Color.white, backgroundColor = Color.white, contentColor = Color.white;
        public static int depth;
        public static bool enabled = true;
        public static void Label(Rect r, string text) { }
        public static void Label(Rect r, string text, GUIStyle s) { }
        public static bool Button(Rect r, string text) { return false; }
        public static bool Button(Rect r, string text, GUIStyle s) { return false; }
        public static void Box(Rect r, string text) { }
        public static void DrawTexture(Rect r, Texture t) { }
    }
    public partial class GUILayoutOption { }
    public static partial class GUILayout
    {
        public static void Label(string text, params GUILayoutOption[] o) { }
        public static bool Button(string text, params GUILayoutOption[] o) { return false; }
        public static void BeginArea(Rect r) { }
        public static void EndArea() { }
        public static void BeginHorizontal(params GUILayoutOption[] o) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(params GUILayoutOption[] o) { }
        public static void EndVertical() { }
        public static GUILayoutOption Width(float w) { return new GUILayoutOption(); }
        public static GUILayoutOption Height(float h) { return new GUILayoutOption(); }
    }

    public static partial class Graphics { public static void DrawMeshNow(Mesh mesh, Vector3 p, Quaternion q) { } public static void DrawMeshNow(Mesh mesh, Matrix4x4 m) { } }

    // Particles: a holder of the emitter's state; Play/Stop/Emit record it.
    public partial class ParticleSystem : Component
    {
        bool playing;
        public bool isPlaying { get { return playing; } }
        public bool loop = true, playOnAwake = true, enableEmission = true;
        public float startSize = 1f, startSpeed = 5f, startLifetime = 5f, emissionRate = 10f, duration = 5f, startRotation, playbackSpeed = 1f, time;
        public Color startColor = Color.white;
        public int particleCount { get; private set; }
        public int maxParticles = 1000;
        public void Play() { playing = true; }
        public void Play(bool withChildren) { playing = true; }
        public void Stop() { playing = false; }
        public void Stop(bool withChildren) { playing = false; }
        public void Pause() { playing = false; }
        public void Clear() { particleCount = 0; }
        public void Clear(bool withChildren) { particleCount = 0; }
        public void Simulate(float t) { }
        public void Simulate(float t, bool withChildren, bool restart) { if (restart) particleCount = 0; }
    }

    public enum AudioRolloffMode { Logarithmic, Linear, Custom }
    public partial class AudioClip : Object { public float length; public int samples, channels = 1, frequency = 44100; }
    public partial class AudioSource : Behaviour
    {
        bool playing;
        public AudioClip clip;
        public float volume = 1f, pitch = 1f, time, minDistance = 1f, maxDistance = 500f, spatialBlend, panStereo, dopplerLevel = 1f;
        public bool loop, mute, playOnAwake = true, ignoreListenerPause;
        public bool isPlaying { get { return playing; } }
        public AudioRolloffMode rolloffMode;
        public int priority = 128;
        public void Play() { playing = true; }
        public void Play(ulong delay) { playing = true; }
        public void Stop() { playing = false; }
        public void Pause() { playing = false; }
    }
    public partial class AudioListener : Behaviour
    {
        public static float volume = 1f;
        public static bool pause;
    }

    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8 }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
    public partial class AnimationClip : Object { public float length = 1f; public WrapMode wrapMode; public bool legacy; }
    public partial class AnimationState
    {
        public string name;
        public AnimationClip clip;
        public float time, speed = 1f, weight, normalizedTime;
        public float length { get { return clip != null ? clip.length : 0f; } }
        public bool enabled;
        public WrapMode wrapMode;
        public int layer;
    }
    /// <summary>Legacy animation: keeps its clips and which one plays; nothing moves.</summary>
    public partial class Animation : Behaviour, IEnumerable
    {
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        string playingName;
        public AnimationClip clip;
        public bool playAutomatically = true;
        public WrapMode wrapMode;
        public AnimationState this[string name] { get { if (!states.TryGetValue(name, out var s)) states[name] = s = new AnimationState { name = name }; return s; } }
        public bool isPlaying { get { return playingName != null; } }
        public bool IsPlaying(string name) { return playingName == name; }
        public bool Play() { playingName = clip != null ? clip.name : ""; return true; }
        public bool Play(string name) { playingName = name; this[name].enabled = true; return true; }
        public bool Play(PlayMode mode) { return Play(); }
        public bool Play(string name, PlayMode mode) { return Play(name); }
        public void CrossFade(string name) { Play(name); }
        public void CrossFade(string name, float fade) { Play(name); }
        public void Stop() { playingName = null; }
        public void Stop(string name) { if (playingName == name) playingName = null; }
        public void Sample() { }
        public IEnumerator GetEnumerator() { return states.Values.ToList().GetEnumerator(); }
    }

    public partial class AssetBundle : Object
    {
        public Object mainAsset;
        public void Unload(bool all) { }
        public Object Load(string name) { return null; }
        public T LoadAsset<T>(string name) where T : Object { return null; }
        public Object LoadAsset(string name, Type type) { return null; }
    }
}
