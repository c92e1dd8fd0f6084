// Stand-in for Unity UI (UnityEngine.UI, UnityEngine.EventSystems): widgets that hold their
// state (texts, sprites, colours, fill, slider and toggle values, input text, listeners) so the
// game and the player can read and drive them. Nothing is drawn; the host's Tap presses a Button.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public class BaseEventData { }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
    }

    public class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.EventSystems;

    public class Graphic : UIBehaviour
    {
        [SerializeField] internal Color m_Color = Color.white;
        [SerializeField] internal Material m_Material;
        [SerializeField] internal bool m_RaycastTarget = true;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        /// <summary>
        /// A missing material becomes a new Material with no shader, unlike Unity, which returns
        /// the default UI material.
        /// </summary>
        public virtual Material material { get { if (m_Material == null) m_Material = new Material((Shader)null); return m_Material; } set { m_Material = value; } }
        public bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
        public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }

        public void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
        {
            // Both fades set m_Color at once and ignore the duration, unlike Unity, which tweens
            // the canvas renderer's colour over time and leaves color unchanged.
            if (!useAlpha) targetColor.a = m_Color.a;
            m_Color = targetColor;
        }

        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { m_Color.a = alpha; }

        public virtual void SetAllDirty() { }
        public virtual void SetVerticesDirty() { }
    }

    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }

        [SerializeField] internal Sprite m_Sprite;
        [SerializeField] internal float m_FillAmount = 1f;
        [SerializeField] internal Type m_Type;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        /// <summary>
        /// Reads and writes the same field as sprite, unlike Unity, where an override sprite is
        /// kept apart and sprite stays as it was.
        /// </summary>
        public Sprite overrideSprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
        public Type type { get { return m_Type; } set { m_Type = value; } }
        public FillMethod fillMethod { get; set; }
        public bool preserveAspect { get; set; }
        /// <summary>
        /// Empty in this stub, unlike Unity, which resizes the rect to the sprite's size.
        /// </summary>
        public void SetNativeSize() { }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] internal Texture m_Texture;
        public Texture texture { get { return m_Texture; } set { m_Texture = value; } }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] internal string m_Text = "";
        [SerializeField] internal int m_FontSize = 14;
        [SerializeField] internal Font m_Font;
        [SerializeField] internal bool m_RichText = true;

        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
        public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }
        /// <summary>
        /// A missing font becomes a new Font named Arial, unlike Unity, which returns null.
        /// </summary>
        public Font font { get { if (m_Font == null) m_Font = new Font { name = "Arial" }; return m_Font; } set { m_Font = value; } }
        public FontStyle fontStyle { get; set; }
        public bool supportRichText { get { return m_RichText; } set { m_RichText = value; } }
        public bool resizeTextForBestFit { get; set; }
        public int resizeTextMaxSize { get; set; } = 40;
        public int resizeTextMinSize { get; set; } = 10;
        public HorizontalWrapMode horizontalOverflow { get; set; }
        public VerticalWrapMode verticalOverflow { get; set; }
        public TextAnchor alignment { get; set; }
        public float lineSpacing { get; set; } = 1f;
        /// <summary>A width of half the font size per character, on one line.</summary>
        public float preferredWidth { get { return m_Text.Length * m_FontSize * 0.5f; } }
        public float preferredHeight
        {
            get
            {
                float width = Mathf.Max(rectTransform.sizeDelta.x, 1f);
                int lines = 1 + m_Text.Split('\n').Length - 1 + (int)(preferredWidth / width);
                return lines * m_FontSize * 1.2f;
            }
        }
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class Selectable : UIBehaviour
    {
        [SerializeField] internal bool m_Interactable = true;
        [SerializeField] internal Graphic m_TargetGraphic;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        /// <summary>
        /// Falls back to any Graphic on the same object when none is set, unlike Unity, which
        /// returns only the assigned target graphic.
        /// </summary>
        public Graphic targetGraphic { get { return m_TargetGraphic ?? GetComponent<Graphic>(); } set { m_TargetGraphic = value; } }
        public Image image { get { return targetGraphic as Image; } set { m_TargetGraphic = value; } }
        public virtual bool IsInteractable() { return m_Interactable; }
        /// <summary>
        /// Does nothing in this stub, unlike Unity, which makes this the EventSystem's selected
        /// object.
        /// </summary>
        public virtual void Select() { }
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] internal ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }
    }

    public class Toggle : Selectable
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] internal bool m_IsOn;
        [SerializeField] internal ToggleEvent m_OnValueChanged = new ToggleEvent();

        public ToggleEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public bool isOn
        {
            get { return m_IsOn; }
            set { if (m_IsOn == value) return; m_IsOn = value; m_OnValueChanged.Invoke(value); }
        }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }

        [SerializeField] internal float m_Value;
        [SerializeField] internal float m_MinValue;
        [SerializeField] internal float m_MaxValue = 1f;
        [SerializeField] internal SliderEvent m_OnValueChanged = new SliderEvent();

        public SliderEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public float minValue { get { return m_MinValue; } set { m_MinValue = value; } }
        public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; } }
        public float value
        {
            get { return m_Value; }
            set
            {
                float v = Mathf.Clamp(value, m_MinValue, m_MaxValue);
                if (v == m_Value) return;
                m_Value = v;
                m_OnValueChanged.Invoke(v);
            }
        }
        public float normalizedValue { get { return m_MaxValue > m_MinValue ? (m_Value - m_MinValue) / (m_MaxValue - m_MinValue) : 0f; } }
    }

    public class InputField : Selectable
    {
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] internal string m_Text = "";
        [SerializeField] internal int m_CharacterLimit;
        [SerializeField] internal SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] internal OnChangeEvent m_OnValueChanged = new OnChangeEvent();

        public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }
        public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public int characterLimit { get { return m_CharacterLimit; } set { m_CharacterLimit = value; } }
        public string text
        {
            get { return m_Text; }
            set
            {
                string v = value ?? "";
                if (m_CharacterLimit > 0 && v.Length > m_CharacterLimit) v = v.Substring(0, m_CharacterLimit);
                if (v == m_Text) return;
                m_Text = v;
                m_OnValueChanged.Invoke(v);
            }
        }
    }

    public class Dropdown : Selectable
    {
        [Serializable] public class DropdownEvent : UnityEvent<int> { }

        [Serializable]
        public class OptionData
        {
            [SerializeField] internal string m_Text;
            public OptionData() { }
            public OptionData(string text) { m_Text = text; }
            public string text { get { return m_Text; } set { m_Text = value; } }
        }

        [SerializeField] internal Text m_CaptionText;
        [SerializeField] internal int m_Value;
        [SerializeField] internal List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] internal DropdownEvent m_OnValueChanged = new DropdownEvent();

        public Text captionText { get { return m_CaptionText; } set { m_CaptionText = value; } }
        public List<OptionData> options { get { return m_Options; } set { m_Options = value; } }
        public DropdownEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public int value
        {
            get { return m_Value; }
            set
            {
                // The value is not clamped to the option range here, unlike Unity, which clamps
                // it; an out-of-range value leaves the caption as it was.
                if (value == m_Value) return;
                m_Value = value;
                RefreshShownValue();
                m_OnValueChanged.Invoke(value);
            }
        }
        /// <summary>
        /// Neither AddOptions nor ClearOptions refreshes the caption here, unlike Unity, where both
        /// call RefreshShownValue.
        /// </summary>
        public void AddOptions(List<string> options) { foreach (var o in options) m_Options.Add(new OptionData(o)); }
        public void ClearOptions() { m_Options.Clear(); }
        public void RefreshShownValue()
        {
            if (m_CaptionText != null && m_Value >= 0 && m_Value < m_Options.Count) m_CaptionText.text = m_Options[m_Value].text;
        }
    }

    public class ScrollRect : UIBehaviour
    {
        public enum MovementType { Unrestricted, Elastic, Clamped }

        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] internal RectTransform m_Content;
        [SerializeField] internal Vector2 m_NormalizedPosition = new Vector2(0, 1);
        [SerializeField] internal ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public MovementType movementType { get; set; } = MovementType.Elastic;
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public Vector2 normalizedPosition
        {
            get { return m_NormalizedPosition; }
            // Only stores the pair and raises the event; the content does not move, unlike Unity,
            // which moves the content and derives this value from it.
            set { m_NormalizedPosition = value; m_OnValueChanged.Invoke(value); }
        }
        public float horizontalNormalizedPosition { get { return m_NormalizedPosition.x; } set { normalizedPosition = new Vector2(value, m_NormalizedPosition.y); } }
        public float verticalNormalizedPosition { get { return m_NormalizedPosition.y; } set { normalizedPosition = new Vector2(m_NormalizedPosition.x, value); } }
        public Vector2 velocity { get; set; }
        public void StopMovement() { velocity = Vector2.zero; }
    }

    public class Mask : UIBehaviour { public bool showMaskGraphic { get; set; } = true; }

    public class LayoutElement : UIBehaviour
    {
        public float preferredHeight { get; set; } = -1;
        public float preferredWidth { get; set; } = -1;
        public bool ignoreLayout { get; set; }
    }

    public class LayoutGroup : UIBehaviour { }

    public class GridLayoutGroup : LayoutGroup
    {
        [SerializeField] internal Vector2 m_CellSize = new Vector2(100, 100);
        public Vector2 cellSize { get { return m_CellSize; } set { m_CellSize = value; } }
        public Vector2 spacing { get; set; }
    }

    public class HorizontalLayoutGroup : LayoutGroup { }

    public class VerticalLayoutGroup : LayoutGroup { }

    public class ContentSizeFitter : UIBehaviour { }

    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
        public Vector2 uv0;
    }

    /// <summary>An empty mesh: nothing is drawn, so mesh effects find no vertices.</summary>
    public class VertexHelper
    {
        readonly List<UIVertex> m_vertices = new List<UIVertex>();
        public int currentVertCount { get { return m_vertices.Count; } }
        public void PopulateUIVertex(ref UIVertex vertex, int i) { vertex = m_vertices[i]; }
        public void SetUIVertex(UIVertex vertex, int i) { m_vertices[i] = vertex; }
    }

    public abstract class BaseMeshEffect : UIBehaviour
    {
        public abstract void ModifyMesh(VertexHelper vh);
    }

    public class Shadow : BaseMeshEffect
    {
        [SerializeField] internal Color m_EffectColor = new Color(0, 0, 0, 0.5f);
        public Color effectColor { get { return m_EffectColor; } set { m_EffectColor = value; } }
        public Vector2 effectDistance { get; set; } = new Vector2(1, -1);
        public override void ModifyMesh(VertexHelper vh) { }
    }

    public class Outline : Shadow { }

    public class CanvasScaler : UIBehaviour { }

    public class GraphicRaycaster : UIBehaviour { }
}

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public int sortingOrder { get; set; }
        public bool overrideSorting { get; set; }
        public Camera worldCamera { get; set; }
    }

    public class CanvasGroup : Component
    {
        [SerializeField] internal float m_Alpha = 1f;
        [SerializeField] internal bool m_Interactable = true;
        [SerializeField] internal bool m_BlocksRaycasts = true;
        public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public bool blocksRaycasts { get { return m_BlocksRaycasts; } set { m_BlocksRaycasts = value; } }
    }
}
