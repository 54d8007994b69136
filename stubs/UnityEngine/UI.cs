// Stand-in for the Unity engine's UI packages (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems,
// UnityEngine.SceneManagement): components that hold their values and events that call their listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        public abstract void RemoveAllListeners();
    }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveListener(UnityAction call) { listeners.Remove(call); }
        public override void RemoveAllListeners() { listeners.Clear(); }

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray()) call();
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { listeners.Remove(call); }
        public override void RemoveAllListeners() { listeners.Clear(); }

        public void Invoke(T0 arg)
        {
            foreach (UnityAction<T0> call in listeners.ToArray()) call(arg);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
    }

    public class BaseEventData
    {
    }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get { return FindObjectOfType<EventSystem>(); } }

        public GameObject currentSelectedGameObject { get; private set; }

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer) { currentSelectedGameObject = selected; }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex) { Engine.LoadScene(sceneBuildIndex); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return Engine.LoadScene(sceneBuildIndex); }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;
    using UnityEngine.EventSystems;

    public class Graphic : UIBehaviour
    {
        public Color color = Color.white;

        public RectTransform rectTransform { get { return (RectTransform)transform; } }
    }

    public class MaskableGraphic : Graphic
    {
    }

    public class Text : MaskableGraphic
    {
        public string text = "";
        public int fontSize = 14;
        public FontStyle fontStyle;
        public TextAnchor alignment;
        public HorizontalWrapMode horizontalOverflow;
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
        /// <summary>
        /// A plain, unclamped field; Unity's Image.fillAmount is kept between 0 and 1.
        /// </summary>
        public float fillAmount = 1f;
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;

        public void Select()
        {
            EventSystem system = EventSystem.current;
            if (system != null) system.SetSelectedGameObject(gameObject, null);
        }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        /// <summary>What a click does: the listeners run when the button can be pressed.</summary>
        public void Press()
        {
            if (interactable && isActiveAndEnabled) onClick.Invoke();
        }
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        public ToggleEvent onValueChanged = new ToggleEvent();
        bool isOnValue = true;

        public bool isOn
        {
            get { return isOnValue; }
            set
            {
                if (value == isOnValue) return;
                isOnValue = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Scrollbar : Selectable
    {
        /// <summary>
        /// Plain fields. Setting value neither clamps it to 0..1 nor raises an event, as Unity's
        /// Scrollbar does.
        /// </summary>
        public float value;
        public float size = 1f;
    }

    public class InputField : Selectable
    {
        public class SubmitEvent : UnityEvent<string>
        {
        }

        public delegate char OnValidateInput(string text, int charIndex, char addedChar);

        /// <summary>
        /// A plain field, so setting it does not update the Text child. Unity's text setter
        /// refreshes the shown label; here only Type does that.
        /// </summary>
        public string text = "";
        public SubmitEvent onEndEdit = new SubmitEvent();
        public OnValidateInput onValidateInput;
        public bool isFocused { get; private set; }

        public void ActivateInputField() { isFocused = true; }

        /// <summary>A field has its "Text" child, as the engine's default input field does.</summary>
        void Awake()
        {
            if (transform.FindChild("Text") != null) return;
            GameObject label = new GameObject("Text", typeof(Text));
            label.transform.SetParent(transform);
        }

        /// <summary>What typing and leaving the field does: each character through onValidateInput, then onEndEdit.</summary>
        public void Type(string typed)
        {
            foreach (char c in typed)
            {
                // Always passes the end of the text as charIndex, as if the caret sat there. Unity
                // passes the caret position.
                char accepted = onValidateInput == null ? c : onValidateInput(text, text.Length, c);
                if (accepted != '\0') text += accepted;
            }
            Text label = GetComponentInChildren<Text>();
            if (label != null) label.text = text;
            isFocused = false;
            onEndEdit.Invoke(text);
        }
    }
}
