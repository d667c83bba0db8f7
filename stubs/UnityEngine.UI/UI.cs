// Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.Events): texts, input fields, buttons,
// images and UnityEvent with runtime and persistent (scene-wired) listeners. Not Unity.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public abstract class UnityEventBase
    {
        internal abstract UnityEventBase CloneRemapped(Dictionary<object, object> map);
    }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> runtime = new List<UnityAction>();
        // Persistent listeners, as a scene or prefab stores them: target, method name, argument.
        readonly List<(Object target, string method, object arg)> persistent = new List<(Object, string, object)>();

        public void AddListener(UnityAction call) { runtime.Add(call); }
        public void RemoveListener(UnityAction call) { runtime.Remove(call); }
        public void RemoveAllListeners() { runtime.Clear(); }

        /// <summary>Wires a listener as the scene editor would (host API, not Unity's).</summary>
        public void AddPersistentListener(Object target, string method, object arg = null) { persistent.Add((target, method, arg)); }

        public void Invoke()
        {
            // Each listener's exception is caught and logged here, so later listeners still run;
            // Unity lets it leave Invoke, skipping the rest.
            foreach (var p in persistent.ToArray())
            {
                var args = p.arg == null ? new object[0] : new[] { p.arg };
                var m = p.target.GetType().GetMethod(p.method, BindingFlags.Instance | BindingFlags.Public, null, args.Select(a => a.GetType()).ToArray(), null);
                try { m.Invoke(p.target, args); }
                catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
            }
            foreach (var a in runtime.ToArray())
                try { a(); } catch (Exception ex) { Debug.LogException(ex); }
        }

        internal override UnityEventBase CloneRemapped(Dictionary<object, object> map)
        {
            var e = (UnityEvent)Activator.CreateInstance(GetType());
            foreach (var p in persistent) e.persistent.Add(((Object)Object.Remap(p.target, map), p.method, p.arg));
            return e;
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour { }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class RawImage : Graphic
    {
        public Texture texture;
    }

    public class InputField : MonoBehaviour
    {
        public string text = "";
    }

    public class Button : MonoBehaviour
    {
        public class ButtonClickedEvent : Events.UnityEvent { }
        /// <summary>
        /// Nothing in this stub raises onClick on its own; Unity's Button invokes it when clicked.
        /// </summary>
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        public Image image;
    }
}
