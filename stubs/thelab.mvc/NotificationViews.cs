// Replacement for thelab.mvc (the "thelab" Unity MVC framework): NotificationView and the UI views that notify on Button, Toggle and Slider events.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace thelab.mvc
{
    /// <summary>A view with an inspector-set notification name, which its events are sent under.</summary>
    public class NotificationView<T> : View<T> where T : BaseApplication
    {
        public string notification;
    }

    public class NotificationView : NotificationView<BaseApplication>
    {
    }

    /// <summary>Base of the views that send a UI component's events as notifications.</summary>
    public class UIElementView : NotificationView
    {
    }

    /// <summary>
    /// Sends notification + "@click" when the Button on its GameObject is clicked, and counts in
    /// hold how many seconds the pointer has been held down on it (0 when released).
    /// </summary>
    public class ButtonView : UIElementView, IPointerDownHandler, IPointerUpHandler
    {
        public float hold;

        private Button m_button;
        private bool m_down;

        private void Awake()
        {
            m_button = Assert(m_button);
            if (m_button != null)
            {
                m_button.onClick.AddListener(OnClick);
            }
        }

        private void OnDestroy()
        {
            if (m_button != null)
            {
                m_button.onClick.RemoveListener(OnClick);
            }
        }

        private void OnClick()
        {
            Notify(notification + "@click");
        }

        private void Update()
        {
            hold = m_down ? hold + Time.unscaledDeltaTime : 0f;
        }

        private void OnDisable()
        {
            m_down = false;
            hold = 0f;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            m_down = true;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            m_down = false;
            hold = 0f;
        }
    }

    /// <summary>Sends notification + "@change" each time the Toggle on its GameObject changes.</summary>
    public class ToggleView : UIElementView
    {
        private Toggle m_toggle;

        public Toggle toggle
        {
            get { return m_toggle = Assert(m_toggle); }
        }

        private void Awake()
        {
            if (toggle != null)
            {
                toggle.onValueChanged.AddListener(OnChange);
            }
        }

        private void OnDestroy()
        {
            if (m_toggle != null)
            {
                m_toggle.onValueChanged.RemoveListener(OnChange);
            }
        }

        private void OnChange(bool isOn)
        {
            Notify(notification + "@change");
        }
    }

    /// <summary>Sends notification + "@change" each time the Slider on its GameObject changes value.</summary>
    public class SliderView : UIElementView
    {
        private Slider m_slider;

        public Slider slider
        {
            get { return m_slider = Assert(m_slider); }
        }

        private void Awake()
        {
            if (slider != null)
            {
                slider.onValueChanged.AddListener(OnChange);
            }
        }

        private void OnDestroy()
        {
            if (m_slider != null)
            {
                m_slider.onValueChanged.RemoveListener(OnChange);
            }
        }

        private void OnChange(float value)
        {
            Notify(notification + "@change");
        }
    }
}
