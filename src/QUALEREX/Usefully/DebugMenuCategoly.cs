/*
 * A collapsible node in the debug menu tree. It has a header button showing ▶ or ▼ with the last
 * path segment, and a child container that holds items and sub-categories. GetCategoly finds a
 * sub-category by name or creates and attaches one, and DebugMenu builds nested paths this way.
 * Each LateUpdate destroys items whose liveness check returns false, then destroys sub-categories
 * left with no items and no sub-categories, so branches that have been emptied are removed as
 * well.
 */
namespace QUALEREX.Usefully
{
	using UnityEngine;
	using System.IO;
	using System.Collections.Generic;
 	using System.Linq;
	using UnityEngine.UI;
	using Object = UnityEngine.Object;
 
	public class DebugMenuCategoly : MonoBehaviour
	{
        [SerializeField] private Transform childRoot = default;
        [SerializeField] private Button button = default;
        [SerializeField] private Text buttonName = default;
        [SerializeField] private VerticalLayoutGroup verticalLayout = default;

        public string Name { get; private set; } = "";
        public string Path { get; private set; } = "";

        private List<DebugMenuItem> children = new List<DebugMenuItem>();
        private List<DebugMenuCategoly> categolies = new List<DebugMenuCategoly>();

        public bool IsOpened { get; set; }

        public int PathLevel
        {
            get
            {
                // The level is 0 for the root's empty path and otherwise one more than the slash
                // count: "A" is 1 and "A/B/C" is 3.
                return string.IsNullOrEmpty(Path) ? 0 : 1 + Path.Count(c => c == '/');
            }
        }

		public static DebugMenuCategoly Create(string path)
		{
			var go = Object.Instantiate(Resources.Load<GameObject>("DebugMenuCategoly"));
			var categoly = go.GetComponent<DebugMenuCategoly>();
            categoly.Init(path);
            return categoly;
 		}

        private void Init(string path)
        {
            Name = System.IO.Path.GetFileName(path);
            Path = path;
            name = Name;
            
            // Contents are indented 5 units per level, e.g. 10 for a level-2 category.
            verticalLayout.padding.left = PathLevel * 5;
            // IsOpened starts false, so a new category shows ▶ and keeps its children hidden until
            // clicked.
            buttonName.text = string.Format("{0} {1}",IsOpened ? "▼" : "▶",Name);
            button.onClick.AddListener(() => {
                IsOpened = IsOpened == false;
                buttonName.text = string.Format("{0} {1}",IsOpened ? "▼" : "▶",Name);
                childRoot.gameObject.SetActive(IsOpened);
            });
            childRoot.gameObject.SetActive(IsOpened);
            
        }
        public void AddItem(DebugMenuItem item)
        {
			item.transform.SetParent(childRoot, false); 
			children.Add(item);
        }
        public void AddCategoly(DebugMenuCategoly item)
        {
            item.transform.SetParent(childRoot, false);
            categolies.Add(item);
        }
        public DebugMenuCategoly GetCategoly(string name)
        {
            var retval = categolies.Find((_categoly) => {
                return _categoly.Name == name;
            });
            if(retval == null)
            {
                // Child paths grow by "/" plus the name. Under the root, whose path is empty, the
                // child path is the name alone, so "A/B" is level 2.
                retval = Create(string.IsNullOrEmpty(Path) ? name : Path + "/" + name);
                AddCategoly(retval);
            }
            return retval;
        }
		private void LateUpdate()
		{
			for(var i = children.Count - 1; 0 <= i; i--)
			{
                // Items with no check (IsAlive null) are never removed. The loop runs backwards so
                // RemoveAt does not skip the entry that moves into the freed index.
                if(children[i] != null && children[i].IsAlive != null && children[i].IsAlive() == false)
                {
                    Destroy(children[i].gameObject);
                    children.RemoveAt(i);
                }
			}
			for(var i = categolies.Count - 1; 0 <= i; i--)
			{
                // Emptiness is read from the sub-category's own lists, which its own LateUpdate
                // prunes.
                if(categolies[i] != null && categolies[i].children.Count == 0 && categolies[i].categolies.Count == 0)
                {
                    Destroy(categolies[i].gameObject);
                    categolies.RemoveAt(i);
                }
			}
		}
 
	}
}
