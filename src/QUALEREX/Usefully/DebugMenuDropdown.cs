/*
 * Debug menu item wrapping a Dropdown. Create fills its options from the given list and registers
 * it, Update copies the index reported by a callback into the dropdown every frame, and selections
 * made by the user go to the supplied action.
 */
namespace QUALEREX.Usefully
{
	using UnityEngine;
	using System;
	using System.Collections.Generic;
	using Object = UnityEngine.Object;
	using System.Diagnostics;
	using UnityEngine.UI;

	public class DebugMenuDropdown : DebugMenuItem
	{
		private const string PrefabName = "DebugMenuDropdown";

		[SerializeField] private Text nameText = default;
		[SerializeField] private Dropdown dropdown = default;

		private OnAction onAction = default;
		private ValueCheckFunc checkValueFunc = default;
		private bool bInvokeAction = true;

		public delegate void ValueCheckFunc(out int selected);
		public delegate void OnAction(int selected);

		[Conditional("UNITY_EDITOR")]
		[Conditional("DEVELOPMENT_BUILD")]
		[Conditional("QUALEREX_USEFULLY_DEBUGMENU_ENABLE")]
		public static void Create(string path, DebugMenuItem.CheckAliveFunc checkDestroy, List<Dropdown.OptionData> optionDataList, ValueCheckFunc valueCheckFunc, OnAction onAction)
		{
			var go = Object.Instantiate(Resources.Load<GameObject>(PrefabName));
			var item = go.GetComponent<DebugMenuDropdown>();
			item.Init(path, checkDestroy);

			item.nameText.text = item.Name;
			item.checkValueFunc = valueCheckFunc;
			item.onAction = onAction;

			item.dropdown.ClearOptions();
			item.dropdown.AddOptions(optionDataList);

			item.dropdown.onValueChanged.AddListener(item.OnValueChanged);
			DebugMenu.AddItem(item);
		}
		private void Update(){
			if(checkValueFunc == null) return;
			
			checkValueFunc(out var selected);
			// The flag is cleared while Update sets the value, so the onValueChanged raised by
			// mirroring the callback does not call the action; only user selections reach it.
			bInvokeAction = false;
			// The callback overwrites the value every frame, so a user selection stays only if the
			// action makes the callback report it.
			dropdown.value = selected;
			bInvokeAction = true;
		}

        private void OnValueChanged(int selected)
        {
			if(bInvokeAction == false)
				return;

            onAction?.Invoke(selected);
        }
	}
}
