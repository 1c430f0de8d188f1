// Stand-in for the Unity engine (UnityEngine): a plain engine with only the members that the game's
// scripts and example/ call. It draws nothing and has no world space: position is the local position
// and rotation is the object's own. Every transform is a RectTransform. Members marked "host" are not
// Unity's: example/ uses them to play the host's part.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }

        /// <summary>
        /// Destroys a GameObject at the end of the frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            // Only a GameObject can be destroyed here: a component fails the cast with
            // InvalidCastException, whereas Unity's Destroy removes just that component.
            Engine.destroyed.Add((GameObject)obj);
        }

        /// <summary>
        /// Copies a GameObject, or a component's GameObject, with its children into the active scene.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            if (original is Component component)
            {
                GameObject copy = Instantiate(component.gameObject);
                return (T)(Object)copy.components[component.gameObject.components.IndexOf(component)];
            }
            GameObject clone = ((GameObject)(Object)original).Copy();
            clone.name += "(Clone)";
            clone.Place();
            return (T)(Object)clone;
        }
    }

    public class ScriptableObject : Object
    {
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal Scene scene;
        internal bool destroyed;

        public Transform transform { get; private set; }
        public bool activeSelf { get; private set; } = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = new RectTransform { gameObject = this };
            components.Add(transform);
            Place();
        }

        internal bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        internal bool live => !destroyed && scene != null && scene.isLoaded && activeInHierarchy;

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            Sync();
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public void SetActive(bool value)
        {
            activeSelf = value;
            Sync();
        }

        internal IEnumerable<GameObject> Tree()
        {
            return transform.children.SelectMany(child => child.gameObject.Tree()).Prepend(this);
        }

        internal void Place()
        {
            Scene target = SceneManager.building ?? SceneManager.active;
            SetScene(target);
            target?.roots.Add(this);
            Sync();
        }

        internal void SetScene(Scene target)
        {
            foreach (GameObject o in Tree())
            {
                o.scene = target;
            }
        }

        /// <summary>
        /// Brings each behaviour of the tree in step with whether its object is live: Awake (once) and
        /// OnEnable when it becomes live, its coroutines stopped when it stops being live.
        /// </summary>
        internal void Sync()
        {
            foreach (GameObject o in Tree().ToList())
            {
                foreach (MonoBehaviour behaviour in o.components.OfType<MonoBehaviour>().ToList())
                {
                    if (o.live && !behaviour.running)
                    {
                        behaviour.running = true;
                        if (!behaviour.awake)
                        {
                            behaviour.awake = true;
                            Engine.Call(behaviour, "Awake");
                        }
                        // OnEnable is called whether or not enabled is false; Unity skips OnEnable
                        // for a disabled behaviour.
                        Engine.Call(behaviour, "OnEnable");
                    }
                    else if (!o.live && behaviour.running)
                    {
                        // Leaving the live state only clears the coroutines; OnDisable is never
                        // called here, unlike Unity, which calls it on deactivation and before
                        // OnDestroy.
                        behaviour.running = false;
                        behaviour.routines.Clear();
                    }
                }
            }
        }

        internal GameObject Copy()
        {
            GameObject copy = (GameObject)MemberwiseClone();
            copy.scene = null;
            copy.components = components.Select(component => component.Copy()).ToList();
            copy.components.ForEach(component => component.gameObject = copy);
            copy.transform = (Transform)copy.components[0];
            foreach (Transform child in transform.children)
            {
                Transform childCopy = child.gameObject.Copy().transform;
                childCopy.parentTransform = copy.transform;
                copy.transform.children.Add(childCopy);
            }
            return copy;
        }

        internal void DestroyNow()
        {
            if (destroyed)
            {
                return;
            }
            foreach (Transform child in transform.children.ToList())
            {
                child.gameObject.DestroyNow();
            }
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>())
            {
                behaviour.routines.Clear();
                if (behaviour.awake)
                {
                    Engine.Call(behaviour, "OnDestroy");
                }
            }
            destroyed = true;
            transform.Detach();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            // Tree includes inactive descendants, so this can return a component on an inactive
            // object; Unity's GetComponentInChildren without includeInactive skips inactive
            // objects.
            return gameObject.Tree().Select(o => o.GetComponent<T>()).FirstOrDefault(c => c != null);
        }

        internal virtual Component Copy()
        {
            return (Component)MemberwiseClone();
        }
    }

    public class MonoBehaviour : Component
    {
        internal List<Routine> routines = new List<Routine>();
        internal bool awake;
        internal bool running;
        internal bool started;

        /// <summary>
        /// A disabled behaviour gets no Update or LateUpdate; its coroutines go on.
        /// </summary>
        public bool enabled = true;

        /// <summary>
        /// Runs the coroutine up to its first yield at once; the frames resume it.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            Routine coroutine = new Routine { body = routine };
            routines.Add(coroutine);
            Step(coroutine);
        }

        public void StartCoroutine(string methodName)
        {
            StartCoroutine((IEnumerator)GetType().GetMethod(methodName, Engine.Methods).Invoke(this, null));
        }

        internal void Resume()
        {
            foreach (Routine routine in routines.ToList())
            {
                if (routines.Contains(routine) && Engine.frame > routine.frame && Time.time >= routine.until)
                {
                    Step(routine);
                }
            }
        }

        private void Step(Routine routine)
        {
            if (!routine.body.MoveNext())
            {
                routines.Remove(routine);
                return;
            }
            routine.frame = Engine.frame;
            // Any other yielded value, a nested IEnumerator included, waits one frame; Unity runs
            // a yielded IEnumerator as a nested coroutine and waits for it to finish.
            routine.until = routine.body.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0;
        }

        internal override Component Copy()
        {
            MonoBehaviour copy = (MonoBehaviour)base.Copy();
            copy.routines = new List<Routine>();
            copy.awake = copy.running = copy.started = false;
            return copy;
        }
    }

    internal class Routine
    {
        public IEnumerator body;
        public int frame;
        public float until;
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public enum Space
    {
        World,
        Self
    }

    public class Transform : Component, IEnumerable
    {
        internal List<Transform> children = new List<Transform>();
        internal Transform parentTransform;

        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Quaternion rotation = Quaternion.identity;

        public Vector3 position
        {
            get { return localPosition; }
            set { localPosition = value; }
        }

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value, true); }
        }

        /// <summary>
        /// Moves the object under another; it joins that one's scene.
        /// </summary>
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            // worldPositionStays is ignored and the local values are kept; Unity, when it is true,
            // changes them to keep the world pose.
            Detach();
            parentTransform = parent;
            if (parent == null)
            {
                gameObject.scene?.roots.Add(gameObject);
            }
            else
            {
                parent.children.Add(this);
                gameObject.SetScene(parent.gameObject.scene);
            }
            gameObject.Sync();
        }

        internal void Detach()
        {
            if (parentTransform == null)
            {
                gameObject.scene?.roots.Remove(gameObject);
            }
            else
            {
                parentTransform.children.Remove(this);
            }
        }

        public Transform Find(string name)
        {
            // Only a direct child with exactly this name is found; Unity also takes a path of
            // names separated by '/'.
            return children.FirstOrDefault(child => child.gameObject.name == name);
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToList().GetEnumerator();
        }

        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            Turn(Quaternion.Euler(eulers), relativeTo);
        }

        public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self)
        {
            Turn(Quaternion.AngleAxis(angle, axis), relativeTo);
        }

        private void Turn(Quaternion turn, Space relativeTo)
        {
            rotation = relativeTo == Space.Self ? rotation * turn : turn * rotation;
        }

        internal override Component Copy()
        {
            Transform copy = (Transform)base.Copy();
            copy.children = new List<Transform>();
            copy.parentTransform = null;
            return copy;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // The camera, pivot, rotation and scale are ignored and true is always returned; Unity
            // projects the point through the camera onto the rectangle's plane and returns false
            // when it cannot.
            localPoint = new Vector2(screenPoint.x - rect.position.x, screenPoint.y - rect.position.y);
            return true;
        }
    }

    public class Canvas : Component
    {
        public Camera worldCamera;
    }

    /// <summary>
    /// Camera.main here returns the first Camera of any tag in the loaded scenes; Unity's takes the
    /// first enabled camera tagged MainCamera.
    /// </summary>
    public class Camera : Component
    {
        /// <summary>
        /// The first camera in the loaded scenes.
        /// </summary>
        public static Camera main => Engine.Loaded().Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null);
    }

    public class Renderer : Component
    {
    }

    public class Animator : Component
    {
        /// <summary>
        /// Host: the trigger set last.
        /// </summary>
        public string trigger { get; private set; }

        public void SetTrigger(string name)
        {
            trigger = name;
        }
    }

    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1f;

        /// <summary>
        /// Host: the clip started last, by Play or PlayOneShot.
        /// </summary>
        public AudioClip played { get; private set; }

        public void Play()
        {
            played = clip;
        }

        public void PlayOneShot(AudioClip clip)
        {
            played = clip;
        }
    }

    public class ParticleSystem : Component
    {
        /// <summary>
        /// Host: seconds that the system stays alive after Play.
        /// </summary>
        public float duration = 1f;
        private float playedAt = float.NegativeInfinity;

        public void Play()
        {
            playedAt = Time.time;
        }

        public bool IsAlive(bool withChildren)
        {
            // withChildren is ignored and life is a fixed duration from the last Play; Unity's
            // IsAlive stays true while the system emits or has particles left.
            return Time.time < playedAt + duration;
        }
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

        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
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

        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator *(Vector3 v, float d) => new Vector3(v.x * d, v.y * d, v.z * d);
    }

    public struct Quaternion
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity => new Quaternion(0, 0, 0, 1);

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
            a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            float length = MathF.Sqrt(axis.x * axis.x + axis.y * axis.y + axis.z * axis.z);
            float half = angle * MathF.PI / 360f;
            float s = length == 0 ? 0 : MathF.Sin(half) / length;
            return new Quaternion(axis.x * s, axis.y * s, axis.z * s, MathF.Cos(half));
        }

        /// <summary>
        /// Turns about z, then x, then y, as Unity's Euler angles do.
        /// </summary>
        public static Quaternion Euler(Vector3 euler)
        {
            return AngleAxis(euler.y, Vector3.up) * AngleAxis(euler.x, new Vector3(1, 0, 0)) * AngleAxis(euler.z, new Vector3(0, 0, 1));
        }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color yellow => new Color(1f, 0.92f, 0.016f, 1f);

        public static Color Lerp(Color from, Color to, float t)
        {
            t = Mathf.Clamp01(t);
            return new Color(from.r + (to.r - from.r) * t, from.g + (to.g - from.g) * t, from.b + (to.b - from.b) * t, from.a + (to.a - from.a) * t);
        }
    }

    public static class Mathf
    {
        public static float Clamp01(float value)
        {
            return value < 0 ? 0 : value > 1 ? 1 : value;
        }
    }

    public static class Random
    {
        private static readonly System.Random random = new System.Random();

        public static float Range(float min, float max)
        {
            // The result can equal min but never max; Unity's float Range includes both ends.
            return min + (float)random.NextDouble() * (max - min);
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public static class Input
    {
        internal static bool mouseDown;

        public static Vector3 mousePosition { get; internal set; }

        public static bool GetMouseButtonDown(int button)
        {
            // Only button 0 can report a press; Unity also reports the right and middle buttons.
            return button == 0 && mouseDown;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Error.WriteLine(message);
        }
    }

    /// <summary>
    /// Kept in a file, as Unity keeps them between runs: the path is the environment variable
    /// PLAYERPREFS_FILE, else playerprefs.txt in the working folder.
    /// </summary>
    public static class PlayerPrefs
    {
        private static string loadedPath;
        private static Dictionary<string, int> values;

        private static Dictionary<string, int> Values
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "playerprefs.txt";
                if (path != loadedPath)
                {
                    loadedPath = path;
                    values = File.Exists(path) ? File.ReadAllLines(path).Select(line => line.Split('=')).ToDictionary(pair => pair[0], pair => int.Parse(pair[1])) : new Dictionary<string, int>();
                }
                return values;
            }
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static int GetInt(string key)
        {
            return Values.GetValueOrDefault(key);
        }

        public static void SetInt(string key, int value)
        {
            // Each change is written to the file at once; Unity writes preferences on quit or when
            // PlayerPrefs.Save is called.
            Values[key] = value;
            Save();
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        private static void Save()
        {
            File.WriteAllLines(loadedPath, values.Select(pair => pair.Key + "=" + pair.Value));
        }
    }

    /// <summary>
    /// Host: runs the frames.
    /// </summary>
    public static class Engine
    {
        internal const BindingFlags Methods = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        internal static readonly List<GameObject> destroyed = new List<GameObject>();
        internal static int frame;
        private static bool clicked;
        private static Button pressed;

        /// <summary>
        /// Host: a click in the next frame, on a button or, with null, on no button.
        /// </summary>
        public static void Click(Button button)
        {
            clicked = true;
            pressed = button;
        }

        /// <summary>
        /// Host: runs one frame of the given length.
        /// </summary>
        public static void RunFrame(float deltaTime)
        {
            frame++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            SceneManager.FinishLoads();
            Input.mouseDown = clicked;
            if (pressed != null && pressed.interactable && pressed.gameObject.live)
            {
                pressed.onClick.Invoke();
            }
            clicked = false;
            pressed = null;
            List<MonoBehaviour> behaviours = Behaviours();
            // Start runs for every live behaviour not yet started, even one whose enabled is
            // false; Unity waits until a behaviour is enabled before calling its Start.
            foreach (MonoBehaviour behaviour in behaviours.Where(b => !b.started))
            {
                behaviour.started = true;
                Call(behaviour, "Start");
            }
            behaviours.Where(behaviour => behaviour.enabled).ToList().ForEach(behaviour => Call(behaviour, "Update"));
            Behaviours().ForEach(behaviour => behaviour.Resume());
            Behaviours().Where(behaviour => behaviour.started && behaviour.enabled).ToList().ForEach(behaviour => Call(behaviour, "LateUpdate"));
            destroyed.ToList().ForEach(o => o.DestroyNow());
            destroyed.Clear();
            SceneManager.FinishUnloads();
            Input.mouseDown = false;
        }

        /// <summary>
        /// Host: unloads every scene and starts the clock again.
        /// </summary>
        public static void Reset()
        {
            SceneManager.scenes.ToList().ForEach(SceneManager.Unload);
            destroyed.Clear();
            frame = 0;
            Time.time = 0;
            clicked = false;
            pressed = null;
        }

        internal static IEnumerable<GameObject> Loaded()
        {
            return SceneManager.scenes.Where(s => s.isLoaded).SelectMany(s => s.roots.ToList()).SelectMany(o => o.Tree()).Where(o => o.live);
        }

        private static List<MonoBehaviour> Behaviours()
        {
            return Loaded().SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
        }

        internal static void Call(MonoBehaviour behaviour, string method)
        {
            if (behaviour.running || method == "OnDestroy")
            {
                behaviour.GetType().GetMethod(method, Methods)?.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, null, null);
            }
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TextAreaAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class RequireComponent : Attribute
    {
        /// <summary>
        /// The type is dropped, so AddComponent never adds the required component, as Unity does.
        /// </summary>
        public RequireComponent(Type type)
        {
        }
    }
}
