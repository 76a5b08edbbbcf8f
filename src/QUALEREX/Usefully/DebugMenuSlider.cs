/*
 * Debug menu slider whose value and range come from a callback every frame and whose changes are
 * passed to the supplied action. Create instantiates the "DebugMenuSlider" prefab, wires the
 * listener and registers the item under its path.
 */
namespace QUALEREX.Usefully
{
	using UnityEngine;
	using Object = UnityEngine.Object;
	using System.Diagnostics;
	using UnityEngine.UI;

	public class DebugMenuSlider : DebugMenuItem
	{
		private const string PrefabName = "DebugMenuSlider";

		[SerializeField] private Text nameText = default;
		[SerializeField] private Text valueText = default;
		[SerializeField] private Slider slider = default;

		private ValueCheckFunc checkSliderValueFunc = default;

		public delegate void ValueCheckFunc(out float value, out float min, out float max);
        public delegate void OnAction(float value);
		
		[Conditional("UNITY_EDITOR")]
		[Conditional("DEVELOPMENT_BUILD")]
		[Conditional("QUALEREX_USEFULLY_DEBUGMENU_ENABLE")]
		public static void Create(string path, DebugMenuItem.CheckAliveFunc checkDestroy, ValueCheckFunc checkSliderValueFunc, OnAction OnValueChanged)
		{
			var go = Object.Instantiate(Resources.Load<GameObject>(PrefabName));
			var item = go.GetComponent<DebugMenuSlider>();
			item.Init(path, checkDestroy);

			item.nameText.text = item.Name;
			item.valueText.text = "";
			item.checkSliderValueFunc = checkSliderValueFunc;
			// No flag holds this listener back, so when Update moves the slider to a newly
			// reported value, the action is called with that value too.
			item.slider.onValueChanged.AddListener((_value) => {
				OnValueChanged?.Invoke(_value);
			});
			DebugMenu.AddItem(item);
		}
		private void Update(){
			if(checkSliderValueFunc == null) return;
			
			// The range is refreshed every frame from the callback. Min and max are set before the
			// value, so it is clamped to the new range.
			checkSliderValueFunc(out var value,out var min, out var max);
			slider.minValue = min;
			slider.maxValue = max;
			slider.value = value;
			// The label shows the clamped value with the range on a second line, e.g. value 0.5 in
			// 0 to 1 gives "0.5" over "0～1".
			valueText.text = string.Format("{0}\n{1}～{2}",slider.value,slider.minValue,slider.maxValue);
		}
	}
}
