/*
 * Drives the debug menu as the host would: it registers a button, a toggle and a slider whose
 * callbacks read and write two locals, runs frames, holds Alt+D, then clicks category buttons and
 * items. Clicks call IPointerClickHandler components directly, with no raycast. It ends by
 * printing the menu's visible text and both locals, showing what the menu displays and what the
 * callbacks changed.
 */
using System;
using System.Linq;
using QUALEREX.Usefully;
using QUALEREX.Usefully.ClassExtensions.GameObjectExtensions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

// Plays the host around the debug menu: registers items, runs frames, presses Alt+D and clicks.
class Program
{
    static void Main()
    {
        var godMode = false;
        var speed = 2.5f;
        DebugMenuButton.Create("Cheats/Money/Add 1000", null, () => Console.WriteLine("callback: Add 1000 clicked"));
        DebugMenuToggle.Create("Cheats/God mode", null, (out bool on) => on = godMode, on => { godMode = on; Console.WriteLine("callback: God mode " + on); });
        DebugMenuSlider.Create("Player/Speed", null, (out float value, out float min, out float max) => { value = speed; min = 0; max = 10; }, value => speed = value);
        Host.RunFrame();

        var menu = Object.FindObjectOfType<DebugMenu>().gameObject;
        // Alt stays held across both frames: the first sees D down, the second sees D's release,
        // which Input.GetKeyUp reports only in the frame after ReleaseKey.
        Host.PressKey(KeyCode.LeftAlt);
        Host.PressKey(KeyCode.D);
        Host.RunFrame();
        Host.ReleaseKey(KeyCode.D);
        Host.RunFrame();
        Host.ReleaseKey(KeyCode.LeftAlt);
        Console.WriteLine("menu open after Alt+D: " + menu.transform.Find("Root").gameObject.activeSelf);

        Click(menu.transform.Find("Root/Content").GetChild(0).Find("Button").gameObject);
        Click(menu.FindChildRecursively("Cheats").transform.Find("Button").gameObject);
        Click(menu.FindChildRecursively("Money").transform.Find("Button").gameObject);
        Click(menu.FindChildRecursively("Player").transform.Find("Button").gameObject);
        Host.RunFrame();
        Click(menu.FindChildRecursively("Add 1000"));
        Click(menu.FindChildRecursively("God mode"));
        Host.RunFrame();

        Console.WriteLine("the menu shows:");
        Print(menu.transform, 0);
        Console.WriteLine($"game: god mode {godMode}, speed {speed}");
    }

    static void Click(GameObject target)
    {
        // Every click handler on the target runs, in component order, with a fresh event on
        // EventSystem.current; nothing checks whether the object is active or under the pointer.
        foreach (var handler in target.GetComponents<IPointerClickHandler>())
        {
            handler.OnPointerClick(new PointerEventData(EventSystem.current));
        }
    }

    static void Print(Transform transform, int depth)
    {
        if (!transform.gameObject.activeInHierarchy)
        {
            return;
        }
        var text = transform.GetComponent<Text>();
        var toggle = transform.parent?.GetComponent<Toggle>();
        // Empty text is skipped; a Text whose parent holds a Toggle gets [x] or [ ] from
        // toggle.isOn, and line breaks print as " | ".
        if (text != null && text.text != "")
        {
            var mark = toggle != null ? (toggle.isOn ? "[x] " : "[ ] ") : "";
            Console.WriteLine(new string(' ', depth) + mark + text.text.Replace("\n", " | "));
        }
        foreach (var child in transform.Cast<Transform>())
        {
            // Indent grows by two only below an object that has a DebugMenuCategoly, so a Text
            // below two such objects prints after four spaces.
            Print(child, depth + (transform.GetComponent<DebugMenuCategoly>() != null ? 2 : 0));
        }
    }
}
