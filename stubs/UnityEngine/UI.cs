// Stands in for UnityEngine.UI: the UI components keep what they are set to and draw nothing.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
	public class Font : Object { }
}

namespace UnityEngine.UI
{
	public class Graphic : UIBehaviour
	{
		public Color color { get; set; } = Color.white;
		public bool raycastTarget { get; set; } = true;
		public Material material { get; set; }
		public RectTransform rectTransform => (RectTransform)transform;
		public virtual void SetNativeSize() { }
		public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { Color c = color; c.a = alpha; color = c; }
		public void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha) => color = targetColor;
		public void SetAllDirty() { }
	}

	public class MaskableGraphic : Graphic
	{
		public bool maskable { get; set; } = true;
	}

	public class Text : MaskableGraphic
	{
		public string text { get; set; } = "";
		public Font font { get; set; }
		public int fontSize { get; set; } = 14;
		public FontStyle fontStyle { get; set; }
		public TextAnchor alignment { get; set; }
		public float lineSpacing { get; set; } = 1f;
		public bool supportRichText { get; set; } = true;
		public bool resizeTextForBestFit { get; set; }
	}

	public class Image : MaskableGraphic
	{
		public enum Type { Simple, Sliced, Tiled, Filled }
		public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }
		Sprite _override;
		public Sprite sprite { get; set; }
		public Sprite overrideSprite { get => _override ?? sprite; set => _override = value; }
		public Type type { get; set; }
		public FillMethod fillMethod { get; set; }
		public float fillAmount { get; set; } = 1f;
		public bool fillClockwise { get; set; } = true;
		public bool preserveAspect { get; set; }
		public override void SetNativeSize()
		{
			if (sprite != null) rectTransform.sizeDelta = sprite.rect.size / sprite.pixelsPerUnit;
		}
	}

	public class RawImage : MaskableGraphic
	{
		public Texture texture { get; set; }
	}

	public class Selectable : UIBehaviour
	{
		public bool interactable { get; set; } = true;
		public Graphic targetGraphic { get; set; }
		public Image image { get => targetGraphic as Image ?? GetComponent<Image>(); set => targetGraphic = value; }
		public bool IsInteractable()
		{
			for (Transform t = transform; t != null; t = t.parent)
				foreach (CanvasGroup g in t.GetComponents<CanvasGroup>()) { if (!g.interactable) return false; if (g.ignoreParentGroups) return interactable; }
			return interactable;
		}
		public virtual void Select() { }
	}

	public class Button : Selectable, IPointerClickHandler
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
		public virtual void OnPointerClick(PointerEventData eventData) { if (IsActive() && IsInteractable()) onClick.Invoke(); }
	}

	public class ToggleGroup : UIBehaviour
	{
		internal readonly List<Toggle> _toggles = new List<Toggle>();
		public bool allowSwitchOff { get; set; }
		public bool AnyTogglesOn() => _toggles.Exists(t => t.isOn);
		public void SetAllTogglesOff() { foreach (Toggle t in _toggles.ToArray()) t.isOn = false; }
	}

	public class Toggle : Selectable, IPointerClickHandler
	{
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }
		bool _isOn;
		ToggleGroup _group;
		public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
		public Graphic graphic { get; set; }
		public ToggleGroup group
		{
			get => _group;
			set { _group?._toggles.Remove(this); _group = value; _group?._toggles.Add(this); }
		}
		public bool isOn
		{
			get => _isOn;
			set
			{
				if (_isOn == value) return;
				if (!value && _group != null && !_group.allowSwitchOff && !_group._toggles.Exists(t => t != this && t.isOn)) return;
				_isOn = value;
				if (value && _group != null) foreach (Toggle t in _group._toggles.ToArray()) if (t != this) t.isOn = false;
				onValueChanged.Invoke(value);
			}
		}
		public void SetIsOnWithoutNotify(bool value) => _isOn = value;
		public virtual void OnPointerClick(PointerEventData eventData) { if (IsActive() && IsInteractable()) isOn = !isOn; }
	}

	public class ScrollRect : UIBehaviour
	{
		[Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }
		public enum MovementType { Unrestricted, Elastic, Clamped }
		RectTransform _content, _viewport;
		// Unset references take the layout Unity's scroll view is made with: Viewport/Content.
		public RectTransform content { get => _content ??= (RectTransform)transform.Find("Viewport/Content"); set => _content = value; }
		public RectTransform viewport { get => _viewport ??= (RectTransform)transform.Find("Viewport"); set => _viewport = value; }
		public bool horizontal { get; set; } = true;
		public bool vertical { get; set; } = true;
		public bool inertia { get; set; } = true;
		public MovementType movementType { get; set; } = MovementType.Elastic;
		public Vector2 velocity { get; set; }
		public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();
		public Vector2 normalizedPosition { get; set; }
		public float horizontalNormalizedPosition { get => normalizedPosition.x; set => normalizedPosition = new Vector2(value, normalizedPosition.y); }
		public float verticalNormalizedPosition { get => normalizedPosition.y; set => normalizedPosition = new Vector2(normalizedPosition.x, value); }
		public void StopMovement() => velocity = Vector2.zero;
	}
}
