// Stand-in for the engine's player loop: not part of the engine's API. The host (player/, tests)
// builds objects, then calls Load once and runs frames, taps and button clicks through it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// Each Frame runs FixedUpdate once and advances Now by 0.02 s. Unity also uses a 0.02 s
        /// fixed step by default, but it runs FixedUpdate zero or more times per frame.
        /// </summary>
        public const double FrameTime = 0.02;
        private const double Epsilon = 1e-6;

        private class Invoke
        {
            public MonoBehaviour Target;
            public string Method;
            public double Due;
            public double Period;
        }

        private class Routine
        {
            public IEnumerator Body;
            public double ResumeAt;
        }

        internal static readonly List<GameObject> Objects = new List<GameObject>();
        private static readonly HashSet<Component> awoken = new HashSet<Component>();
        private static readonly HashSet<Component> started = new HashSet<Component>();
        private static readonly List<Invoke> invokes = new List<Invoke>();
        private static readonly List<Routine> routines = new List<Routine>();
        private static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        private static long frame;
        private static Button clicked;

        public static bool IsLoaded { get; private set; }
        public static double Now { get { return frame * FrameTime; } }
        internal static bool MouseDown { get; private set; }

        /// <summary>
        /// Forgets every object and timer, as a new scene would.
        /// </summary>
        public static void Reset()
        {
            Objects.Clear();
            awoken.Clear();
            started.Clear();
            invokes.Clear();
            routines.Clear();
            frame = 0;
            clicked = null;
            IsLoaded = false;
            EventSystem.current = null;
        }

        /// <summary>
        /// Awake on every object active in the hierarchy, in creation order.
        /// </summary>
        public static void Load()
        {
            IsLoaded = true;
            foreach (GameObject gameObject in Objects.ToArray())
            {
                AwakeTree(gameObject);
            }
        }

        public static void Frame()
        {
            foreach (MonoBehaviour behaviour in Live())
            {
                if (awoken.Contains(behaviour) && started.Add(behaviour))
                {
                    Call(behaviour, "Start");
                }
            }
            Send("FixedUpdate");
            Send("Update");
            if (clicked != null)
            {
                Button button = clicked;
                clicked = null;
                button.onClick.Invoke();
            }
            RunInvokes();
            RunRoutines();
            RunAnimators();
            Send("LateUpdate");
            frame++;
        }

        public static void Tap()
        {
            MouseDown = true;
            Frame();
            MouseDown = false;
        }

        /// <summary>
        /// Presses a button active in the hierarchy and interactable: it is selected for a frame with
        /// the mouse down, whose listeners run after Update. Returns false when it cannot be pressed.
        /// </summary>
        public static bool Click(Button button)
        {
            if (!button.IsActive() || !button.interactable)
            {
                return false;
            }
            EventSystem.current.currentSelectedGameObject = button.gameObject;
            clicked = button;
            Tap();
            EventSystem.current.currentSelectedGameObject = null;
            return true;
        }

        public static IEnumerable<T> FindAll<T>(bool includeInactive)
        {
            return Objects.Where(o => includeInactive || o.activeInHierarchy).SelectMany(o => o.Components.OfType<T>()).ToArray();
        }

        internal static void AwakeTree(GameObject gameObject)
        {
            if (!IsLoaded || !gameObject.activeInHierarchy)
            {
                return;
            }
            foreach (MonoBehaviour behaviour in gameObject.Components.OfType<MonoBehaviour>().ToArray())
            {
                if (awoken.Add(behaviour))
                {
                    Call(behaviour, "Awake");
                }
            }
            foreach (Transform child in gameObject.transform.Children.ToArray())
            {
                AwakeTree(child.gameObject);
            }
        }

        /// <summary>
        /// Calls a parameterless method by name, private ones too, when the component has it.
        /// </summary>
        internal static void Call(Component component, string methodName)
        {
            string key = component.GetType().FullName + "." + methodName;
            MethodInfo method;
            if (!methods.TryGetValue(key, out method))
            {
                for (Type type = component.GetType(); type != null && method == null; type = type.BaseType)
                {
                    method = type.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                methods[key] = method;
            }
            if (method != null)
            {
                try
                {
                    method.Invoke(component, null);
                }
                catch (TargetInvocationException e)
                {
                    // An exception from a message stops the whole host here, whereas Unity logs it
                    // and goes on with the frame.
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            }
        }

        internal static void AddInvoke(MonoBehaviour target, string method, float delay, float period)
        {
            invokes.Add(new Invoke { Target = target, Method = method, Due = Now + delay, Period = period });
        }

        internal static void CancelInvoke(MonoBehaviour target, string method)
        {
            invokes.RemoveAll(i => i.Target == target && i.Method == method);
        }

        internal static void StartCoroutine(IEnumerator body)
        {
            Resume(new Routine { Body = body });
        }

        private static IEnumerable<MonoBehaviour> Live()
        {
            return FindAll<MonoBehaviour>(false).Where(b => b.gameObject.activeInHierarchy && b.gameObject.Components.Contains(b));
        }

        private static void Send(string message)
        {
            foreach (MonoBehaviour behaviour in Live())
            {
                if (started.Contains(behaviour))
                {
                    Call(behaviour, message);
                }
            }
        }

        private static void RunInvokes()
        {
            foreach (Invoke invoke in invokes.ToArray())
            {
                while (invokes.Contains(invoke) && invoke.Due <= Now + Epsilon)
                {
                    if (invoke.Period <= 0)
                    {
                        invokes.Remove(invoke);
                    }
                    invoke.Due += invoke.Period;
                    Call(invoke.Target, invoke.Method);
                }
            }
        }

        private static void RunRoutines()
        {
            foreach (Routine routine in routines.ToArray())
            {
                if (routine.ResumeAt <= Now + Epsilon)
                {
                    routines.Remove(routine);
                    Resume(routine);
                }
            }
        }

        private static void Resume(Routine routine)
        {
            if (routine.Body.MoveNext())
            {
                WaitForSeconds wait = routine.Body.Current as WaitForSeconds;
                // Any yield other than WaitForSeconds resumes one frame later, including a nested
                // coroutine, which Unity would instead wait on until it ends.
                routine.ResumeAt = Now + (wait != null ? wait.Seconds : FrameTime);
                routines.Add(routine);
            }
        }

        private static void RunAnimators()
        {
            foreach (Animator animator in FindAll<Animator>(false))
            {
                Animator.Clip clip;
                if (animator.State == null || !animator.Clips.TryGetValue(animator.State, out clip))
                {
                    continue;
                }
                if (clip.EndEvent != null && !animator.EndSent && Now - animator.PlayedAt + Epsilon >= clip.Length)
                {
                    animator.EndSent = true;
                    animator.gameObject.SendMessage(clip.EndEvent);
                }
                SpriteRenderer renderer = animator.GetComponent<SpriteRenderer>();
                if (clip.Frame != null && renderer != null)
                {
                    renderer.sprite = clip.Frame;
                }
            }
        }
    }
}
