// Stand-in for Unity's UI, event system and UnityEvent: the members the game and the host call.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Image : Component
    {
        public Color32 color = new Color32(255, 255, 255, 255);
        public Sprite sprite;
        public float fillAmount = 1;
        public bool raycastTarget = true;
        internal override string Describe() => $"[{sprite?.name} {color} fill {fillAmount:0.##}]";
    }

    public class Text : Component
    {
        public string text = "";
        internal override string Describe() => $"\"{text}\"";
    }

    public class Button : Component
    {
        public readonly UnityEvent onClick = new UnityEvent();
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public class UnityEvent
    {
        Action calls;
        public void AddListener(Action call) => calls += call;
        public void Invoke() => calls?.Invoke();
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public int pointerId;
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }
}
