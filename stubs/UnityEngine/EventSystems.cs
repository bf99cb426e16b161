// Stands in for UnityEngine.EventSystems: the event system (UI raycast, mouse press/release/click), event data, handler interfaces, ExecuteEvents.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
    }

    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position { get; set; }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static EventFunction<IPointerDownHandler> pointerDownHandler => (h, d) => h.OnPointerDown((PointerEventData)d);
        public static EventFunction<IPointerUpHandler> pointerUpHandler => (h, d) => h.OnPointerUp((PointerEventData)d);
        public static EventFunction<IPointerClickHandler> pointerClickHandler => (h, d) => h.OnPointerClick((PointerEventData)d);
        public static EventFunction<IPointerEnterHandler> pointerEnterHandler => (h, d) => h.OnPointerEnter((PointerEventData)d);
        public static EventFunction<IPointerExitHandler> pointerExitHandler => (h, d) => h.OnPointerExit((PointerEventData)d);
        public static EventFunction<ISubmitHandler> submitHandler => (h, d) => h.OnSubmit(d);

        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            if (target == null)
                return false;
            var handlers = new List<T>();
            foreach (var c in target.GetComponents<Component>())
                if (c is T h && (!(c is Behaviour b) || b.isActiveAndEnabled))
                    handlers.Add(h);
            foreach (var h in handlers)
                functor(h, eventData);
            return handlers.Count > 0;
        }

        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
        {
            for (var t = root != null ? root.transform : null; t != null; t = t.parent)
                if (Execute(t.gameObject, eventData, callbackFunction))
                    return t.gameObject;
            return null;
        }

        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            for (var t = root != null ? root.transform : null; t != null; t = t.parent)
                foreach (var c in t.GetComponents<Component>())
                    if (c is T && (!(c is Behaviour b) || b.isActiveAndEnabled))
                        return t.gameObject;
            return null;
        }
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> systems = new List<EventSystem>();
        GameObject pressed;

        public static EventSystem current
        {
            get { systems.RemoveAll(s => s == null); return systems.Count > 0 ? systems[0] : null; }
            set { systems.Remove(value); systems.Insert(0, value); }
        }

        public GameObject currentSelectedGameObject { get; private set; }

        public void SetSelectedGameObject(GameObject selected)
        {
            // Only stores the object. Unity's EventSystem also sends deselect and select events to
            // the old and new selections.
            currentSelectedGameObject = selected;
        }

        protected virtual void OnEnable()
        {
            systems.Add(this);
        }

        protected virtual void OnDisable()
        {
            systems.Remove(this);
        }

        public bool IsPointerOverGameObject()
        {
            return Hit(MousePointer()) != null;
        }

        // Plain GraphicRaycaster: active raycast-target Graphics whose rect (position ± sizeDelta*scale/2) holds the point, topmost first.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            Graphic.all.RemoveAll(g => g == null);
            // Pivot, rotation, canvas and sorting order are ignored here. Unity's GraphicRaycaster
            // tests the full rect with its pivot and orders hits by depth.
            var hits = Graphic.all.FindAll(g => g.raycastTarget && g.isActiveAndEnabled && !(g is TMPro.TextMeshPro) && Contains(g.transform, eventData.position));
            hits.Sort((a, b) => ComparePaths(Path(b.transform), Path(a.transform)));
            foreach (var g in hits)
                raycastResults.Add(new RaycastResult { gameObject = g.gameObject });
        }

        static bool Contains(Transform t, Vector2 p)
        {
            var rt = t as RectTransform;
            if (rt == null)
                return false;
            float sx = 1f, sy = 1f;
            for (var s = t; s != null; s = s.parent)
            {
                sx *= s.localScale.x;
                sy *= s.localScale.y;
            }
            Vector3 c = rt.position;
            return Mathf.Abs(p.x - c.x) <= Mathf.Abs(rt.sizeDelta.x * sx) / 2f && Mathf.Abs(p.y - c.y) <= Mathf.Abs(rt.sizeDelta.y * sy) / 2f;
        }

        static List<int> Path(Transform t)
        {
            var path = new List<int>();
            for (; t != null; t = t.parent)
                path.Insert(0, t.GetSiblingIndex());
            return path;
        }

        static int ComparePaths(List<int> a, List<int> b)
        {
            for (int i = 0; i < a.Count && i < b.Count; i++)
                if (a[i] != b[i])
                    return a[i].CompareTo(b[i]);
            return a.Count.CompareTo(b.Count);
        }

        PointerEventData MousePointer()
        {
            return new PointerEventData(this) { position = new Vector2(Input.mousePosition.x, Input.mousePosition.y) };
        }

        GameObject Hit(PointerEventData data)
        {
            var results = new List<RaycastResult>();
            RaycastAll(data, results);
            return results.Count > 0 ? results[0].gameObject : null;
        }

        // Standalone input module: mouse button 0 press/release over the topmost UI hit sends pointer down, up and click.
        protected virtual void Update()
        {
            if (current != this)
                return;
            // Only button 0 press and release are handled, and no enter, exit, drag or submit
            // events are sent, unlike Unity's StandaloneInputModule.
            var data = MousePointer();
            if (Input.GetMouseButtonDown(0))
            {
                var over = Hit(data);
                SetSelectedGameObject(null);
                pressed = ExecuteEvents.ExecuteHierarchy(over, data, ExecuteEvents.pointerDownHandler) ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
            }
            if (Input.GetMouseButtonUp(0) && pressed != null)
            {
                var target = pressed;
                pressed = null;
                ExecuteEvents.Execute(target, data, ExecuteEvents.pointerUpHandler);
                if (ExecuteEvents.GetEventHandler<IPointerClickHandler>(Hit(data)) == target)
                    ExecuteEvents.Execute(target, data, ExecuteEvents.pointerClickHandler);
            }
        }
    }
}
