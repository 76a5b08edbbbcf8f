/*
 * Debug menu checkbox that mirrors a bool read from a callback each frame and passes user clicks
 * to a supplied action.
 */
using System;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
namespace QUALEREX.Usefully
{
	public class DebugMenuToggle : DebugMenuItem
	{
		private const string PrefabName = "DebugMenuToggle";

		[SerializeField] private Text nameText = default;
		[SerializeField] private Toggle toggle = default;

		private OnAction onAction = default;
		private ValueCheckFunc checkValueFunc = default;
		private bool bInvokeAction = true;

		public delegate void ValueCheckFunc(out bool selected);
		public delegate void OnAction(bool selected);

		[Conditional("UNITY_EDITOR")]
		[Conditional("DEVELOPMENT_BUILD")]
		[Conditional("QUALEREX_USEFULLY_DEBUGMENU_ENABLE")]
		public static void Create(string path, DebugMenuItem.CheckAliveFunc checkDestroy, ValueCheckFunc valueCheckFunc, OnAction onAction)
		{
			var go = Object.Instantiate(Resources.Load<GameObject>(PrefabName));
			var item = go.GetComponent<DebugMenuToggle>();
			item.Init(path, checkDestroy);

			item.nameText.text = item.Name;
			item.checkValueFunc = valueCheckFunc;
			item.toggle.onValueChanged.AddListener(item.OnValueChanged);
			item.onAction = onAction;
			DebugMenu.AddItem(item);
		}
		private void Update(){
			if(checkValueFunc == null) return;
			
			checkValueFunc(out var selected);
			// The flag is cleared while the callback's value is copied in, so OnValueChanged drops
			// changes caused here and only clicks reach onAction.
			bInvokeAction = false;
			// A click that the action does not make the callback report is undone on the next
			// Update.
			toggle.isOn = selected;
			bInvokeAction = true;
		}

        private void OnValueChanged(bool isOn)
        {
			if(bInvokeAction == false)
				return;
				
            onAction?.Invoke(isOn);
        }
	}
}
