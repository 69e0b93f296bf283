/*
 * Stand-in for the game engine's player loop (namespace UnityEngine): the host calls Engine.Step
 * once a frame. Messages (Awake, Start, FixedUpdate, Update, LateUpdate, OnValidate, ...) are found
 * by name, at any access level, as the engine finds them. Time, Application, coroutines and Debug
 * live here too.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    // HOST: the engine's loop.
    public static class Engine
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        private static readonly List<Routine> Routines = new List<Routine>();
        private static int frame;

        private class Routine
        {
            public MonoBehaviour Owner;
            public IEnumerator Body;
            public int Frame;
            public float Time;
        }

        public static void Step(float deltaTime)
        {
            frame++;
            UnityEngine.Time.deltaTime = deltaTime;
            UnityEngine.Time.fixedDeltaTime = deltaTime;
            UnityEngine.Time.time += deltaTime;
            foreach (MonoBehaviour b in Running().Where(b => !b.started))
            {
                b.started = true;
                if (Call(b, "Start") is IEnumerator start) StartCoroutine(b, start);
            }
            // FixedUpdate runs exactly once per Step, with fixedDeltaTime equal to deltaTime;
            // Unity runs it on its own fixed timestep, zero or more times per frame.
            foreach (MonoBehaviour b in Running()) Call(b, "FixedUpdate");
            foreach (MonoBehaviour b in Running()) Call(b, "Update");
            foreach (Routine r in Routines.ToList())
                if (Runs(r.Owner) && r.Frame <= frame && UnityEngine.Time.time >= r.Time) Advance(r);
            foreach (MonoBehaviour b in Running()) Call(b, "LateUpdate");
        }

        // Edit mode reaches only [ExecuteInEditMode] scripts; inactive objects get nothing.
        private static bool Runs(MonoBehaviour b)
        {
            // Only the object's own active flag is read, and nothing here checks whether the
            // behaviour is enabled; Unity also stops disabled scripts and scripts under an
            // inactive parent.
            return b.gameObject.activeSelf && (Application.isPlaying || b.GetType().IsDefined(typeof(ExecuteInEditMode), true));
        }

        private static List<MonoBehaviour> Running()
        {
            return Objects.SelectMany(o => o.Components).OfType<MonoBehaviour>().Where(Runs).ToList();
        }

        internal static void Awaken(MonoBehaviour b)
        {
            if (b.awoken || !Runs(b)) return;
            b.awoken = true;
            Call(b, "Awake");
        }

        internal static object Call(MonoBehaviour b, string message)
        {
            for (Type t = b.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
                if (m != null) return m.Invoke(b, BindingFlags.DoNotWrapExceptions, null, null, null);
            }
            return null;
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            Advance(new Routine { Owner = owner, Body = body });
        }

        // Runs to the next yield; null waits a frame, WaitForSeconds until that much time passed.
        private static void Advance(Routine r)
        {
            Routines.Remove(r);
            if (!r.Body.MoveNext()) return;
            r.Frame = frame + 1;
            r.Time = r.Body.Current is WaitForSeconds wait ? UnityEngine.Time.time + wait.Seconds : 0f;
            Routines.Add(r);
        }
    }

    public class WaitForSeconds
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds) { Seconds = seconds; }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float fixedDeltaTime { get; internal set; }
    }

    public static class Application
    {
        // HOST: false plays edit mode.
        public static bool isPlaying { get; set; } = true;
    }

    public static class Debug
    {
        public static void LogError(object message) { Console.Error.WriteLine(message); }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ExecuteInEditMode : Attribute { }

    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip) { }
    }
}
