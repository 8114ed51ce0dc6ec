// Stand-in for UnityEngine.UI selectables: Selectable, ColorBlock, Button, Toggle, ToggleGroup, Slider, Scrollbar, ScrollRect.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[Serializable]
	public struct ColorBlock
	{
		public Color normalColor;
		public Color highlightedColor;
		public Color pressedColor;
		public Color disabledColor;
		public float colorMultiplier;
		public float fadeDuration;

		public static ColorBlock defaultColorBlock
		{
			get
			{
				return new ColorBlock
				{
					normalColor = new Color(1f, 1f, 1f, 1f),
					highlightedColor = new Color(0.96f, 0.96f, 0.96f, 1f),
					pressedColor = new Color(0.784f, 0.784f, 0.784f, 1f),
					disabledColor = new Color(0.784f, 0.784f, 0.784f, 0.5f),
					colorMultiplier = 1f,
					fadeDuration = 0.1f,
				};
			}
		}
	}

	public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
	{
		public enum Transition { ColorTint }
		protected enum SelectionState { Normal, Highlighted, Pressed, Disabled }

		[SerializeField] private ColorBlock m_Colors = ColorBlock.defaultColorBlock;
		[SerializeField] private bool m_Interactable = true;
		[SerializeField] private Graphic m_TargetGraphic;
		[NonSerialized] private bool isPointerDown;

		/// <summary>Only the colour tint transition is used here.</summary>
		public Transition transition { get { return Transition.ColorTint; } }
		public ColorBlock colors { get { return m_Colors; } }
		public Graphic targetGraphic { get { return m_TargetGraphic; } set { m_TargetGraphic = value; } }
		public Image image { get { return m_TargetGraphic as Image; } }

		public bool interactable
		{
			get { return m_Interactable; }
			set
			{
				if (m_Interactable == value)
					return;
				m_Interactable = value;
				OnSetProperty();
			}
		}

		public virtual bool IsInteractable() { return m_Interactable; }

		/// <summary>
		/// Never Highlighted in this stub, since it handles no pointer enter or exit, unlike Unity,
		/// which highlights a selectable under the pointer and also tracks a selected state.
		/// </summary>
		protected SelectionState currentSelectionState
		{
			get
			{
				if (!IsInteractable())
					return SelectionState.Disabled;
				return isPointerDown ? SelectionState.Pressed : SelectionState.Normal;
			}
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			isPointerDown = false;
			DoStateTransition(currentSelectionState, true);
		}

		/// <summary>Clears the pressed state; a ColorTint target goes back to white at once, as Unity's InstantClearState.</summary>
		protected override void OnDisable()
		{
			isPointerDown = false;
			if (m_TargetGraphic != null)
				m_TargetGraphic.CrossFadeColor(Color.white, 0f, true, true);
			base.OnDisable();
		}

		private void OnSetProperty() { DoStateTransition(currentSelectionState, false); }

		/// <summary>Tints the target graphic for the ColorTint transition, as Unity's Selectable does.</summary>
		protected virtual void DoStateTransition(SelectionState state, bool instant)
		{
			if (!gameObject.activeInHierarchy || m_TargetGraphic == null)
				return;
			Color c = state == SelectionState.Pressed ? m_Colors.pressedColor
				: state == SelectionState.Disabled ? m_Colors.disabledColor
				: state == SelectionState.Highlighted ? m_Colors.highlightedColor : m_Colors.normalColor;
			m_TargetGraphic.CrossFadeColor(c * m_Colors.colorMultiplier, instant ? 0f : m_Colors.fadeDuration, true, true);
		}

		public virtual void OnPointerDown(PointerEventData eventData)
		{
			isPointerDown = true;
			DoStateTransition(currentSelectionState, false);
		}

		public virtual void OnPointerUp(PointerEventData eventData)
		{
			isPointerDown = false;
			DoStateTransition(currentSelectionState, false);
		}
	}

	public class Button : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent { }

		[SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

		/// <summary>
		/// Any pointer button clicks in this stub, unlike Unity, which ignores all but the left
		/// button.
		/// </summary>
		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (!IsActive() || !IsInteractable())
				return;
			m_OnClick.Invoke();
		}
	}

	public class Toggle : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class ToggleEvent : UnityEvent<bool> { }

		[SerializeField] private ToggleGroup m_Group;
		[SerializeField] private bool m_IsOn;
		[SerializeField] private ToggleEvent m_OnValueChanged = new ToggleEvent();

		public ToggleEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

		public ToggleGroup group
		{
			get { return m_Group; }
			set
			{
				m_Group = value;
				SetToggleGroup(m_Group, true);
			}
		}

		public bool isOn { get { return m_IsOn; } set { Set(value, true); } }

		protected override void OnEnable()
		{
			base.OnEnable();
			SetToggleGroup(m_Group, false);
		}

		protected override void OnDisable()
		{
			SetToggleGroup(null, false);
			base.OnDisable();
		}

		private void SetToggleGroup(ToggleGroup newGroup, bool setMemberValue)
		{
			ToggleGroup oldGroup = m_Group;
			if (m_Group != null)
				m_Group.UnregisterToggle(this);
			if (setMemberValue)
				m_Group = newGroup;
			if (newGroup != null && IsActive())
				newGroup.RegisterToggle(this);
			if (newGroup != null && newGroup != oldGroup && isOn && IsActive())
				newGroup.NotifyToggleOn(this);
		}

		/// <summary>A group member that turns on turns the others off; the last one on stays on unless the group allows switching off.</summary>
		private void Set(bool value, bool sendCallback)
		{
			if (m_IsOn == value)
				return;
			m_IsOn = value;
			if (m_Group != null && IsActive())
			{
				if (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.m_AllowSwitchOff))
				{
					m_IsOn = true;
					m_Group.NotifyToggleOn(this);
				}
			}
			if (sendCallback)
				m_OnValueChanged.Invoke(m_IsOn);
		}

		/// <summary>
		/// As with Button, any pointer button toggles here, while Unity acts on the left button
		/// only.
		/// </summary>
		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (!IsActive() || !IsInteractable())
				return;
			isOn = !isOn;
		}
	}

	public class ToggleGroup : UIBehaviour
	{
		[SerializeField] internal bool m_AllowSwitchOff;
		[NonSerialized] private List<Toggle> m_Toggles;

		private List<Toggle> toggles { get { return m_Toggles ?? (m_Toggles = new List<Toggle>()); } }

		internal void RegisterToggle(Toggle toggle) { if (!toggles.Contains(toggle)) toggles.Add(toggle); }
		internal void UnregisterToggle(Toggle toggle) { toggles.Remove(toggle); }

		/// <summary>
		/// Unity throws when the toggle is not registered in the group; this stub has no such
		/// check.
		/// </summary>
		internal void NotifyToggleOn(Toggle toggle)
		{
			foreach (Toggle t in toggles.ToArray())
				if (t != toggle)
					t.isOn = false;
		}

		internal bool AnyTogglesOn() { return toggles.Exists(t => t.isOn); }

		public void SetAllTogglesOff()
		{
			bool oldAllowSwitchOff = m_AllowSwitchOff;
			m_AllowSwitchOff = true;
			foreach (Toggle t in toggles.ToArray())
				t.isOn = false;
			m_AllowSwitchOff = oldAllowSwitchOff;
		}
	}

	/// <summary>The code sets only normalizedValue (min 0, max 1 here).</summary>
	public class Slider : Selectable
	{
		[SerializeField] private float m_Value;

		public float normalizedValue { get { return m_Value; } set { m_Value = Mathf.Clamp01(value); } }
	}

	public class Scrollbar : Selectable
	{
		[SerializeField] private float m_Value;

		/// <summary>
		/// Unity's Scrollbar also raises onValueChanged when the value changes; this stub has no
		/// event.
		/// </summary>
		public float value { get { return m_Value; } set { m_Value = Mathf.Clamp01(value); } }
	}

	[RequireComponent(typeof(RectTransform))]
	public class ScrollRect : UIBehaviour
	{
		[SerializeField] private Scrollbar m_VerticalScrollbar;

		public Scrollbar verticalScrollbar { get { return m_VerticalScrollbar; } set { m_VerticalScrollbar = value; } }
	}
}
