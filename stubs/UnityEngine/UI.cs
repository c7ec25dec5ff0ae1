// Stands in for UnityEngine.UI: the UI components keep what they are set to and draw nothing.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Graphic : UIBehaviour
	{
		public Color color { get; set; } = Color.white;
		public RectTransform rectTransform => (RectTransform)transform;
	}

	public class MaskableGraphic : Graphic
	{
	}

	public class Text : MaskableGraphic
	{
		public string text { get; set; } = "";
	}

	public class Image : MaskableGraphic
	{
		public Sprite sprite { get; set; }
		public void SetNativeSize()
		{
			if (sprite != null) rectTransform.sizeDelta = sprite.rect.size / sprite.pixelsPerUnit;
		}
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
	}

	public class Button : Selectable, IPointerClickHandler
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
		/// <summary>
		/// The event data is ignored in this stub, so a click with any pointer button invokes
		/// onClick, unlike Unity's Button, which reacts only to the left button.
		/// </summary>
		public virtual void OnPointerClick(PointerEventData eventData) { if (IsActive() && IsInteractable()) onClick.Invoke(); }
	}

	public class Toggle : Selectable, IPointerClickHandler
	{
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }
		bool _isOn;
		public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
		public bool isOn
		{
			get => _isOn;
			set
			{
				if (_isOn == value) return;
				_isOn = value;
				onValueChanged.Invoke(value);
			}
		}
		/// <summary>
		/// Here too any pointer button flips the toggle, unlike Unity, which toggles only on a left
		/// click.
		/// </summary>
		public virtual void OnPointerClick(PointerEventData eventData) { if (IsActive() && IsInteractable()) isOn = !isOn; }
	}

	public class ScrollRect : UIBehaviour
	{
		RectTransform _content;
		// Unset references take the layout Unity's scroll view is made with: Viewport/Content.
		public RectTransform content { get => _content ??= (RectTransform)transform.Find("Viewport/Content"); set => _content = value; }
		public bool horizontal { get; set; } = true;
	}
}
