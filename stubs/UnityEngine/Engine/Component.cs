// Stand-in for the Unity engine (UnityEngine): plain replacement, renders nothing; Component, Behaviour and MonoBehaviour with the Awake/OnEnable/OnDisable lifecycle and coroutines.
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;
        /// <summary>
        /// Keeps returning the owning GameObject even after the component is destroyed, whereas
        /// Unity throws a MissingReferenceException on access through a destroyed component.
        /// </summary>
        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public override string name { get => go.name; set => go.name = value; }

        public T GetComponent<T>() => go.GetComponent<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);

        internal virtual void Refresh() { }
        internal virtual void OnAdded() { }
        internal virtual void AfterClone() { }
        // One or more lines for the scene dump, or null when the component has nothing to show.
        internal virtual string DumpDetail() => null;
    }

    public class Behaviour : Component
    {
        internal bool enabledField = true;
        public bool enabled
        {
            get => enabledField;
            set { if (enabledField == value) return; enabledField = value; if (Engine.suspend == 0) Refresh(); }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, isOn;
        internal int running;

        internal override void Refresh()
        {
            if (destroyed) return;
            bool live = go.Live;
            if (live && !awoken)
            {
                awoken = true;
                Engine.Call(this, "Awake");
                if (destroyed) return;
                live = go.Live;
            }
            bool want = live && enabledField;
            if (want && !isOn) { isOn = true; Engine.Call(this, "OnEnable"); }
            else if (!want && isOn) { isOn = false; Engine.Call(this, "OnDisable"); }
            if (!go.Live && running > 0) Engine.StopCoroutines(this, null);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!go.Live)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Engine.StartCoroutine(this, routine);
        }
    }
}
