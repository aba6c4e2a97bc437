// Stand-in for the game engine's UI types (UnityEngine.UI, UnityEngine.Events): they keep their
// state, and a toggle or slider fires its onValueChanged when its value changes.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public class UnityEvent<T0>
	{
		List<Action<T0>> _Listeners = new List<Action<T0>>();
		public void AddListener(Action<T0> call) { _Listeners.Add(call); }
		public void Invoke(T0 arg) { foreach (Action<T0> call in _Listeners.ToArray()) call(arg); }
	}
}

namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		public Color color = new Color(1, 1, 1, 1);
		/// <summary>The alpha that CrossFadeAlpha faded to.</summary>
		public float CanvasAlpha { get; private set; } = 1;
		public RectTransform rectTransform { get { return transform as RectTransform; } }
		/// <summary>
		/// Records the target alpha at once and ignores duration and ignoreTimeScale, where Unity
		/// fades the graphic's alpha over the duration.
		/// </summary>
		public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { CanvasAlpha = alpha; }
	}

	public class Text : Graphic
	{
		public string text = "";
	}

	public class Image : Graphic
	{
		public Sprite sprite;
	}

	public class Button : Behaviour
	{
		public Graphic targetGraphic;
		public Image image { get { return targetGraphic as Image; } }
	}

	public class Toggle : Behaviour
	{
		bool _IsOn;
		public UnityEngine.Events.UnityEvent<bool> onValueChanged = new UnityEngine.Events.UnityEvent<bool>();

		public bool isOn
		{
			get { return _IsOn; }
			set
			{
				if (_IsOn == value)
					return;
				_IsOn = value;
				onValueChanged.Invoke(value);
			}
		}
	}

	public class Slider : Behaviour
	{
		float _Value;
		public UnityEngine.Events.UnityEvent<float> onValueChanged = new UnityEngine.Events.UnityEvent<float>();

		public float value
		{
			get { return _Value; }
			set
			{
				if (_Value == value)
					return;
				_Value = value;
				onValueChanged.Invoke(value);
			}
		}
	}
}
