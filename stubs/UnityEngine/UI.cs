// Stand-in for the Unity engine's add-on modules: UnityEngine.Events (UnityEvent), UnityEngine.UI
// (uGUI Button, Text, Dropdown), UnityEngine.Advertisements (Unity Ads: an ad is ready at once and,
// shown, is watched to the end) and the UnityEngine.Purchasing types src names.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public abstract class UnityEventBase
	{
		internal readonly List<Delegate> calls = new List<Delegate>();
		public void RemoveAllListeners() { calls.Clear(); }
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { calls.Add(call); }
		public void Invoke() { foreach (Delegate d in calls.ToArray()) ((UnityAction)d)(); }
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		/// <summary>
		/// Unlike Unity's UnityEvent&lt;T0&gt;, this generic event has no AddListener of its own.
		/// </summary>
		public void Invoke(T0 arg0) { foreach (Delegate d in calls.ToArray()) ((UnityAction<T0>)d)(arg0); }
	}
}

namespace UnityEngine.UI
{
	using UnityEngine.Events;

	public class Selectable : MonoBehaviour
	{
		public bool interactable { get; set; } = true;
	}

	public class Button : Selectable
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
		/// <summary>A click: runs onClick when the button is active and interactable.</summary>
		void OnClick() { if (interactable && isActiveAndEnabled) onClick.Invoke(); }
	}

	public class Graphic : MonoBehaviour
	{
	}

	public class Text : Graphic
	{
		public string text { get; set; } = "";
	}

	public class Dropdown : Selectable
	{
		public class OptionData
		{
			public string text { get; set; }
			public OptionData(string text) { this.text = text; }
		}
		[Serializable] public class DropdownEvent : UnityEvent<int> { }

		int m_value;
		public List<OptionData> options { get; set; } = new List<OptionData>();
		public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();
		/// <summary>
		/// Here captionText is a plain string that RefreshShownValue sets; in uGUI it is a Text
		/// component that shows the chosen option.
		/// </summary>
		public string captionText { get; private set; } = "";
		public int value
		{
			get { return m_value; }
			set
			{
				int v = Mathf.Clamp(value, 0, Math.Max(options.Count - 1, 0));
				if (v == m_value) return;
				m_value = v;
				RefreshShownValue();
				onValueChanged.Invoke(v);
			}
		}
		public void AddOptions(List<OptionData> options) { this.options.AddRange(options); }
		public void RefreshShownValue() { captionText = m_value < options.Count ? options[m_value].text : ""; }
	}
}

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed = 0, Skipped = 1, Finished = 2 }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement
	{
		public static bool isSupported { get { return true; } }
		public static bool isInitialized { get; private set; }
		/// <summary>
		/// Initialize ignores gameId and testMode and only marks the SDK as initialized; Show then
		/// calls the result callback at once, inside the call, whereas Unity Ads reports the result
		/// only after the ad closes.
		/// </summary>
		public static void Initialize(string gameId, bool testMode) { isInitialized = true; }
		public static bool IsReady() { return isInitialized; }
		public static void Show(string placementId, ShowOptions showOptions)
		{
			if (showOptions != null && showOptions.resultCallback != null)
				showOptions.resultCallback(isInitialized ? ShowResult.Finished : ShowResult.Failed);
		}
	}
}

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable = 0, NonConsumable = 1, Subscription = 2 }

	public class ProductMetadata
	{
		public string localizedPriceString { get; internal set; }
		public string localizedTitle { get; internal set; }
		public string localizedDescription { get; internal set; }
		public string isoCurrencyCode { get; internal set; }
		public decimal localizedPrice { get; internal set; }
		public ProductMetadata() { }
		public ProductMetadata(string priceString, string title, string description, string currencyCode, decimal localizedPrice)
		{
			localizedPriceString = priceString;
			localizedTitle = title;
			localizedDescription = description;
			isoCurrencyCode = currencyCode;
			this.localizedPrice = localizedPrice;
		}
	}
}
