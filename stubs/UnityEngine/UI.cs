// Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems, RectTransform, Canvas): widgets hold their values and fire their events; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	// anchoredPosition is the local x/y (anchors at the pivot)
	public class RectTransform : Transform
	{
		public Vector2 sizeDelta = new Vector2(100, 100), pivot = new Vector2(0.5f, 0.5f);
		public Vector2 anchoredPosition { get { return new Vector2(m_lp.x, m_lp.y); } set { localPosition = new Vector3(value.x, value.y, m_lp.z); } }
		public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);
	}

	public class Canvas : Behaviour { }
}

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public class UnityEvent
	{
		readonly List<UnityAction> m_calls = new List<UnityAction>();
		public void AddListener(UnityAction call) { m_calls.Add(call); }
		public void RemoveListener(UnityAction call) { m_calls.Remove(call); }
		public void Invoke() { foreach (UnityAction a in m_calls.ToArray()) a(); }
	}
	[Serializable]
	public class UnityEvent<T0>
	{
		readonly List<UnityAction<T0>> m_calls = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call) { m_calls.Add(call); }
		public void RemoveListener(UnityAction<T0> call) { m_calls.Remove(call); }
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in m_calls.ToArray()) a(arg0); }
	}
}

namespace UnityEngine.EventSystems
{
	// Base of the UI components (a UI component gives its object a RectTransform).
	public class UIBehaviour : MonoBehaviour { }
}

namespace UnityEngine.UI
{
	public class Graphic : UIBehaviour
	{
		public Color color = Color.white;
		public RectTransform rectTransform => transform as RectTransform;
	}

	public class Text : Graphic
	{
		[SerializeField] string m_Text = "";
		public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
	}

	public class Image : Graphic
	{
		public Sprite sprite;
		float m_fill = 1;
		public float fillAmount { get { return m_fill; } set { m_fill = Mathf.Clamp01(value); } }
	}

	public class Button : UIBehaviour
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}

	public class Toggle : UIBehaviour
	{
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }
		public ToggleEvent onValueChanged = new ToggleEvent();
		[SerializeField] bool m_IsOn;
		public ToggleGroup group;
		// in a group that does not allow switching off, the toggle that is on stays on until another is turned on
		public bool isOn
		{
			get { return m_IsOn; }
			set
			{
				if (m_IsOn == value) return;
				bool inGroup = group != null && isActiveAndEnabled;
				if (!value && inGroup && !group.allowSwitchOff && !group.releasing) return;
				m_IsOn = value;
				if (value && inGroup) group.TurnOthersOff(this);
				onValueChanged.Invoke(value);
			}
		}
	}

	public class ToggleGroup : UIBehaviour
	{
		public bool allowSwitchOff;
		internal bool releasing;
		internal void TurnOthersOff(Toggle on)
		{
			releasing = true;
			try { foreach (MonoBehaviour mb in Engine.Behaviours) if (mb is Toggle t && t != on && t.group == this && t.isActiveAndEnabled) t.isOn = false; }
			finally { releasing = false; }
		}
		public void SetAllTogglesOff() { TurnOthersOff(null); }
	}

	public class Slider : UIBehaviour
	{
		[Serializable] public class SliderEvent : UnityEvent<float> { }
		public SliderEvent onValueChanged = new SliderEvent();
		[SerializeField] float m_MinValue, m_MaxValue = 1, m_Value;
		public float minValue { get { return m_MinValue; } set { m_MinValue = value; Set(m_Value, false); } }
		public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; Set(m_Value, false); } }
		public float value { get { return m_Value; } set { Set(value, true); } }
		void Set(float v, bool notify)
		{
			v = Mathf.Clamp(v, Math.Min(m_MinValue, m_MaxValue), Math.Max(m_MinValue, m_MaxValue));
			if (m_Value == v) return;
			m_Value = v;
			if (notify) onValueChanged.Invoke(v);
		}
	}

	public class InputField : UIBehaviour
	{
		[SerializeField] string m_Text = "";
		/// <summary>
		/// Setting the text here fires no event. Unity's InputField.text setter invokes
		/// onValueChanged when the text changes.
		/// </summary>
		public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
	}
}
