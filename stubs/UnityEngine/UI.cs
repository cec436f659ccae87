// Sustituto de Unity: UnityEvent y los componentes de UI (UnityEngine.UI). Guardan su estado y lanzan sus eventos
// como los de Unity: un Toggle de un ToggleGroup apaga a los demás, Dropdown.value se ajusta a sus opciones,
// InputField.text lanza onValueChanged. No dibujan nada.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    /// <summary>
    /// Imitates UnityEvent and the uGUI components as plain state holders. Events run their
    /// scene-connected calls through reflection before their code-added listeners. Setters such as
    /// Toggle.isOn, Dropdown.value and InputField.text fire onValueChanged, and a ToggleGroup turns
    /// its other members off. No layout, input or drawing takes place.
    /// </summary>
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>Una llamada guardada en la escena (la que se conecta en el inspector): objetivo, método y argumento.
    /// Se copia con Instantiate, apuntando al objeto del clon.</summary>
    [Serializable]
    public class LlamadaPersistente
    {
        public Object Objetivo;
        public string Metodo;
        public Object ArgumentoObjeto;
        public string ArgumentoCadena;
        public float ArgumentoNumero;
        public bool ArgumentoBool;
        public int TipoArgumento; // 0 sin argumento, 1 el del evento, 2 objeto, 3 cadena, 4 entero, 5 flotante, 6 bool
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] List<LlamadaPersistente> m_Llamadas = new List<LlamadaPersistente>();

        /// <summary>Conecta en la escena un método público de un componente, como en el inspector de Unity.</summary>
        public void AgregarPersistente(Object objetivo, string metodo, object argumento = null, bool usaArgumentoDelEvento = false)
        {
            var l = new LlamadaPersistente { Objetivo = objetivo, Metodo = metodo };
            switch (argumento)
            {
                case null: l.TipoArgumento = usaArgumentoDelEvento ? 1 : 0; break;
                case Object o: l.TipoArgumento = 2; l.ArgumentoObjeto = o; break;
                case string s: l.TipoArgumento = 3; l.ArgumentoCadena = s; break;
                case int i: l.TipoArgumento = 4; l.ArgumentoNumero = i; break;
                case float f: l.TipoArgumento = 5; l.ArgumentoNumero = f; break;
                case bool b: l.TipoArgumento = 6; l.ArgumentoBool = b; break;
                default: throw new ArgumentException("Argumento no admitido: " + argumento.GetType());
            }
            m_Llamadas.Add(l);
        }

        public int GetPersistentEventCount() => m_Llamadas.Count;

        protected void InvocarPersistentes(object argumentoEvento)
        {
            foreach (var l in m_Llamadas.ToList())
            {
                if (!l.Objetivo) continue;
                object arg = l.TipoArgumento switch
                {
                    1 => argumentoEvento,
                    2 => l.ArgumentoObjeto,
                    3 => l.ArgumentoCadena,
                    4 => (int)l.ArgumentoNumero,
                    5 => l.ArgumentoNumero,
                    6 => l.ArgumentoBool,
                    _ => null
                };
                var metodos = l.Objetivo.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                    .Where(m => m.Name == l.Metodo && m.GetParameters().Length == (l.TipoArgumento == 0 ? 0 : 1)).ToList();
                var metodo = metodos.FirstOrDefault(m => l.TipoArgumento == 0 || arg == null || m.GetParameters()[0].ParameterType.IsInstanceOfType(arg))
                             ?? throw new MissingMethodException(l.Objetivo.GetType().Name, l.Metodo);
                try { metodo.Invoke(l.Objetivo, l.TipoArgumento == 0 ? null : new[] { arg }); }
                catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] List<UnityAction> oyentes = new List<UnityAction>();
        public void AddListener(UnityAction call) => (oyentes ??= new List<UnityAction>()).Add(call);
        public void RemoveListener(UnityAction call) => oyentes?.Remove(call);
        public void RemoveAllListeners() => oyentes?.Clear();
        public void Invoke()
        {
            InvocarPersistentes(null);
            foreach (var o in (oyentes ?? new List<UnityAction>()).ToList()) o();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized] List<UnityAction<T0>> oyentes = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => (oyentes ??= new List<UnityAction<T0>>()).Add(call);
        public void RemoveListener(UnityAction<T0> call) => oyentes?.Remove(call);
        public void RemoveAllListeners() => oyentes?.Clear();
        public void Invoke(T0 arg0)
        {
            InvocarPersistentes(arg0);
            foreach (var o in (oyentes ?? new List<UnityAction<T0>>()).ToList()) o(arg0);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public int pixelDragThreshold { get; set; } = 10;
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : Behaviour
    {
        [SerializeField] Color m_Color = Color.white;
        public Color color { get => m_Color; set => m_Color = value; }
        public RectTransform rectTransform => (RectTransform)transform;
        public bool raycastTarget { get; set; } = true;
    }

    public class Text : Graphic
    {
        [SerializeField] string m_Text = "";
        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
        public int fontSize { get; set; } = 14;
    }

    public class Image : Graphic
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1;
        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
    }

    public class RawImage : Graphic
    {
        [SerializeField] Texture m_Texture;
        [SerializeField] Rect m_UVRect = new Rect(0, 0, 1, 1);
        public Texture texture { get => m_Texture; set => m_Texture = value; }
        public Rect uvRect { get => m_UVRect; set => m_UVRect = value; }
    }

    public class Selectable : Behaviour
    {
        [SerializeField] bool m_Interactable = true;
        [SerializeField] Image m_Image;
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public Image image { get => m_Image ? m_Image : GetComponent<Image>(); set => m_Image = value; }
        public bool IsInteractable() => m_Interactable && isActiveAndEnabled;
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }
    }

    public class Toggle : Selectable
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        [SerializeField] ToggleEvent m_OnValueChanged = new ToggleEvent();
        [SerializeField] bool m_IsOn;
        [SerializeField] ToggleGroup m_Group;

        public ToggleEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        public ToggleGroup group
        {
            get => m_Group;
            set { m_Group = value; if (m_Group && m_IsOn && isActiveAndEnabled) m_Group.Encendido(this); }
        }

        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (m_IsOn == value) return;
                // En un grupo que no deja apagarlos todos, el único encendido no se apaga.
                if (!value && m_Group && !m_Group.allowSwitchOff && isActiveAndEnabled && !m_Group.OtroEncendido(this)) return;
                m_IsOn = value;
                if (m_IsOn && m_Group && isActiveAndEnabled) m_Group.Encendido(this);
                onValueChanged.Invoke(m_IsOn);
            }
        }

        /// <summary>
        /// Only sets the field, so the group is not told and other toggles stay on, unlike Unity,
        /// whose SetIsOnWithoutNotify applies the group rules without firing the event.
        /// </summary>
        public void SetIsOnWithoutNotify(bool value) => m_IsOn = value;
    }

    public class ToggleGroup : Behaviour
    {
        [SerializeField] bool m_AllowSwitchOff;
        public bool allowSwitchOff { get => m_AllowSwitchOff; set => m_AllowSwitchOff = value; }

        IEnumerable<Toggle> Miembros() => Motor.Buscar<Toggle>(false).Where(t => t.group == this && t.isActiveAndEnabled);

        internal void Encendido(Toggle t)
        {
            foreach (var otro in Miembros().Where(o => o != t && o.isOn).ToList()) otro.Apagar();
        }
        internal bool OtroEncendido(Toggle t) => Miembros().Any(o => o != t && o.isOn);

        public IEnumerable<Toggle> ActiveToggles() => Miembros().Where(t => t.isOn).ToList();
        public bool AnyTogglesOn() => Miembros().Any(t => t.isOn);
        public void SetAllTogglesOff()
        {
            foreach (var t in Miembros().Where(t => t.isOn).ToList()) t.Apagar();
        }
    }

    static class ToggleApagado
    {
        /// <summary>Apaga un toggle porque otro del grupo se encendió (aunque el grupo no deje apagarlos todos).</summary>
        internal static void Apagar(this Toggle t)
        {
            t.SetIsOnWithoutNotify(false);
            t.onValueChanged.Invoke(false);
        }
    }

    public class InputField : Selectable
    {
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [SerializeField] string m_Text = "";
        [SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] Text m_TextComponent;
        [SerializeField] Graphic m_Placeholder;

        public OnChangeEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public SubmitEvent onEndEdit { get => m_OnEndEdit; set => m_OnEndEdit = value; }
        public Text textComponent { get => m_TextComponent; set => m_TextComponent = value; }
        public Graphic placeholder { get => m_Placeholder; set => m_Placeholder = value; }
        public int caretPosition { get; set; }
        /// <summary>
        /// Fixed at false in this stub, unlike Unity, where it is true while the field holds
        /// keyboard focus.
        /// </summary>
        public bool isFocused => false;

        public string text
        {
            get => m_Text;
            set
            {
                value ??= "";
                if (m_Text == value) return;
                m_Text = value;
                if (m_TextComponent) m_TextComponent.text = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public string text;
            public Sprite image;
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
        }
        [Serializable] public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] int m_Value;
        [SerializeField] DropdownEvent m_OnValueChanged = new DropdownEvent();
        [SerializeField] Text m_CaptionText;

        public List<OptionData> options { get => m_Options; set { m_Options = value; RefreshShownValue(); } }
        public DropdownEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public Text captionText { get => m_CaptionText; set => m_CaptionText = value; }

        public int value
        {
            get => m_Value;
            set
            {
                int v = m_Options.Count == 0 ? 0 : Mathf.Clamp(value, 0, m_Options.Count - 1);
                if (v == m_Value) return;
                m_Value = v;
                RefreshShownValue();
                onValueChanged.Invoke(m_Value);
            }
        }

        public void RefreshShownValue()
        {
            if (m_CaptionText) m_CaptionText.text = m_Options.Count > 0 && m_Value < m_Options.Count ? m_Options[m_Value].text : "";
        }

        public void ClearOptions() { m_Options.Clear(); m_Value = 0; RefreshShownValue(); }
        public void AddOptions(List<string> opciones) { m_Options.AddRange(opciones.Select(o => new OptionData(o))); RefreshShownValue(); }
        public void AddOptions(List<OptionData> opciones) { m_Options.AddRange(opciones); RefreshShownValue(); }
    }

    public class ScrollRect : Behaviour
    {
        [SerializeField] RectTransform m_Content;
        [SerializeField] float m_VerticalNormalizedPosition = 1;
        public RectTransform content { get => m_Content; set => m_Content = value; }
        /// <summary>
        /// Stored and clamped here, with content never moved, unlike Unity, which reads and sets
        /// this value from the content's position within the viewport.
        /// </summary>
        public float verticalNormalizedPosition { get => m_VerticalNormalizedPosition; set => m_VerticalNormalizedPosition = Mathf.Clamp01(value); }
    }

    public class LayoutElement : Behaviour
    {
        [SerializeField] float m_PreferredHeight = -1, m_PreferredWidth = -1, m_MinHeight = -1;
        [SerializeField] bool m_IgnoreLayout;
        public float preferredHeight { get => m_PreferredHeight; set => m_PreferredHeight = value; }
        public float preferredWidth { get => m_PreferredWidth; set => m_PreferredWidth = value; }
        public float minHeight { get => m_MinHeight; set => m_MinHeight = value; }
        public bool ignoreLayout { get => m_IgnoreLayout; set => m_IgnoreLayout = value; }
    }

    /// <summary>
    /// Empty bodies: children are never arranged, unlike Unity, where these groups position and
    /// size their child RectTransforms.
    /// </summary>
    public class VerticalLayoutGroup : Behaviour { }
    public class HorizontalLayoutGroup : Behaviour { }

    public class AspectRatioFitter : Behaviour
    {
        [SerializeField] float m_AspectRatio = 1;
        /// <summary>
        /// Only stored, so the RectTransform is never resized, unlike Unity, where the fitter sizes
        /// it to keep this ratio.
        /// </summary>
        public float aspectRatio { get => m_AspectRatio; set => m_AspectRatio = value; }
    }
}
