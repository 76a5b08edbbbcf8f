/*
 * Debug menu item for choosing a date and time. It shows a "now" value, refreshed every frame from
 * a supplied callback, and a "modified" value that starts at the creation time and is shifted by
 * buttons for plus or minus 1 minute, 1 hour, 1 day or 7 days. The execute button passes the
 * modified value to the supplied action. Both labels put a caption line above the time formatted
 * as "MM/dd/yy H:mm:ss".
 */
using System;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace QUALEREX.Usefully
{
	public class DebugMenuDateTime : DebugMenuItem
	{
		private const string PrefabName = "DebugMenuDateTime";

		[SerializeField] private Text nameText      = default;
		[SerializeField] private Text textNow       = default;
		[SerializeField] private Text textMod       = default;
        [SerializeField] private Button buttonExecute       = default;
        [SerializeField] private Button buttonPlusMin   = default;
        [SerializeField] private Button buttonPlusHour  = default;
        [SerializeField] private Button buttonPlusDay   = default;
        [SerializeField] private Button buttonPlus7Day  = default;
        [SerializeField] private Button buttonMinusMin  = default;
        [SerializeField] private Button buttonMinusHour = default;
        [SerializeField] private Button buttonMinusDay  = default;
        [SerializeField] private Button buttonMinus7Day = default;

        private OnAction onAction = default;
        private ValueCheckFunc checkValueFunc = default;
        /// <summary>
        /// Used only for the "now" label.
        /// </summary>
        private DateTime dateTimeNow;
        /// <summary>
        /// Built up by the plus and minus buttons, each adding to the previous total, and sent by
        /// the execute button.
        /// </summary>
        private DateTime dateTimeMod;

		public delegate void ValueCheckFunc(out DateTime dateTime);
        public delegate void OnAction(DateTime dateTime);

		[Conditional("UNITY_EDITOR")]
		[Conditional("DEVELOPMENT_BUILD")]
		[Conditional("QUALEREX_USEFULLY_DEBUGMENU_ENABLE")]
		public static void Create(string path, DebugMenuItem.CheckAliveFunc checkDestroy, ValueCheckFunc valueCheckFunc, OnAction onAction)
		{
			var go = Object.Instantiate(Resources.Load<GameObject>(PrefabName));
			var item = go.GetComponent<DebugMenuDateTime>();
			item.Init(path, checkDestroy);

			item.nameText.text = item.Name;
            item.checkValueFunc = valueCheckFunc;
            item.onAction = onAction;
            // Both values start at the local clock at creation. The callback takes over "now" from
            // the first Update, while the modified value changes only through the buttons.
            item.dateTimeNow = DateTime.Now;
            item.dateTimeMod = DateTime.Now;
            item.textNow.text = "現在\n" + item.dateTimeNow.ToString("MM/dd/yy H:mm:ss");
            item.textMod.text = "変更\n" + item.dateTimeMod.ToString("MM/dd/yy H:mm:ss");

            // The listeners capture item and read dateTimeMod at click time, so execute sends
            // whatever the plus and minus buttons have built up.
            item.buttonExecute.onClick.AddListener(() => {
                item.onAction?.Invoke(item.dateTimeMod);
            });
            item.buttonPlusMin.onClick.AddListener(() => {
                item.AddModTime(new TimeSpan(0,1,0));
            });
            item.buttonPlusHour.onClick.AddListener(() => {
                item.AddModTime(new TimeSpan(1,0,0));
            });
            item.buttonPlusDay.onClick.AddListener(() => {
                // The four-argument TimeSpan is days, hours, minutes, seconds, so this is one day;
                // the three-argument form is hours, minutes, seconds.
                item.AddModTime(new TimeSpan(1,0,0,0));
            });
            item.buttonPlus7Day.onClick.AddListener(() => {
                item.AddModTime(new TimeSpan(7,0,0,0));
            });

            item.buttonMinusMin.onClick.AddListener(() => {
                item.AddModTime(new TimeSpan(0,-1,0));
            });
            item.buttonMinusHour.onClick.AddListener(() => {
                item.AddModTime(new TimeSpan(-1,0,0));
            });
            item.buttonMinusDay.onClick.AddListener(() => {
                item.AddModTime(new TimeSpan(-1,0,0,0));
            });
            item.buttonMinus7Day.onClick.AddListener(() => {
                item.AddModTime(new TimeSpan(-7,0,0,0));
            });
            DebugMenu.AddItem(item);
		}

		private void Update(){
			// Without a callback the "now" label keeps the creation time.
			if(checkValueFunc == null) return;
			
			checkValueFunc(out dateTimeNow);
            textNow.text = "現在\n" + dateTimeNow.ToString("MM/dd/yy H:mm:ss");
		}

        private void AddModTime(TimeSpan timeSpan)
        {
            // DateTime addition throws ArgumentOutOfRangeException if the result falls outside
            // DateTime's range.
            dateTimeMod += timeSpan;
            textMod.text = "変更\n" + dateTimeMod.ToString("MM/dd/yy H:mm:ss");
        }
	}
}
