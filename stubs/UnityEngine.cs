// Stand-in for the engine's core API (UnityEngine): objects, components, plain maths, time, input,
// logging, resources and assets. No rendering, no physics; the frame loop is in Engine.cs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Instantiate keeps the original's name, where Unity appends "(Clone)". Copied component
    /// fields still point at the original's objects, where Unity remaps references inside the
    /// copied hierarchy to the copies.
    /// </summary>
    public class Object
    {
        private string objectName;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        public static T FindObjectOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>().FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Engine.FindAll<T>(false).ToArray();
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            Component component = original as Component;
            GameObject source = component != null ? component.gameObject : (GameObject)(Object)original;
            GameObject clone = source.Clone(null);
            Engine.AwakeTree(clone);
            if (component == null)
            {
                return (T)(Object)clone;
            }
            return (T)(Object)clone.Components[source.Components.IndexOf(component)];
        }

        /// <summary>
        /// Removes just that component from its object and sends it OnDestroy.
        /// </summary>
        public static void DestroyImmediate(Object obj)
        {
            // Only a component can be passed here, because a GameObject fails this cast, while
            // Unity's DestroyImmediate also destroys whole objects.
            Component component = (Component)obj;
            component.gameObject.Components.Remove(component);
            Engine.Call(component, "OnDestroy");
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();
        private bool isActive = true;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            AddComponent(components.Contains(typeof(RectTransform)) ? typeof(RectTransform) : typeof(Transform));
            foreach (Type type in components.Where(t => t != typeof(RectTransform)))
            {
                AddComponent(type);
            }
            Engine.Objects.Add(this);
        }

        private GameObject()
        {
        }

        public Transform transform { get { return (Transform)Components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return isActive; } }
        public bool activeInHierarchy
        {
            get { return isActive && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        /// <summary>
        /// Unity sends OnDisable when an object is deactivated; this stub only clears the flag.
        /// </summary>
        public void SetActive(bool value)
        {
            isActive = value;
            if (value)
            {
                Engine.AwakeTree(this);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            Component component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            Components.Add(component);
            if (Engine.IsLoaded && activeInHierarchy)
            {
                Engine.AwakeTree(this);
            }
            return component;
        }

        public T GetComponent<T>()
        {
            return Components.OfType<T>().FirstOrDefault();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentsInChildren<T>().FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>()
        {
            if (!activeInHierarchy)
            {
                return new T[0];
            }
            return Components.OfType<T>()
                .Concat(transform.Children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>())).ToArray();
        }

        public void SendMessage(string methodName)
        {
            foreach (Component component in Components.ToArray())
            {
                Engine.Call(component, methodName);
            }
        }

        /// <summary>
        /// Copies this object, its components' fields and its children, keeping activeSelf.
        /// </summary>
        internal GameObject Clone(Transform parent)
        {
            GameObject clone = new GameObject { name = name, isActive = isActive };
            foreach (Component component in Components)
            {
                Component copy = component.Copy();
                copy.gameObject = clone;
                clone.Components.Add(copy);
            }
            clone.transform.parent = parent;
            Engine.Objects.Add(clone);
            foreach (Transform child in transform.Children.ToArray())
            {
                child.gameObject.Clone(clone.transform);
            }
            return clone;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }

        internal virtual Component Copy()
        {
            return (Component)MemberwiseClone();
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        public void StartCoroutine(System.Collections.IEnumerator routine)
        {
            Engine.StartCoroutine(routine);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Engine.AddInvoke(this, methodName, time, repeatRate);
        }

        public void CancelInvoke(string methodName)
        {
            Engine.CancelInvoke(this, methodName);
        }
    }

    public class Transform : Component
    {
        internal List<Transform> Children = new List<Transform>();
        private Transform parentTransform;

        public Vector3 position;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Quaternion rotation = Quaternion.identity;

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation.eulerAngles = value; } }

        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                if (parentTransform != null)
                {
                    parentTransform.Children.Remove(this);
                }
                parentTransform = value;
                if (value != null)
                {
                    value.Children.Add(this);
                }
            }
        }

        internal override Component Copy()
        {
            Transform copy = (Transform)base.Copy();
            copy.Children = new List<Transform>();
            copy.parentTransform = null;
            return copy;
        }
    }

    public class RectTransform : Transform
    {
    }

    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 Lerp(Vector2 a, Vector2 b, float t)
        {
            return new Vector2(Mathf.Lerp(a.x, b.x, t), Mathf.Lerp(a.y, b.y, t));
        }

        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
        public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
    }

    /// <summary>
    /// A plain holder of three angles in degrees; no quaternion maths.
    /// </summary>
    public struct Quaternion
    {
        public Vector3 eulerAngles;

        public static Quaternion identity { get { return new Quaternion(); } }

        public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
        {
            Vector3 from = a.eulerAngles, to = b.eulerAngles;
            return new Quaternion
            {
                eulerAngles = new Vector3(Mathf.Lerp(from.x, to.x, t), Mathf.Lerp(from.y, to.y, t), Mathf.Lerp(from.z, to.z, t))
            };
        }
    }

    public static class Mathf
    {
        public static float Lerp(float a, float b, float t)
        {
            t = Math.Max(0f, Math.Min(1f, t));
            return a + (b - a) * t;
        }

        public static int FloorToInt(float f)
        {
            return (int)Math.Floor(f);
        }
    }

    public static class Random
    {
        private static System.Random random = new System.Random();

        /// <summary>
        /// The upper bound is excluded; equal bounds give min.
        /// </summary>
        public static int Range(int min, int max)
        {
            return max <= min ? min : random.Next(min, max);
        }
    }

    public static class Time
    {
        public static float time { get { return (float)Engine.Now; } }
        /// <summary>
        /// Both clocks read the same engine time, whereas Unity's fixedTime moves only in
        /// fixed-step increments.
        /// </summary>
        public static float fixedTime { get { return (float)Engine.Now; } }
    }

    public static class Input
    {
        /// <summary>
        /// Only the left button (0) can read as pressed, while Unity reports the other mouse
        /// buttons too.
        /// </summary>
        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && Engine.MouseDown;
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); }
        public static void LogError(object message) { Console.Error.WriteLine("error: " + message); }
    }

    public enum SystemLanguage
    {
        English,
        Russian
    }

    public static class Application
    {
        private static string dataPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "BridgeGame");

        /// <summary>
        /// Settable by the host; the folder is created when missing.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(dataPath);
                return dataPath;
            }
            set { dataPath = value; }
        }

        public static SystemLanguage systemLanguage
        {
            get
            {
                // Any UI culture but Russian maps to English, whereas Unity reports many more
                // languages.
                return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "ru"
                    ? SystemLanguage.Russian : SystemLanguage.English;
            }
        }

        public static void OpenURL(string url)
        {
            // Prints the address to standard output instead of opening it in a browser as Unity
            // does.
            Console.WriteLine("[url] " + url);
        }
    }

    public static class Resources
    {
        private static string Folder(string path)
        {
            return Path.Combine(AppContext.BaseDirectory, "Resources", path);
        }

        /// <summary>
        /// Reads Resources/PATH.* beside the game; only text assets are served.
        /// </summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            string folder = Path.GetDirectoryName(Folder(path));
            string file = Directory.GetFiles(folder, Path.GetFileName(path) + ".*").FirstOrDefault();
            if (file == null || systemTypeInstance != typeof(TextAsset))
            {
                return null;
            }
            return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
        }

        /// <summary>
        /// One Sprite per PNG in the folder, named by file name, its rect read from the PNG header.
        /// </summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            List<T> found = new List<T>();
            foreach (string file in Directory.GetFiles(Folder(path), "*.png").OrderBy(f => Path.GetFileNameWithoutExtension(f), StringComparer.Ordinal))
            {
                byte[] header = new byte[24];
                using (FileStream stream = File.OpenRead(file))
                {
                    stream.ReadExactly(header, 0, header.Length);
                }
                Sprite sprite = new Sprite
                {
                    name = Path.GetFileNameWithoutExtension(file),
                    rect = new Rect(0, 0, ReadBigEndian(header, 16), ReadBigEndian(header, 20))
                };
                if (sprite is T)
                {
                    found.Add((T)(Object)sprite);
                }
            }
            return found.ToArray();
        }

        private static int ReadBigEndian(byte[] data, int offset)
        {
            return data[offset] << 24 | data[offset + 1] << 16 | data[offset + 2] << 8 | data[offset + 3];
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; private set; }
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    public class Sprite : Object
    {
        public Rect rect;
    }

    public class Material : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class Renderer : Component
    {
        public Material material;
        public string sortingLayerName = "Default";
        public int sortingOrder;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
    }

    public class MeshRenderer : Renderer
    {
    }

    public class LineRenderer : Renderer
    {
    }

    public class Rigidbody2D : Component
    {
        public bool isKinematic;
        /// <summary>
        /// Forces are only summed here; nothing simulates them.
        /// </summary>
        public Vector2 velocity;

        public void AddForce(Vector2 force)
        {
            velocity += force;
        }

        public void WakeUp()
        {
        }
    }

    public class Collider2D : Component
    {
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1;
    }

    public class AudioSource : Behaviour
    {
        public float volume = 1;
        public bool mute;

        /// <summary>
        /// Play, Stop and PlayOneShot do nothing here, where Unity would start or stop audio.
        /// </summary>
        public void Play() { }
        public void Stop() { }
        public void PlayOneShot(AudioClip clip, float volumeScale = 1) { }
    }

    /// <summary>
    /// Keeps the played state and the parameters; clips given by the scene send an end event or show
    /// a sprite frame, as the engine's animations do.
    /// </summary>
    public class Animator : Behaviour
    {
        internal class Clip
        {
            public string EndEvent;
            public float Length;
            public Sprite Frame;
        }

        internal Dictionary<string, Clip> Clips = new Dictionary<string, Clip>();
        internal Dictionary<string, bool> Bools = new Dictionary<string, bool>();
        internal double PlayedAt;
        internal bool EndSent;

        public string State { get; private set; }

        public void AddClip(string state, string endEvent, float length, Sprite frame = null)
        {
            Clips[state] = new Clip { EndEvent = endEvent, Length = length, Frame = frame };
        }

        public void Play(string stateName)
        {
            State = stateName;
            PlayedAt = Engine.Now;
            EndSent = false;
        }

        public void SetBool(string name, bool value)
        {
            Bools[name] = value;
        }

        internal override Component Copy()
        {
            Animator copy = (Animator)base.Copy();
            copy.Bools = new Dictionary<string, bool>(Bools);
            return copy;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    public class WaitForSeconds
    {
        public readonly float Seconds;

        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }
    }
}
