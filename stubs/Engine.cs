// The host's side of the Unity stand-in, the one part with no Unity counterpart, used only by
// example/ and the tests: the frame step, the scene builders for SceneManager.LoadScene, and
// clearing the scene.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal class Invoke
        {
            internal MonoBehaviour owner;
            internal MethodInfo method;
            internal float due;
            internal float rate;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Invoke> invokes = new List<Invoke>();
        internal static readonly List<(GameObject go, float due)> destroys = new List<(GameObject, float)>();
        static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static int frame;

        public static void AddScene(int buildIndex, Action build) { scenes[buildIndex] = build; }

        static void Clear()
        {
            foreach (GameObject go in objects)
                go.destroyed = true;
            objects.Clear();
            invokes.Clear();
            destroys.Clear();
            routines.Clear();
        }

        internal static void Load(int buildIndex)
        {
            Clear();
            scenes[buildIndex]();
        }

        // One frame: Start of the behaviours not started yet, Update of each, then the invokes and
        // coroutines that are due, then the destroys that are due at the end of the frame.
        public static void Step(float seconds)
        {
            frame++;
            Time.deltaTime = seconds * Time.timeScale;
            Time.time += Time.deltaTime;
            MonoBehaviour[] behaviours = Object.FindObjectsOfType<MonoBehaviour>();
            foreach (MonoBehaviour b in behaviours.Where(b => !b.started))
            {
                b.started = true;
                Call(b, Method(b.GetType(), "Start"));
            }
            foreach (MonoBehaviour b in behaviours.Where(Running))
                Call(b, Method(b.GetType(), "Update"));
            invokes.RemoveAll(i => i.owner.dead);
            foreach (Invoke i in invokes.Where(i => Running(i.owner) && i.due <= Time.time).ToList())
            {
                if (i.rate > 0f)
                    i.due += i.rate;
                else
                    invokes.Remove(i);
                Call(i.owner, i.method);
            }
            routines.RemoveAll(c => c.owner.dead);
            foreach (Coroutine c in routines.Where(c => Running(c.owner) && frame > c.frame && Time.time >= c.due).ToList())
            {
                routines.Remove(c);
                Resume(c);
            }
            foreach (var d in destroys.Where(d => d.due <= Time.time).ToList())
            {
                destroys.Remove(d);
                d.go.transform.Link(null);
                Remove(d.go);
            }
        }

        static void Remove(GameObject go)
        {
            go.destroyed = true;
            objects.Remove(go);
            foreach (Transform child in go.transform.children)
                Remove(child.gameObject);
        }

        static bool Running(MonoBehaviour b) { return !b.dead && b.gameObject.activeInHierarchy; }

        // Runs the coroutine to its next yield: null waits one frame, WaitForSeconds scaled time.
        internal static void Resume(Coroutine c)
        {
            if (!c.routine.MoveNext())
                return;
            c.frame = frame;
            c.due = Time.time + ((c.routine.Current as WaitForSeconds)?.seconds ?? 0f);
            routines.Add(c);
        }

        // Start, Update and invoked methods are found by name at any access level, also in a base class.
        internal static MethodInfo Method(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo found))
                return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            return methods[(type, name)] = found;
        }

        static void Call(MonoBehaviour b, MethodInfo method)
        {
            method?.Invoke(b, BindingFlags.DoNotWrapExceptions, null, null, null);
        }
    }
}
