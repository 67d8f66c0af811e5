// Plain stand-in for the Unity engine, not Unity itself and with no rendering: the objects, components
// and coroutines that the game's scripts use, doing that work for real, run by PlayerLoop.Step.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        /// <summary>
        /// As in Unity, a destroyed object compares equal to null.
        /// </summary>
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o && this == o;
        public override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// Copies the original's GameObject with its components under parent; returns the copy of original.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            GameObject copy = source.Clone(parent);
            return original is Component c ? (T)(Object)copy.components[source.components.IndexOf(c)] : (T)(Object)copy;
        }

        /// <summary>
        /// Takes effect at the end of the current frame.
        /// </summary>
        public static void Destroy(Object obj) => PlayerLoop.destroying.Add(obj);

        internal virtual void Remove() => destroyed = true;
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public bool activeSelf { get; private set; } = true;
        public Transform transform => (Transform)components[0];

        public GameObject(string name)
        {
            this.name = name;
            Attach(new Transform());
        }

        public void SetActive(bool value) => activeSelf = value;
        public T AddComponent<T>() where T : Component, new() => (T)Attach(new T());

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T found) return found;
            return default;
        }

        private Component Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour behaviour) PlayerLoop.starting.Add(behaviour);
            return component;
        }

        internal GameObject Clone(Transform parent)
        {
            GameObject copy = new GameObject(name + "(Clone)") { activeSelf = activeSelf };
            copy.transform.localScale = transform.localScale;
            for (int i = 1; i < components.Count; i++) copy.Attach(components[i].Copy());
            foreach (Component c in copy.components) c.Relink(this, copy);
            copy.transform.SetParent(parent);
            return copy;
        }

        internal override void Remove()
        {
            base.Remove();
            transform.SetParent(null);
            foreach (Component c in components) c.destroyed = true;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();

        internal Component Copy() => (Component)MemberwiseClone();

        /// <summary>
        /// Points the script fields that refer to the source object or its components at the copy's.
        /// </summary>
        internal void Relink(GameObject source, GameObject copy)
        {
            for (Type t = GetType(); t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = f.GetValue(this);
                    if (value is Component c && ReferenceEquals(c.gameObject, source))
                        f.SetValue(this, copy.components[source.components.IndexOf(c)]);
                    else if (ReferenceEquals(value, source))
                        f.SetValue(this, copy);
                }
        }
    }

    public class Transform : Component
    {
        private readonly List<Transform> children = new List<Transform>();

        public Vector3 localScale = Vector3.one;
        public Transform parent { get; private set; }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        internal void SetParent(Transform value)
        {
            parent?.children.Remove(this);
            parent = value;
            value?.children.Add(this);
        }
    }

    public class MonoBehaviour : Component
    {
        /// <summary>
        /// Runs the routine at once up to its first yield; PlayerLoop.Step resumes it from then on.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine(routine);
            coroutine.Resume();
            PlayerLoop.running.Add(coroutine);
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine) => routine.done = true;
    }

    public sealed class Coroutine
    {
        private readonly IEnumerator routine;
        internal decimal resumeAt;
        internal bool done;

        internal Coroutine(IEnumerator routine) => this.routine = routine;

        internal void Resume()
        {
            if (!routine.MoveNext()) done = true;
            else resumeAt = PlayerLoop.time + (decimal)((routine.Current as WaitForSeconds)?.seconds ?? 0);
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    /// <summary>
    /// Stand-in only: Unity's player runs the frames itself; here the host calls Step once a frame.
    /// </summary>
    public static class PlayerLoop
    {
        // Kept in decimal, so that frame times add up exactly to the waits they make up.
        internal static decimal time;
        internal static readonly List<MonoBehaviour> starting = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> running = new List<Coroutine>();
        internal static readonly List<Object> destroying = new List<Object>();

        /// <summary>
        /// Calls Start once on each MonoBehaviour added since the last frame, advances the clock,
        /// resumes the coroutines that are due, then carries out the queued Destroys.
        /// </summary>
        public static void Step(float deltaTime)
        {
            MonoBehaviour[] added = starting.ToArray();
            starting.Clear();
            foreach (MonoBehaviour behaviour in added)
                if (behaviour != null)
                    behaviour.GetType().GetMethod("Start", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(behaviour, null);

            time += (decimal)deltaTime;
            foreach (Coroutine coroutine in running.ToArray())
                if (!coroutine.done && time >= coroutine.resumeAt) coroutine.Resume();
            running.RemoveAll(c => c.done);

            Object[] doomed = destroying.ToArray();
            destroying.Clear();
            foreach (Object obj in doomed) obj.Remove();
        }
    }
}
