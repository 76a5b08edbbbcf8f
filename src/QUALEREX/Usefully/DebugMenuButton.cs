/*
 * Debug menu item that shows a name and calls a supplied action when its button is clicked. Create
 * instantiates the "DebugMenuButton" prefab, sets the path, liveness check and action, and
 * registers the item with DebugMenu under its path.
 */
using System;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace QUALEREX.Usefully
{
    public class DebugMenuButton : DebugMenuItem
    {
        [SerializeField] private Text NameText = default;
        [SerializeField] private Button Button = default;

        public Action OnClicked { get; set; }

        [Conditional("UNITY_EDITOR")]
        [Conditional("DEVELOPMENT_BUILD")]
        [Conditional("QUALEREX_USEFULLY_DEBUGMENU_ENABLE")]
        public static void Create(string path,
            DebugMenuItem.CheckAliveFunc checkDestroy,
            Action OnClicked)
        {
            var go = Object.Instantiate(Resources.Load<GameObject>("DebugMenuButton"));
            var item = go.GetComponent<DebugMenuButton>();
            item.Init(path, checkDestroy);

            item.OnClicked = OnClicked;
            item.NameText.text = item.Name;

            item.NameText.text = item.Name;
            DebugMenu.AddItem(item);
        }

        private void Awake()
        {
            NameText.text = Name;
            // The listener reads OnClicked at click time, so the action Create assigns after
            // instantiation is the one that gets called.
            Button.onClick.AddListener(() => {
                OnClicked?.Invoke();
            });
        }
    }
}
