// Stands in for Unity UI Extensions' VRInputModule: the cursor position and submit/enter/exit sent to an object's event handlers.
using UnityEngine.EventSystems;

namespace UnityEngine.UI.Extensions
{
    public class VRInputModule : MonoBehaviour
    {
        public static Vector3 cursorPosition;

        public static void PointerSubmit(GameObject obj)
        {
            ExecuteEvents.Execute(obj, new BaseEventData(EventSystem.current), ExecuteEvents.submitHandler);
        }

        public static void PointerEnter(GameObject obj)
        {
            ExecuteEvents.Execute(obj, Pointer(), ExecuteEvents.pointerEnterHandler);
        }

        public static void PointerExit(GameObject obj)
        {
            ExecuteEvents.Execute(obj, Pointer(), ExecuteEvents.pointerExitHandler);
        }

        static PointerEventData Pointer()
        {
            return new PointerEventData(EventSystem.current) { position = cursorPosition };
        }
    }
}
