// Stand-in for Unity's UI (UnityEngine.UI: Text, Image, Button, InputField) and events (UnityEngine.Events: UnityEvent).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    // Persistent listeners are the inspector's (kept by RemoveListener/RemoveAllListeners, called first); the others are added at run time.
    public class UnityEvent
    {
        List<UnityAction> persistent = new List<UnityAction>(), runtime = new List<UnityAction>();

        /// <summary>
        /// Unity's UnityEvent has no AddPersistentListener: there persistent listeners come from
        /// the inspector or the editor-only UnityEventTools, while this stub lets run-time code add
        /// them.
        /// </summary>
        public void AddPersistentListener(UnityAction call) { persistent.Add(call); }
        public void AddListener(UnityAction call) { runtime.Add(call); }
        public void RemoveListener(UnityAction call) { runtime.Remove(call); }
        public void RemoveAllListeners() { runtime.Clear(); }

        public void Invoke()
        {
            foreach (var call in persistent.ToArray()) call();
            foreach (var call in runtime.ToArray()) call();
        }

        internal UnityEvent CloneWith(Func<UnityAction, UnityAction> remap)
        {
            var copy = (UnityEvent)Activator.CreateInstance(GetType());
            copy.persistent = persistent.ConvertAll(c => remap(c));
            copy.runtime = runtime.ConvertAll(c => remap(c));
            return copy;
        }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class Button : Behaviour
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        public bool interactable = true;
    }

    public class InputField : Behaviour
    {
        public string text = "";
    }
}
