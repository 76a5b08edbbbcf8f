/*
 * Debug menu item with one toggle per name in Settings.valueNames, each cloned from a hidden
 * template toggle. Every frame Update copies the callback's bool array onto the toggles, and a
 * user change calls the action with all current states plus the index that changed.
 * bUseToggleGroup enables the shared ToggleGroup, and bToggleGroupAllowAllOff sets whether that
 * group may have none on.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using System.Linq;

namespace QUALEREX.Usefully
{
	public class DebugMenuToggleMulti : DebugMenuItem
	{
		public class Settings{
			public bool				bUseToggleGroup = default;
			public bool				bToggleGroupAllowAllOff = default;
			public string[] 		valueNames = new string[0];
			public ValueCheckFunc 	valueCheckFunc = default;
			public OnAction 		onAction = default;
		}

		[SerializeField] private Text nameText = default;
		[SerializeField] private ToggleGroup toggleGroup = default;
		[SerializeField] private Toggle toggleSrcObject = default;

		private OnAction onAction = default;
		private ValueCheckFunc checkValueFunc = default;
		private bool bInvokeAction = true;

		private List<Toggle> Toggles = new List<Toggle>();

		/// <summary>
		/// 値のチェック
		/// </summary>
		public delegate void ValueCheckFunc(out bool[] selections);

		/// <summary>
		/// 値の変更時のイベント
		/// </summary>
		/// <param name="selections"></param>
		/// <param name="changeIdx"></param>
		public delegate void OnAction(bool[] selections, int changeIdx);

		[Conditional("UNITY_EDITOR")]
		[Conditional("DEVELOPMENT_BUILD")]
		[Conditional("QUALEREX_USEFULLY_DEBUGMENU_ENABLE")]
		public static void Create(
			string path, 
			DebugMenuItem.CheckAliveFunc checkDestroy, 
			Settings setting)
		{
			var go = Object.Instantiate(Resources.Load<GameObject>("DebugMenuToggleMulti"));
			var item = go.GetComponent<DebugMenuToggleMulti>();
			item.Init(path, checkDestroy);

			item.nameText.text = item.Name;
			item.checkValueFunc = setting.valueCheckFunc;
			
			item.toggleGroup.enabled = setting.bUseToggleGroup;
			item.toggleGroup.allowSwitchOff = setting.bToggleGroupAllowAllOff;

			item.onAction = setting.onAction;

			// The template is hidden so only the clones show; each clone is activated and parented
			// to the item.
			item.toggleSrcObject.gameObject.SetActive(false);
			for(var i = 0; i < setting.valueNames.Length; i++){
				// itemIdx copies i for each pass so each listener reports its own toggle's index:
				// with three names, clicking the second reports 1.
				var itemIdx = i;
				var goToggle = GameObject.Instantiate(item.toggleSrcObject.gameObject);
				goToggle.SetActive(true);
				goToggle.transform.SetParent(item.transform, false);
				var toggle = goToggle.GetComponent<Toggle>(); 

				toggle.onValueChanged.AddListener((_value) => {
					item.OnValueChanged(_value, itemIdx);
				});
				toggle.group = item.toggleGroup;
				goToggle.GetComponentInChildren<Text>().text = setting.valueNames[i];
				item.Toggles.Add(toggle);
			}
			DebugMenu.AddItem(item);
		}
		private void Update(){
			if(checkValueFunc == null) return;
			
			checkValueFunc(out var selections);
			bInvokeAction = false;

			// Only the first min(toggle count, array length) entries are applied: with 3 toggles
			// and a 2-element array, the third toggle is left as it is.
			for(int i = 0, length = Math.Min(Toggles.Count, selections.Length); i < length; i++){
				Toggles[i].isOn = selections[i];
			}
			bInvokeAction = true;
		}

        private void OnValueChanged(bool isOn, int index)
        {
			if(bInvokeAction == false)
				return;

            // The array is built from every toggle's isOn at call time. Inside a ToggleGroup, one
            // click can reach the action once for each toggle whose state changes.
            onAction?.Invoke(
				Toggles.Select((_toggle) => {
					return _toggle.isOn;
				}).ToArray(), 
				index);
		}

	}
}
