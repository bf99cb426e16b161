// Stands in for TextMesh Pro (TMPro): text components and the input field (values only, nothing drawn).
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] string m_text = "";

        public string text { get => m_text; set => m_text = value; }

        // No font here: an estimate of 18 units per character.
        public Vector2 GetPreferredValues(float width, float height)
        {
            return new Vector2((m_text ?? "").Length * 18f, height);
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TextMeshPro : TMP_Text
    {
    }

    public class TMP_InputField : Selectable
    {
        [System.Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        [SerializeField] string m_Text = "";
        [SerializeField] SubmitEvent m_OnSubmit = new SubmitEvent();

        public string text { get => m_Text; set => m_Text = value; }
        public bool wasCanceled { get; }
        public SubmitEvent onSubmit { get => m_OnSubmit; set => m_OnSubmit = value; }
    }
}
