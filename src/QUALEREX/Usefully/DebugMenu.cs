/*
 * Hosts one debug menu panel that items register into by slash-separated path. The Instance
 * property finds a DebugMenu already in the scene or instantiates the "DebugMenu" prefab from
 * Resources, so AddItem works without any setup. Awake builds a root category with an empty path
 * under content, keeps the object across scene loads and starts closed. Holding Alt and releasing
 * D toggles the panel. AddItem compiles away unless UNITY_EDITOR, DEVELOPMENT_BUILD or
 * QUALEREX_USEFULLY_DEBUGMENU_ENABLE is defined.
 */
using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
namespace QUALEREX.Usefully
{
	public class DebugMenu : MonoBehaviour
	{
        private DebugMenuCategoly rootCategory = default;

        [SerializeField] private GameObject root = default;
        [SerializeField] private Transform content = default;

        private static DebugMenu debugMenu = default;
        private static DebugMenu Instance
        {
            get
            {
                if(debugMenu == null)
                {
                    debugMenu = Object.FindObjectOfType<DebugMenu>();
                    if(debugMenu == null)
                    {
                        var go = Resources.Load<GameObject>("DebugMenu");
                        debugMenu = Instantiate(go).GetComponent<DebugMenu>();
                    }
                }
                return debugMenu;
            }
        }

		private void Awake()
		{
			rootCategory = DebugMenuCategoly.Create("");
			rootCategory.transform.SetParent(content, false);
			DontDestroyOnLoad(this);
			Close();
		}
		private void Update()
		{
			if(Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt))
            {
                if(Input.GetKeyUp(KeyCode.D))
                {
                    Toggle();
                }
            }
        }

        public void Open(){ root.gameObject.SetActive(true); }
        public void Close(){ root.gameObject.SetActive(false); }
        public void Toggle(){ root.gameObject.SetActive(root.gameObject.activeSelf == false); }

        [Conditional("UNITY_EDITOR")]
        [Conditional("DEVELOPMENT_BUILD")]
        [Conditional("QUALEREX_USEFULLY_DEBUGMENU_ENABLE")]
        public static void AddItem(DebugMenuItem item)
        {
			var categoly = GetCategoly(item.Path);
			categoly.AddItem(item);
        }

		private static DebugMenuCategoly GetCategoly(string path)
		{
            // Every segment but the last names a category, and the last is the item's own name.
            // For "Game/Player/Speed", category Game and then Game/Player are fetched or created,
            // and Player is returned.
            var paths = path.Split('/');
            if(paths.Length == 0) 
				return Instance.rootCategory;
            else if(paths.Length == 1)
            {
                // A single segment puts the item directly under the root.
                if(String.IsNullOrEmpty(paths[0]) || paths[0] == "/")
                    return Instance.rootCategory;
            }

			var categoly = Instance.rootCategory;
			// Each GetCategoly call goes one level deeper, creating the category if it is not
			// there yet.
			for(var i = 0; i < paths.Length - 1; i++)
			{
				categoly = categoly.GetCategoly(paths[i]);
			}

			return categoly;
		}

    }
}
