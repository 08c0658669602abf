// Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.EventSystems, UnityEngine.Events): the
// graphics keep their sprite, colour, text and fill; Button fires onClick; GraphicRaycaster lists
// the graphics under a point. Pointer events themselves come from Host. Not Unity's code.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> _listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => _listeners.Add(call);
        internal void Invoke()
        {
            foreach (UnityAction call in _listeners.ToArray()) call();
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour
    {
        /// <summary>Host sends the pointer events itself, so no EventSystem is ever current.</summary>
        public static EventSystem current => null;
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem) { }
        public Vector2 position { get; set; }
        public Vector2 pressPosition { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : Behaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
    }

    public class Image : Graphic
    {
        public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }

        public Sprite sprite;
        public float fillAmount = 1;
        public FillMethod fillMethod = FillMethod.Radial360;

        public Texture mainTexture => sprite == null ? null : sprite.texture;

        /// <summary>Sizes the rect to the sprite's pixels.</summary>
        public void SetNativeSize()
        {
            if (sprite != null) ((RectTransform)transform).sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
        }
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : Events.UnityEvent { }

        [NonSerialized] ButtonClickedEvent _onClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick => _onClick;

        public void OnPointerClick(PointerEventData eventData)
        {
            // Checks only interactable: the component being disabled or inactive does not stop the
            // click, whereas Unity's Button also requires it to be active.
            if (interactable) _onClick.Invoke();
        }
    }

    public class GraphicRaycaster : Behaviour
    {
        /// <summary>The active raycast-target graphics under this canvas whose rect holds the point.</summary>
        public void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            Camera camera = Camera.main;
            Vector3 point = camera == null ? (Vector3)eventData.position : camera.ScreenToWorldPoint(eventData.position);
            // Results come in hierarchy order, parents first, with no sorting by depth; Unity
            // sorts them with the topmost graphic first. The test also assumes a centred pivot and
            // ignores rotation.
            foreach (Graphic g in GetComponentsInChildren<Graphic>())
            {
                if (!g.enabled || !g.raycastTarget) continue;
                var rt = (RectTransform)g.transform;
                Vector3 c = rt.position, s = rt.lossyScale;
                float w = Math.Abs(rt.sizeDelta.x * s.x) / 2, h = Math.Abs(rt.sizeDelta.y * s.y) / 2;
                if (Math.Abs(point.x - c.x) <= w && Math.Abs(point.y - c.y) <= h)
                    resultAppendList.Add(new RaycastResult { gameObject = g.gameObject });
            }
        }
    }
}
