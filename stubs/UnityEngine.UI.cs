// Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.Events): components that hold what they
// would draw, and a button whose tap is onClick.Invoke().
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray())
                call();
        }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Image : Behaviour
    {
        public Sprite sprite { get; set; }
        public float fillAmount { get; set; }
        public void SetNativeSize() { }
    }

    public class Text : Behaviour
    {
        public string text { get; set; }
    }

    public class Button : Behaviour
    {
        public UnityEvent onClick { get; private set; } = new UnityEvent();

        // Listeners added at run time are not copied with the button.
        internal override Component Clone()
        {
            var copy = (Button)base.Clone();
            copy.onClick = new UnityEvent();
            return copy;
        }
    }
}
