// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI, UnityEngine.EventSystems and
// UnityEngine.AddressableAssets): only the members the minimap plug-in calls. Objects, components and
// the transform hierarchy are kept in memory; nothing is rendered. Frame.Run plays the engine's frame.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum HideFlags { None = 0, HideAndDontSave = 61 }
    public enum FilterMode { Bilinear }
    public enum TextureWrapMode { Clamp }
    public enum TextureFormat { RGBA32 = 4 }
    public enum RenderTextureFormat { ARGB32 = 0 }
    public enum CameraClearFlags { SolidColor = 2 }
    public enum RenderingPath { DeferredShading = 3 }
    public enum KeyCode { None, Equals, Minus, M, N, LeftShift }

    public class Object
    {
        private static int nextId;
        private readonly int instanceId = ++nextId;
        internal bool destroyed;

        public virtual string name { get; set; }
        public HideFlags hideFlags { get; set; }

        public int GetInstanceID() => instanceId;

        // Like the engine's objects, a destroyed one converts to false.
        public static implicit operator bool(Object o) => o is object && !o.destroyed;

        /// <summary>
        /// Destroys at once here, calling OnDestroy within this call; Unity defers destruction to
        /// the end of the current frame.
        /// </summary>
        public static void Destroy(Object o)
        {
            if (!o) return;
            switch (o)
            {
                case GameObject go: go.DestroyTree(); break;
                case Component c: c.DestroyComponent(); break;
                default: o.destroyed = true; break;
            }
        }

        /// <summary>
        /// Does nothing here; Unity keeps the object alive across scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object o) { }
    }

    public class GameObject : Object
    {
        private static readonly List<GameObject> live = new List<GameObject>();
        private readonly List<Component> components = new List<Component>();
        private bool active = true;

        public GameObject(string name) : this(name, new Type[0]) { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            Attach(transform);
            foreach (Type type in components.Where(t => t != typeof(RectTransform) && t != typeof(Transform)))
                AddComponent(type);
            live.Add(this);
        }

        public Transform transform { get; private set; }
        public int layer { get; set; }
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Only sets the flag here; Unity also calls OnEnable or OnDisable on the object's
        /// components.
        /// </summary>
        public void SetActive(bool value) => active = value;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>
        /// Only Awake runs here, even on an inactive object; Unity delays Awake until the object is
        /// active, also calls OnEnable, and calls Start before the first Update.
        /// </summary>
        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            Attach(component);
            // As in the engine, Awake runs as the component is added.
            component.Invoke("Awake");
            return component;
        }

        public T GetComponent<T>() where T : class => components.Where(c => c).OfType<T>().FirstOrDefault();

        /// <summary>The first live object of that name, as the engine's GameObject.Find.</summary>
        public static GameObject Find(string name) => live.FirstOrDefault(g => g && g.name == name);

        private void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour behaviour) MonoBehaviour.Live.Add(behaviour);
        }

        internal void DestroyTree()
        {
            foreach (Transform child in transform.Children.ToList()) child.gameObject.DestroyTree();
            foreach (Component c in components.ToList()) c.DestroyComponent();
            transform.SetParent(null, false);
            destroyed = true;
            live.Remove(this);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();

        internal void Invoke(string method)
        {
            for (Type t = GetType(); t != null && t != typeof(Component); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null) { m.Invoke(this, null); return; }
            }
        }

        internal void DestroyComponent()
        {
            if (destroyed) return;
            Invoke("OnDestroy");
            destroyed = true;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal static readonly List<MonoBehaviour> Live = new List<MonoBehaviour>();
    }

    /// <summary>The engine's frame, as the host runs it: Update, then LateUpdate, on every live behaviour.</summary>
    public static class Frame
    {
        /// <summary>
        /// No Start or FixedUpdate is called and no camera renders here, unlike Unity's player
        /// loop.
        /// </summary>
        public static void Run(float deltaTime)
        {
            Time.unscaledDeltaTime = deltaTime;
            MonoBehaviour.Live.RemoveAll(b => !b);
            foreach (string step in new[] { "Update", "LateUpdate" })
                foreach (MonoBehaviour b in MonoBehaviour.Live.ToList())
                    if (b && b.enabled && b.gameObject.activeInHierarchy) b.Invoke(step);
            Input.EndFrame();
        }
    }

    public static class Time
    {
        public static float unscaledDeltaTime { get; set; }
    }

    /// <summary>Keyboard state that the host sets: Press holds a key and makes it go down this frame.</summary>
    public static class Input
    {
        private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);

        public static void Press(KeyCode key) { held.Add(key); down.Add(key); }
        public static void Release(KeyCode key) => held.Remove(key);
        internal static void EndFrame() => down.Clear();
    }

    public class Transform : Component
    {
        internal readonly List<Transform> Children = new List<Transform>();

        /// <summary>
        /// A world position stored on its own: moving or re-parenting the parent leaves it as set,
        /// whereas in Unity a child's world position follows its parent.
        /// </summary>
        public Vector3 position { get; set; }
        public Quaternion rotation { get; set; }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value.x, value.y, value.z); }
        /// <summary>
        /// Kept apart from rotation here; in Unity it is derived from the local rotation, and
        /// setting it turns the object.
        /// </summary>
        public Vector3 localEulerAngles { get; set; }
        public Transform parent { get; private set; }
        public int childCount => Children.Count;

        /// <summary>The rotated +z axis, for Euler angles applied z, then x, then y.</summary>
        public Vector3 forward
        {
            get
            {
                Vector3 e = rotation.eulerAngles * Mathf.Deg2Rad;
                return new Vector3(Mathf.Sin(e.y) * Mathf.Cos(e.x), -Mathf.Sin(e.x), Mathf.Cos(e.y) * Mathf.Cos(e.x));
            }
        }

        /// <summary>
        /// worldPositionStays is ignored here; in Unity, false keeps the child's local values, so
        /// its world position moves with the new parent.
        /// </summary>
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            parent?.Children.Remove(this);
            parent = newParent;
            newParent?.Children.Add(this);
        }

        public Transform GetChild(int index) => Children[index];
        public int GetSiblingIndex() => parent == null ? 0 : parent.Children.IndexOf(this);

        public void SetAsLastSibling()
        {
            if (parent == null) return;
            parent.Children.Remove(this);
            parent.Children.Add(this);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchorMin { get; set; }
        public Vector2 anchorMax { get; set; }
        public Vector2 pivot { get; set; }
        public Vector2 anchoredPosition { get; set; }
        public Vector2 sizeDelta { get; set; }
        /// <summary>
        /// All seven values are stored separately here; in Unity offsetMin and offsetMax are
        /// computed from anchors, pivot, anchoredPosition and sizeDelta, and setting one changes
        /// the others.
        /// </summary>
        public Vector2 offsetMin { get; set; }
        public Vector2 offsetMax { get; set; }
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }

        public static Vector2 zero => new Vector2(0f, 0f);
        public static Vector2 one => new Vector2(1f, 1f);
        public float sqrMagnitude => x * x + y * y;
        public float magnitude => Mathf.Sqrt(sqrMagnitude);
        public Vector2 normalized => magnitude > 1e-5f ? this / magnitude : zero;

        public static float Dot(Vector2 a, Vector2 b) => a.x * b.x + a.y * b.y;
        public static Vector2 Max(Vector2 a, Vector2 b) => new Vector2(Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y));
        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static Vector2 operator *(float d, Vector2 a) => a * d;
        public static Vector2 operator /(Vector2 a, float d) => new Vector2(a.x / d, a.y / d);
        public override string ToString() => $"({x:0.0}, {y:0.0})";
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 zero => new Vector3(0f, 0f, 0f);
        public static Vector3 up => new Vector3(0f, 1f, 0f);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public override string ToString() => $"({x:0.0}, {y:0.0}, {z:0.0})";
    }

    /// <summary>Holds its Euler angles; only Euler and eulerAngles are called.</summary>
    public struct Quaternion
    {
        /// <summary>
        /// Returns the angles exactly as given, negative or above 360 included; Unity's eulerAngles
        /// gives each angle in the 0 to 360 range.
        /// </summary>
        public Vector3 eulerAngles { get; private set; }
        public static Quaternion Euler(float x, float y, float z) => new Quaternion { eulerAngles = new Vector3(x, y, z) };
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1f, 1f, 1f, 1f);
        public override string ToString() => $"RGBA({r:0.00}, {g:0.00}, {b:0.00}, {a:0.00})";
    }

    public struct Color32
    {
        public byte r, g, b, a;
        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public static class Mathf
    {
        public const float Deg2Rad = (float)(Math.PI / 180.0);
        public const float Rad2Deg = (float)(180.0 / Math.PI);

        public static float Abs(float f) => Math.Abs(f);
        public static float Min(float a, float b) => a < b ? a : b;
        public static float Max(float a, float b) => a > b ? a : b;
        public static int Max(int a, int b) => a > b ? a : b;
        public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
        public static int Clamp(int v, int min, int max) => v < min ? min : v > max ? max : v;
        public static float Clamp01(float v) => Clamp(v, 0f, 1f);
        public static float Sqrt(float f) => (float)Math.Sqrt(f);
        public static float Sign(float f) => f >= 0f ? 1f : -1f;
        public static float Sin(float f) => (float)Math.Sin(f);
        public static float Cos(float f) => (float)Math.Cos(f);
        public static float Atan(float f) => (float)Math.Atan(f);
        public static float Atan2(float y, float x) => (float)Math.Atan2(y, x);
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        public FilterMode filterMode { get; set; }
        public TextureWrapMode wrapMode { get; set; }
    }

    public class Texture2D : Texture
    {
        private Color32[] pixels;

        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width;
            this.height = height;
            pixels = new Color32[width * height];
        }

        /// <summary>
        /// Takes an array of any length and leaves width and height alone; Unity rejects an array
        /// smaller than the texture.
        /// </summary>
        public void SetPixels32(Color32[] colors) => pixels = (Color32[])colors.Clone();
        public Color32[] GetPixels32() => (Color32[])pixels.Clone();
        /// <summary>
        /// Does nothing here; Unity uploads the pixels to the GPU.
        /// </summary>
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width;
            this.height = height;
        }

        public int antiAliasing { get; set; }
        public bool Create() => true;
        public void Release() { }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        /// <summary>
        /// Keeps only the texture; rect, pivot and pixelsPerUnit are dropped, unlike Unity's
        /// sprites.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) =>
            new Sprite { texture = texture };
    }

    public class Shader : Object
    {
        /// <summary>
        /// Returns a new shader for any name; Unity returns null when no shader has that name.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        public Material(Shader shader) { }
    }

    public static class Graphics
    {
        /// <summary>
        /// Copies nothing here; Unity renders the source into dest through the material.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
    }

    public static class RenderSettings
    {
        public static bool fog { get; set; }
    }

    public static class QualitySettings
    {
        public static float shadowDistance { get; set; }
    }

    public class Camera : Behaviour
    {
        /// <summary>Called as each camera renders.</summary>
        public static Action<Camera> onPreRender;

        public CameraClearFlags clearFlags { get; set; }
        public Color backgroundColor { get; set; }
        public bool orthographic { get; set; }
        public float aspect { get; set; }
        public bool allowHDR { get; set; }
        public bool allowMSAA { get; set; }
        public bool useOcclusionCulling { get; set; }
        public RenderingPath renderingPath { get; set; }
        public float depth { get; set; }
        /// <summary>
        /// Clip planes and field of view start at zero here; a new Unity camera starts at 0.3, 1000
        /// and 60.
        /// </summary>
        public float nearClipPlane { get; set; }
        public float farClipPlane { get; set; }
        public float fieldOfView { get; set; }
        public int cullingMask { get; set; }
        public RenderTexture targetTexture { get; set; }

        /// <summary>No renderer stands behind this: it draws nothing.</summary>
        public void Render() => onPreRender?.Invoke(this);
    }

    public class Canvas : Behaviour { }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
        /// <summary>
        /// Throws InvalidCastException on an object built without RectTransform; Unity gives a
        /// Graphic's object a RectTransform when the component is added.
        /// </summary>
        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
        public bool preserveAspect { get; set; }
    }

    public class RawImage : Graphic
    {
        public Texture texture { get; set; }
    }

    public class Mask : MonoBehaviour
    {
        public bool showMaskGraphic { get; set; } = true;
    }

    public class LayoutElement : MonoBehaviour
    {
        public bool ignoreLayout { get; set; }
    }

    public class InputField : MonoBehaviour { }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }
        public GameObject currentSelectedGameObject { get; set; }
    }
}

namespace UnityEngine.AddressableAssets
{
    public class InvalidKeyException : Exception
    {
        public InvalidKeyException(string key, Type type) : base($"No {type.Name} asset under key '{key}'.") { }
    }

    public struct AsyncOperationHandle<T>
    {
        private readonly string key;
        internal AsyncOperationHandle(string key) { this.key = key; }

        public T WaitForCompletion()
        {
            if (Addressables.Catalog.TryGetValue(key, out Object asset) && asset is T found) return found;
            throw new InvalidKeyException(key, typeof(T));
        }
    }

    /// <summary>Loads assets from a catalogue that the host fills; a key it lacks, or of another type, fails.</summary>
    public static class Addressables
    {
        public static readonly Dictionary<string, Object> Catalog = new Dictionary<string, Object>();

        public static AsyncOperationHandle<T> LoadAssetAsync<T>(object key) => new AsyncOperationHandle<T>(key as string);
    }
}
