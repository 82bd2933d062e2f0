// Stand-in for UnityEngine.UI (and Canvas, Font, RenderMode): graphics and controls that hold their state; nothing is drawn.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    /// <summary>Root of a UI tree: how it is placed on the screen and in which order it is drawn.</summary>
    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; } = RenderMode.ScreenSpaceOverlay;
        public Camera worldCamera { get; set; }
        public int sortingOrder { get; set; }
        public bool overrideSorting { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public float scaleFactor { get; set; } = 1f;

        /// <summary>Converts a world point of this canvas's tree to screen pixels: an overlay canvas is centred on the screen.</summary>
        internal Vector2 WorldToScreen(Vector3 world)
        {
            if (renderMode == RenderMode.ScreenSpaceOverlay)
            {
                Vector3 local = transform.InverseTransformPoint(world) * scaleFactor;
                return new Vector2(local.x + Screen.width / 2f, local.y + Screen.height / 2f);
            }
            Camera cam = worldCamera != null ? worldCamera : Camera.main;
            return cam != null ? (Vector2)cam.WorldToScreenPoint(world) : (Vector2)world;
        }
    }

    /// <summary>A font asset.</summary>
    public class Font : Object
    {
        internal Font()
        {
        }
    }
}

namespace UnityEngine.UI
{
    /// <summary>Base of the visible UI elements: colour, material and whether it takes pointer hits.</summary>
    public abstract class Graphic : UIBehaviour
    {
        static Material defaultMaterial;
        Material materialValue;

        public virtual Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;

        public RectTransform rectTransform => transform as RectTransform;

        public Canvas canvas => GetComponentInParent<Canvas>();

        public static Material defaultGraphicMaterial => defaultMaterial ??= new Material(Shader.Find("UI/Default"));

        /// <summary>The material set, or the shared default UI material when none is (setting null restores it).</summary>
        public virtual Material material
        {
            get => materialValue != null ? materialValue : defaultGraphicMaterial;
            set => materialValue = value;
        }

        /// <summary>Sizes the RectTransform to the graphic's own pixel size.</summary>
        public virtual void SetNativeSize()
        {
        }

        /// <summary>Whether the screen point lies inside this graphic's rectangle as its canvas places it.</summary>
        internal bool ContainsScreenPoint(Vector2 screen)
        {
            RectTransform rt = rectTransform;
            Canvas c = canvas;
            if (rt == null || c == null)
            {
                return false;
            }
            var corners = new Vector3[4];
            rt.GetWorldCorners(corners);
            Vector2 a = c.WorldToScreen(corners[0]), b = c.WorldToScreen(corners[2]);
            return screen.x >= Math.Min(a.x, b.x) && screen.x <= Math.Max(a.x, b.x) && screen.y >= Math.Min(a.y, b.y) && screen.y <= Math.Max(a.y, b.y);
        }
    }

    /// <summary>A graphic that a mask can clip.</summary>
    public abstract class MaskableGraphic : Graphic
    {
    }

    /// <summary>A text label.</summary>
    public class Text : MaskableGraphic
    {
        string textValue = "";

        public virtual string text
        {
            get => textValue;
            set => textValue = value ?? "";
        }

        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
    }

    /// <summary>A sprite on the UI, possibly filled partly.</summary>
    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }

        public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }

        float fill = 1f;

        public Sprite sprite { get; set; }
        public Sprite overrideSprite { get => overrideValue != null ? overrideValue : sprite; set => overrideValue = value; }
        Sprite overrideValue;
        public Type type { get; set; } = Type.Simple;
        public FillMethod fillMethod { get; set; } = FillMethod.Radial360;
        public bool preserveAspect { get; set; }

        public float fillAmount
        {
            get => fill;
            set => fill = Mathf.Clamp01(value);
        }

        /// <summary>Size of the sprite in canvas units (100 pixels per unit is the canvas reference).</summary>
        public override void SetNativeSize()
        {
            Sprite s = overrideSprite;
            RectTransform rt = rectTransform;
            if (s == null || rt == null)
            {
                return;
            }
            float k = s.pixelsPerUnit / 100f;
            rt.anchorMax = rt.anchorMin;
            rt.sizeDelta = new Vector2(s.rect.width / k, s.rect.height / k);
        }
    }

    /// <summary>Base of the controls that can be interactable or not.</summary>
    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;

        public virtual bool IsInteractable() => interactable && enabled;

        public virtual void Select()
        {
            if (EventSystem.current != null)
            {
                EventSystem.current.SetSelectedGameObject(gameObject);
            }
        }
    }

    /// <summary>A button: a click on it (while active and interactable) invokes onClick.</summary>
    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled && IsInteractable())
            {
                onClick.Invoke();
            }
        }
    }

    /// <summary>An editable text field; setting text raises onValueChanged when it changes.</summary>
    public class InputField : Selectable
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }

        string textValue = "";

        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public int characterLimit { get; set; }
        public ContentType contentType { get; set; } = ContentType.Standard;
        /// <summary>The Text that shows the field's text: it takes each new value.</summary>
        public Text textComponent { get; set; }

        public string text
        {
            get => textValue;
            set
            {
                string v = value ?? "";
                if (characterLimit > 0 && v.Length > characterLimit)
                {
                    v = v.Substring(0, characterLimit);
                }
                if (v == textValue)
                {
                    return;
                }
                textValue = v;
                if (textComponent != null)
                {
                    textComponent.text = v;
                }
                onValueChanged.Invoke(v);
            }
        }
    }

    /// <summary>A slider; its value stays within minValue..maxValue and a change raises onValueChanged.</summary>
    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        float valueField;
        float min, max = 1f;

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();
        public bool wholeNumbers { get; set; }

        public float minValue { get => min; set { min = value; Set(valueField); } }
        public float maxValue { get => max; set { max = value; Set(valueField); } }

        public float value
        {
            get => valueField;
            set => Set(value);
        }

        void Set(float input)
        {
            float v = Mathf.Clamp(input, min, max);
            if (wholeNumbers)
            {
                v = Mathf.Round(v);
            }
            if (v == valueField)
            {
                return;
            }
            valueField = v;
            onValueChanged.Invoke(v);
        }
    }

    /// <summary>Base of the effects that change a graphic's mesh.</summary>
    public abstract class BaseMeshEffect : UIBehaviour
    {
    }

    /// <summary>A drop shadow behind a graphic.</summary>
    public class Shadow : BaseMeshEffect
    {
        public Color effectColor { get; set; } = new Color(0f, 0f, 0f, 0.5f);
        public Vector2 effectDistance { get; set; } = new Vector2(1f, -1f);
    }

    /// <summary>An outline around a graphic.</summary>
    public class Outline : Shadow
    {
    }
}
