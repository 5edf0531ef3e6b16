// A plain stand-in for the Unity engine, not the engine: the frame loop, coroutines, time, input and
// the console log. Engine and the host calls on Input (Press, Hold, Release) are the host's side.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// The scene and its frame step, driven by the host or a test.
    /// </summary>
    public static class Engine
    {
        public static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<(MonoBehaviour target, string method, float time)> invokes = new List<(MonoBehaviour, string, float)>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static int frame;

        /// <summary>
        /// Empties the scene, as loading a new one does.
        /// </summary>
        public static void Reset()
        {
            objects.Clear();
            invokes.Clear();
            coroutines.Clear();
            Input.Clear();
            Time.time = 0;
            frame = 0;
        }

        public static void Step(float deltaTime)
        {
            frame++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;

            List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
            foreach (GameObject gameObject in objects.ToArray())
            {
                foreach (Component component in gameObject.components)
                {
                    if (component is MonoBehaviour behaviour)
                    {
                        behaviours.Add(behaviour);
                    }
                }
            }
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (!behaviour.started && Runs(behaviour))
                {
                    behaviour.started = true;
                    behaviour.Call("Start");
                }
            }
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (behaviour.started && Runs(behaviour))
                {
                    behaviour.Call("Update");
                }
            }

            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                if (coroutine.Ready())
                {
                    coroutine.Step();
                }
            }
            coroutines.RemoveAll(coroutine => coroutine.done);

            foreach (var invoke in invokes.ToArray())
            {
                if (Time.time >= invoke.time)
                {
                    invokes.Remove(invoke);
                    invoke.target.Call(invoke.method);
                }
            }

            // Physics2D.Simulate is called once per frame with that frame's delta, after Update,
            // coroutines and invokes. Unity instead steps physics on a fixed timestep, zero or
            // more times per frame, and before Update runs.
            Physics2D.Simulate(deltaTime);
            Input.EndFrame();
        }

        static bool Runs(MonoBehaviour behaviour)
        {
            return behaviour.enabled && !behaviour.destroyed && behaviour.gameObject.activeInHierarchy;
        }

        internal static Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine(routine);
            coroutine.Step();
            if (!coroutine.done)
            {
                coroutines.Add(coroutine);
            }
            return coroutine;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>
    /// Runs an enumerator to each yield: null resumes next frame, WaitForSeconds once that much game
    /// time has passed, a Coroutine once it has finished.
    /// </summary>
    public class Coroutine
    {
        readonly IEnumerator routine;
        internal bool done;
        Coroutine waitingFor;
        float resumeTime;
        int yieldFrame;

        internal Coroutine(IEnumerator routine)
        {
            this.routine = routine;
        }

        internal bool Ready()
        {
            return !done && Engine.frame > yieldFrame && Time.time >= resumeTime && (waitingFor == null || waitingFor.done);
        }

        internal void Step()
        {
            try
            {
                done = !routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                done = true;
            }
            if (done)
            {
                return;
            }
            yieldFrame = Engine.frame;
            waitingFor = routine.Current as Coroutine;
            resumeTime = routine.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0;
        }
    }

    public enum KeyCode
    {
        None,
        A,
        C,
        D,
        E,
        G,
        S,
        T,
        V,
        W,
        Space,
        LeftControl,
        LeftArrow,
        RightArrow,
        UpArrow,
        DownArrow
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode key)
        {
            return pressed.Contains(key);
        }

        public static bool GetKey(KeyCode key)
        {
            return held.Contains(key) || pressed.Contains(key);
        }

        /// <summary>
        /// Horizontal: right arrow or D gives +1, left arrow or A -1. Vertical: up arrow or W, down
        /// arrow or S.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            switch (axisName)
            {
                case "Horizontal":
                    // Unity's GetAxis eases toward its target over several frames. This stub
                    // returns 1 or -1 from the first frame a key is down, and 0 when keys for both
                    // directions are down.
                    return Axis(KeyCode.RightArrow, KeyCode.D) - Axis(KeyCode.LeftArrow, KeyCode.A);
                case "Vertical":
                    return Axis(KeyCode.UpArrow, KeyCode.W) - Axis(KeyCode.DownArrow, KeyCode.S);
                default:
                    throw new ArgumentException("Input Axis " + axisName + " is not setup");
            }
        }

        static float Axis(KeyCode arrow, KeyCode letter)
        {
            return GetKey(arrow) || GetKey(letter) ? 1 : 0;
        }

        /// <summary>
        /// Host: the keys go down for the next frame only.
        /// </summary>
        public static void Press(params KeyCode[] keys)
        {
            pressed.UnionWith(keys);
        }

        /// <summary>
        /// Host: the key goes down on the next frame and stays down until released.
        /// </summary>
        public static void Hold(KeyCode key)
        {
            held.Add(key);
            pressed.Add(key);
        }

        public static void Release(KeyCode key)
        {
            held.Remove(key);
        }

        internal static void EndFrame()
        {
            pressed.Clear();
        }

        internal static void Clear()
        {
            held.Clear();
            pressed.Clear();
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            // Messages go to the console here, and warnings and errors only gain a text prefix.
            // Unity sends them to its own log, marked with a log type.
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }
    }
}
