/*
 * Base for debug menu entries. Init records the full slash path, uses its last segment as both the
 * display name and the GameObject name, and stores the liveness check that DebugMenuCategoly polls
 * to destroy the entry.
 */
using System.Diagnostics;
using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;
namespace QUALEREX.Usefully
{
	public class DebugMenuItem : MonoBehaviour
	{
		public delegate bool CheckAliveFunc();

        public string Name { get; private set; } = "";
        public string Path { get; private set; } = "";

        [Conditional("UNITY_EDITOR")]
		[Conditional("DEVELOPMENT_BUILD")]
		[Conditional("QUALEREX_USEFULLY_DEBUGMENU_ENABLE")]
        public void Init(string path, CheckAliveFunc checkDestroy)
        {
            Name = System.IO.Path.GetFileName(path);
            Path = path;
            IsAlive = checkDestroy;
            name = Name;
        }

        public CheckAliveFunc IsAlive { get; private set; }
    }
}
