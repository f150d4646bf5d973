// Stand-in for the Unity engine's UI (UnityEngine.UI): plain working form, nothing is drawn; not Unity's code.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);

        /// <summary>The object's RectTransform (a UI object always has one; a plain Transform is replaced on first use).</summary>
        public RectTransform rectTransform
        {
            get
            {
                RectTransform rt = transform as RectTransform;
                if (rt == null)
                {
                    rt = gameObject.AddComponent<RectTransform>();
                }
                return rt;
            }
        }
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public class RawImage : Graphic
    {
        public Texture texture { get; set; }
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        // Listeners added at run time are not copied by Instantiate.
        internal override void ResetForCopy()
        {
            base.ResetForCopy();
            onClick = new ButtonClickedEvent();
        }

        /// <summary>
        /// Host side (not Unity API): a user's click. Runs onClick only when the button is active, enabled and
        /// interactable; a listener's exception is logged. Returns whether the click was taken.
        /// </summary>
        public bool Press()
        {
            if (!isActiveAndEnabled || !interactable)
            {
                return false;
            }
            try
            {
                onClick.Invoke();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return true;
        }
    }

    public class InputField : Selectable
    {
        public string text { get; set; } = "";
    }
}
