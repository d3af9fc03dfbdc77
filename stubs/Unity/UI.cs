// Stand-in for Unity UI (UnityEngine.UI, UnityEngine.EventSystems) and the canvas module: components keep
// their values (sprite, colour, value) and raise their events; nothing is drawn or laid out.
using System;
using UnityEngine.Events;

namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        public int sortingOrder { get; set; }
        public bool overrideSorting { get; set; }
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public float scaleFactor { get; set; } = 1f;
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// Returns any Camera found, with no tag check; Unity's Camera.main is the first enabled
        /// camera tagged MainCamera.
        /// </summary>
        public static Camera main => Object.FindObjectOfType<Camera>();
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        /// <summary>
        /// Starts orthographic here, while a Camera that Unity adds starts in perspective.
        /// </summary>
        public bool orthographic { get; set; } = true;
        public Color backgroundColor { get; set; }
        public RenderTexture targetTexture { get; set; }
        public int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
        public int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;
        public float aspect => pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f;

        /// <summary>Half the view's height at a distance in front of the camera, in world units.</summary>
        private float HalfHeight(float depth) => orthographic ? orthographicSize : depth * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

        /// <summary>Pixels from the bottom-left of the view; z is the distance in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = HalfHeight(local.z);
            if (h == 0f)
                return new Vector3(pixelWidth / 2f, pixelHeight / 2f, local.z);
            return new Vector3((local.x / (h * aspect) + 1f) * pixelWidth / 2f, (local.y / h + 1f) * pixelHeight / 2f, local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float h = HalfHeight(position.z);
            var local = new Vector3((position.x * 2f / pixelWidth - 1f) * h * aspect, (position.y * 2f / pixelHeight - 1f) * h, position.z);
            return transform.rotation * local + transform.position;
        }
    }

    public static class RectTransformUtility
    {
        /// <summary>The screen point of a world point; with no camera (an overlay canvas) world units are screen pixels.</summary>
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) =>
            cam == null ? new Vector2(worldPoint.x, worldPoint.y) : (Vector2)cam.WorldToScreenPoint(worldPoint);

        /// <summary>
        /// The point of the rectangle's plane under a screen point, in the rectangle's local space. With no camera
        /// (an overlay canvas) world units are screen pixels.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 world = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
            if (cam != null)
            {
                var forward = cam.transform.rotation * Vector3.forward;
                world = cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, Vector3.Dot(rect.position - cam.transform.position, forward)));
            }
            localPoint = rect.InverseTransformPoint(world);
            // Always reports a hit, taking the point at the rectangle's depth along the camera's
            // forward; Unity casts a ray at the rectangle's plane and returns false when the ray
            // misses it.
            return true;
        }
    }
}

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }
        public GameObject currentSelectedGameObject { get; private set; }
        /// <summary>
        /// Only stores the object; Unity's EventSystem also sends deselect and select events to the
        /// old and the new selection.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;
    }

    public class BaseEventData
    {
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left,
            Right,
            Middle
        }

        public InputButton button { get; set; }
        public Vector2 position { get; set; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : EventSystems.UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform => transform as RectTransform;
        public virtual void SetAllDirty() { }
        /// <summary>
        /// Sets the colour's alpha at once and ignores duration and time scale; Unity fades the
        /// canvas renderer's alpha over the duration and leaves color as it was.
        /// </summary>
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) => color = new Color(color.r, color.g, color.b, alpha);
    }

    public abstract class MaskableGraphic : Graphic
    {
        public bool maskable { get; set; } = true;
    }

    public class Image : MaskableGraphic
    {
        public enum Type
        {
            Simple,
            Sliced,
            Tiled,
            Filled
        }

        public enum FillMethod
        {
            Horizontal,
            Vertical,
            Radial90,
            Radial180,
            Radial360
        }

        public Sprite sprite { get; set; }
        public Sprite overrideSprite { get; set; }
        public Type type { get; set; }
        public FillMethod fillMethod { get; set; }
        public float fillAmount { get; set; } = 1f;
        public bool preserveAspect { get; set; }
        public Material material { get; set; }
        /// <summary>
        /// Does nothing here; Unity resizes the rectangle to the sprite's pixel size.
        /// </summary>
        public void SetNativeSize() { }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }

    public class Text : MaskableGraphic
    {
        public string text { get; set; } = "";
        public int fontSize { get; set; } = 14;
    }

    public class Selectable : EventSystems.UIBehaviour
    {
        public bool interactable { get; set; } = true;
        public Graphic targetGraphic { get; set; }
        public virtual void Select() => EventSystems.EventSystem.current?.SetSelectedGameObject(gameObject);
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        private bool _isOn;
        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
        /// <summary>
        /// Stored only: turning a toggle on does not turn off the others in its group, as it does
        /// in Unity.
        /// </summary>
        public ToggleGroup group { get; set; }
        public Graphic graphic { get; set; }

        public bool isOn
        {
            get => _isOn;
            set
            {
                if (_isOn == value)
                    return;
                _isOn = value;
                onValueChanged.Invoke(value);
            }
        }

        public void SetIsOnWithoutNotify(bool value) => _isOn = value;
    }

    public class ToggleGroup : EventSystems.UIBehaviour
    {
        public bool allowSwitchOff { get; set; }
    }

    /// <summary>Keeps its value within min and max (whole numbers if asked) and reports each change.</summary>
    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        private float _value;
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();
        /// <summary>
        /// Changing minValue or maxValue does not re-clamp value here, unlike Unity's Slider, which
        /// re-applies the current value to the new range.
        /// </summary>
        public float minValue { get; set; }
        public float maxValue { get; set; } = 1f;
        public bool wholeNumbers { get; set; }

        public float value
        {
            get => _value;
            set => Set(value, true);
        }

        public float normalizedValue
        {
            get => Mathf.Approximately(minValue, maxValue) ? 0f : Mathf.InverseLerp(minValue, maxValue, _value);
            set => this.value = Mathf.Lerp(minValue, maxValue, value);
        }

        public void SetValueWithoutNotify(float input) => Set(input, false);

        private void Set(float input, bool notify)
        {
            float v = Mathf.Clamp(input, minValue, maxValue);
            if (wholeNumbers)
                v = Mathf.Round(v);
            if (_value == v)
                return;
            _value = v;
            if (notify)
                onValueChanged.Invoke(v);
        }
    }

    public class Scrollbar : Selectable
    {
        public float value { get; set; }
        public float size { get; set; }
    }

    public class ScrollRect : EventSystems.UIBehaviour
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        public RectTransform content { get; set; }
        public RectTransform viewport { get; set; }
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        /// <summary>
        /// These positions are only stored: setting them neither moves content nor leads to
        /// onValueChanged, as both happen in Unity's ScrollRect.
        /// </summary>
        public float verticalNormalizedPosition { get; set; } = 1f;
        public float horizontalNormalizedPosition { get; set; }
        public Vector2 normalizedPosition
        {
            get => new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition);
            set
            {
                horizontalNormalizedPosition = value.x;
                verticalNormalizedPosition = value.y;
            }
        }
        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();
        public void StopMovement() { }
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : EventSystems.UIBehaviour
    {
        public RectOffset padding { get; set; } = new RectOffset();
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing { get; set; }
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize { get; set; } = new Vector2(100, 100);
        public Vector2 spacing { get; set; }
    }

    public class ContentSizeFitter : EventSystems.UIBehaviour { }

    public class LayoutElement : EventSystems.UIBehaviour
    {
        public bool ignoreLayout { get; set; }
    }

    public class CanvasScaler : EventSystems.UIBehaviour { }
    public class GraphicRaycaster : EventSystems.UIBehaviour { }
    public class Mask : EventSystems.UIBehaviour { }
    public class RectMask2D : EventSystems.UIBehaviour { }

    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
        public static void MarkLayoutForRebuild(RectTransform rect) { }
    }
}

namespace UnityEngine
{
    public class RectOffset
    {
        public int left { get; set; }
        public int right { get; set; }
        public int top { get; set; }
        public int bottom { get; set; }
    }

    /// <summary>Keeps the float properties set on it; with no shader here, those are the properties it has.</summary>
    public class Material : Object
    {
        private readonly System.Collections.Generic.Dictionary<string, float> _floats = new System.Collections.Generic.Dictionary<string, float>();

        public Material() { }

        public Material(Material source)
        {
            name = source.name;
            color = source.color;
            foreach (var p in source._floats)
                _floats[p.Key] = p.Value;
        }

        public Color color { get; set; } = Color.white;
        public void SetFloat(string name, float value) => _floats[name] = value;
        public float GetFloat(string name) => _floats.TryGetValue(name, out var v) ? v : 0f;
        public bool HasFloat(string name) => _floats.ContainsKey(name);
        /// <summary>
        /// Ignores the colour, so SetColor("_Color", c) leaves color unchanged, unlike Unity, where
        /// color reads that same property.
        /// </summary>
        public void SetColor(string name, Color value) { }
    }
}
