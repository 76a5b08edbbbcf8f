using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using QUALEREX.Usefully.ClassExtensions.GameObjectExtensions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace QUALEREX.Usefully.Tests
{
    public class DebugMenuTests : SceneTests
    {
        /// <summary>
        /// Looked up in the scene on every access rather than kept, so each use finds the menu that
        /// exists once items have been created.
        /// </summary>
        static DebugMenu Menu => Object.FindObjectOfType<DebugMenu>();

        /// <summary>
        /// Searches the whole menu hierarchy by object name. The removal test relies on it giving
        /// null once an object is gone.
        /// </summary>
        static GameObject Find(string name)
        {
            return Menu.gameObject.FindChildRecursively(name);
        }

        /// <summary>
        /// Pre-order and depth-first: the transform itself, then each child's whole subtree in
        /// sibling order. It is lazy, so the hierarchy is read as the caller walks it, inactive
        /// objects included.
        /// </summary>
        static IEnumerable<Transform> All(Transform transform)
        {
            yield return transform;
            foreach (Transform child in transform)
            {
                foreach (var descendant in All(child))
                {
                    yield return descendant;
                }
            }
        }

        /// <summary>
        /// Skips the EventSystem's raycasts and dispatch. Every click handler on the object itself
        /// gets one fresh event, but none on its children do, so the target must be the object that
        /// holds the Button or Toggle.
        /// </summary>
        static void Click(GameObject target)
        {
            foreach (var handler in target.GetComponents<IPointerClickHandler>())
            {
                handler.OnPointerClick(new PointerEventData(EventSystem.current));
            }
        }

        /// <summary>Opens the menu and every category, as a user would, then runs a frame.</summary>
        static void ShowAll()
        {
            Menu.Open();
            // All walks inactive objects as well, so categories nested inside a closed one are
            // found and opened too. The IsOpened check runs as each category is reached, so one
            // that is already open is not clicked shut.
            foreach (var categoly in All(Menu.transform).Select(t => t.GetComponent<DebugMenuCategoly>()).Where(c => c != null && !c.IsOpened))
            {
                Click(categoly.transform.Find("Button").gameObject);
            }
            // Lets every shown item run one frame before the tests assert.
            Host.RunFrame();
        }

        static string Label(GameObject item, string child = "Name")
        {
            // child is a path under the item, one level per segment, as in "Button/Text". A
            // missing child or Text throws rather than giving null.
            return item.transform.Find(child).GetComponent<Text>().text;
        }

        [Fact]
        public void TheFirstItemMakesTheMenuWhichAltDTogglesOnRelease()
        {
            DebugMenuButton.Create("Say", null, null);
            DebugMenuButton.Create("Again", null, null);
            var root = Menu.transform.Find("Root").gameObject;

            Assert.NotNull(Find("Say"));
            Assert.NotNull(Find("Again"));
            // The menu's content starts with a category that holds the top-level items, and the
            // menu starts hidden.
            Assert.NotNull(root.transform.Find("Content").GetChild(0).GetComponent<DebugMenuCategoly>());
            Assert.False(root.activeSelf);

            // D without Alt does nothing.
            Host.PressKey(KeyCode.D);
            Host.ReleaseKey(KeyCode.D);
            Host.RunFrame();
            Assert.False(root.activeSelf);

            // With Alt held, pressing D does not open the menu; the release of D does. Holding the
            // keys through a further frame does not toggle it again.
            Host.PressKey(KeyCode.LeftAlt);
            Host.PressKey(KeyCode.D);
            Host.RunFrame();
            Assert.False(root.activeSelf);
            Host.ReleaseKey(KeyCode.D);
            Host.RunFrame();
            Assert.True(root.activeSelf);
            Host.RunFrame();
            Assert.True(root.activeSelf);

            // Either Alt key counts: with only RightAlt down, releasing D closes the menu.
            Host.ReleaseKey(KeyCode.LeftAlt);
            Host.PressKey(KeyCode.RightAlt);
            Host.ReleaseKey(KeyCode.D);
            Host.RunFrame();
            Assert.False(root.activeSelf);

            // Open and Toggle act at once, with no frame needed.
            Menu.Open();
            Assert.True(root.activeSelf);
            Menu.Toggle();
            Assert.False(root.activeSelf);
        }

        [Fact]
        public void PathsMakeEachCategoryOnceIndentedByLevel()
        {
            // Children keep creation order, so A comes before Top and One before Two. A and B are
            // each made once although two paths name them.
            DebugMenuButton.Create("A/B/One", null, null);
            DebugMenuButton.Create("A/B/Two", null, null);
            DebugMenuButton.Create("A/Three", null, null);
            DebugMenuButton.Create("Top", null, null);

            var rootCategoly = Menu.transform.Find("Root/Content").GetChild(0).GetComponent<DebugMenuCategoly>();
            var a = Find("A").GetComponent<DebugMenuCategoly>();
            var b = Find("B").GetComponent<DebugMenuCategoly>();
            string Children(DebugMenuCategoly c) => string.Join(",", c.transform.Find("Children").Cast<Transform>().Select(t => t.name));

            Assert.Equal("A,Top", Children(rootCategoly));
            Assert.Equal("B,Three", Children(a));
            Assert.Equal("One,Two", Children(b));
            // Path is the chain of category names, without an item name.
            Assert.Equal("A/B", b.Path);
            // Left padding grows by 5 for each level below the root category: 0, 5, 10.
            Assert.Equal(new[] { 0, 5, 10 }, new[] { rootCategoly, a, b }.Select(c => c.GetComponent<VerticalLayoutGroup>().padding.left));
        }

        [Fact]
        public void ACategoryOpensAndClosesOnItsButton()
        {
            DebugMenuButton.Create("A/One", null, null);
            Menu.Open();
            // Clicks the root category's button first, as ShowAll does for each closed category.
            Click(Menu.transform.Find("Root/Content").GetChild(0).Find("Button").gameObject);
            var a = Find("A");
            var children = a.transform.Find("Children").gameObject;

            // The button text is an arrow and then the name: ▶ while Children is inactive, ▼ while
            // it is active. Each click flips both.
            Assert.Equal("▶ A", Label(a, "Button/Text"));
            Assert.False(children.activeSelf);
            Click(a.transform.Find("Button").gameObject);
            Assert.Equal("▼ A", Label(a, "Button/Text"));
            Assert.True(children.activeSelf);
            Click(a.transform.Find("Button").gameObject);
            Assert.Equal("▶ A", Label(a, "Button/Text"));
            Assert.False(children.activeSelf);
        }

        [Fact]
        public void DeadItemsAndThenEmptyCategoriesGo()
        {
            var alive = true;
            DebugMenuButton.Create("Keep", null, null);
            // Keep, with a null check, survives every frame; the others live only while alive is
            // true.
            DebugMenuButton.Create("Dead", () => alive, null);
            DebugMenuButton.Create("A/Inner", () => alive, null);
            ShowAll();
            Assert.NotNull(Find("Dead"));

            alive = false;
            // Removal takes two frames. The first frame removes the dead items, including the
            // nested Inner, but leaves A even though it is now empty.
            Host.RunFrame();
            Assert.Null(Find("Dead"));
            Assert.Null(Find("Inner"));
            Assert.NotNull(Find("A"));
            // The next frame removes the empty A.
            Host.RunFrame();
            Assert.Null(Find("A"));
            Assert.NotNull(Find("Keep"));
        }

        [Fact]
        public void AButtonCallsOnClickedAndShowsItsName()
        {
            var clicks = 0;
            DebugMenuButton.Create("Tools/Reset", null, () => clicks++);
            ShowAll();
            var item = Find("Reset");

            // One click calls onClicked once, and the Name label shows only the last path segment.
            Click(item);

            Assert.Equal(1, clicks);
            Assert.Equal("Reset", Label(item));
        }

        [Fact]
        public void AToggleReportsClicksAndMirrorsTheGameSilently()
        {
            var game = false;
            var actions = new List<bool>();
            // The check delegate reports the game's state through an out parameter. actions.Add is
            // meant to receive a value only when the user clicks.
            DebugMenuToggle.Create("Flags/God", null, (out bool selected) => selected = game, actions.Add);
            ShowAll();
            var item = Find("God");

            // Trace: the click turns the toggle on and reports true. The two frames copy true and
            // then false from game into the toggle without a further report, so actions holds only
            // the click and the toggle ends off.
            Click(item);
            game = true;
            Host.RunFrame();
            game = false;
            Host.RunFrame();

            Assert.Equal(new[] { true }, actions);
            Assert.False(item.GetComponent<Toggle>().isOn);
            Assert.Equal("God", Label(item));
        }

        [Fact]
        public void AMultiToggleClonesOneToggleAValue()
        {
            var actions = new List<string>();
            var game = new[] { false, true };
            // Three names but a two-entry check result, so the third toggle is shown off.
            DebugMenuToggleMulti.Create("Mode", null, new DebugMenuToggleMulti.Settings
            {
                valueNames = new[] { "Easy", "Normal", "Hard" },
                valueCheckFunc = (out bool[] selections) => selections = game,
                onAction = (selections, index) => actions.Add(string.Join("", selections.Select(s => s ? 1 : 0)) + ":" + index),
            });
            ShowAll();
            var toggles = Find("Mode").GetComponentsInChildrenOf<Toggle>();

            Assert.Equal(new[] { "Easy", "Normal", "Hard" }, toggles.Select(t => t.GetComponentInChildren<Text>().text));
            Assert.Equal(new[] { false, true, false }, toggles.Select(t => t.isOn));
            // The click reports the state of every toggle after the change, 011, with the clicked
            // index 2, before any frame runs.
            Click(toggles[2].gameObject);
            Assert.Equal(new[] { "011:2" }, actions);
            // The next frame leaves the third toggle on, although the check still returns two
            // entries, and sends no further action.
            Host.RunFrame();
            Assert.Equal(new[] { false, true, true }, toggles.Select(t => t.isOn));
            Assert.Single(actions);
        }

        [Fact]
        public void AGroupMakesTheTogglesExclusiveAndMayAllowAllOff()
        {
            var actions = new List<string>();
            DebugMenuToggleMulti.Settings Settings(bool allowAllOff) => new DebugMenuToggleMulti.Settings
            {
                bUseToggleGroup = true,
                bToggleGroupAllowAllOff = allowAllOff,
                valueNames = new[] { "L", "R" },
                onAction = (selections, index) => actions.Add(string.Join("", selections.Select(s => s ? 1 : 0)) + ":" + index),
            };
            DebugMenuToggleMulti.Create("Strict", null, Settings(false));
            DebugMenuToggleMulti.Create("Loose", null, Settings(true));
            ShowAll();
            var strict = Find("Strict").GetComponentsInChildrenOf<Toggle>();
            var loose = Find("Loose").GetComponentsInChildrenOf<Toggle>();

            // Strict group, traced: clicking L gives 10:0. Clicking R turns R on, then the group
            // turns L off, whose event comes first as 01:0, followed by R's as 01:1. Clicking R
            // again is refused because it is the only toggle on, so nothing is reported.
            Click(strict[0].gameObject);
            Click(strict[1].gameObject);
            Click(strict[1].gameObject);
            Assert.Equal(new[] { "10:0", "01:0", "01:1" }, actions);

            actions.Clear();
            // With all-off allowed, the second click switches L off and reports 00:0.
            Click(loose[0].gameObject);
            Click(loose[0].gameObject);
            Assert.Equal(new[] { "10:0", "00:0" }, actions);
        }

        [Fact]
        public void ASliderTakesTheGameRangeAndReportsUserChanges()
        {
            var game = 5f;
            // The read delegate fills value, min and max at once. The write delegate is the only
            // thing here that changes the test's game value.
            DebugMenuSlider.Create("Speed", null, (out float value, out float min, out float max) => { value = game; min = 0; max = 10; }, v => game = v);
            ShowAll();
            var item = Find("Speed");

            Assert.Equal(5f, game);
            // The label is the value, a line break, then min～max.
            Assert.Equal("5\n0～10", Label(item, "Value"));

            // Setting the slider, as a drag would, reports to the game at once.
            item.transform.Find("Slider").GetComponent<Slider>().value = 7;
            Assert.Equal(7f, game);
            // 20 is past max, so after a frame the slider holds the clamped 10 and the label shows
            // that rather than the game's 20.
            game = 20;
            Host.RunFrame();
            Assert.Equal("10\n0～10", Label(item, "Value"));
        }

        [Fact]
        public void ADropdownListsTheOptionsAndReportsTheUserChoice()
        {
            var game = 1;
            var actions = new List<int>();
            var options = new List<Dropdown.OptionData> { new Dropdown.OptionData("Low"), new Dropdown.OptionData("Mid"), new Dropdown.OptionData("High") };
            DebugMenuDropdown.Create("Quality", null, options, (out int selected) => selected = game, actions.Add);
            ShowAll();
            var dropdown = Find("Quality").transform.Find("Dropdown").GetComponent<Dropdown>();

            Assert.Equal(new[] { "Low", "Mid", "High" }, dropdown.options.Select(o => o.text));
            Assert.Equal(1, dropdown.value);
            // The user's choice 2 is reported. The game's 0 is then copied into the dropdown on
            // the frame without a report.
            dropdown.value = 2;
            game = 0;
            Host.RunFrame();

            Assert.Equal(new[] { 2 }, actions);
            Assert.Equal(0, dropdown.value);
        }

        [Fact]
        public void ADateTimeShiftsTheChangedTimeAndExecutesIt()
        {
            var game = new DateTime(2026, 3, 7, 9, 5, 0);
            var executed = new List<DateTime>();
            var before = DateTime.Now;
            DebugMenuDateTime.Create("Clock", null, (out DateTime now) => now = game, executed.Add);
            var after = DateTime.Now;
            ShowAll();
            var item = Find("Clock");
            void Press(string button) => Click(item.transform.Find(button).gameObject);

            // The Now label shows the time from the check delegate, formatted MM/dd/yy H:mm:ss. In
            // a custom format, '/' and ':' are the current culture's separators.
            Assert.Equal("現在\n03/07/26 9:05:00", Label(item, "Now"));
            // Net shift: +1 min, +1 h, +1 d and +14 d, then -2 min, -1 h, -1 d and -7 d. That
            // totals 7 days less 1 minute, the TimeSpan(7, 0, -1, 0) below.
            foreach (var button in new[] { "PlusMin", "PlusHour", "PlusDay", "Plus7Day", "Plus7Day", "MinusMin", "MinusMin", "MinusHour", "MinusDay", "Minus7Day" })
            {
                Press(button);
            }
            Press("Execute");

            var shift = new TimeSpan(7, 0, -1, 0);
            var result = Assert.Single(executed);
            // The shift applies to the machine clock read around Create, not to the game's time,
            // hence the range between before and after.
            Assert.InRange(result, before + shift, after + shift);
            Assert.Equal("変更\n" + result.ToString("MM/dd/yy H:mm:ss"), Label(item, "Mod"));
            // Execute reports once, the Mod label shows the reported time, and the PlusMin
            // button's label is unchanged by the presses.
            Assert.Equal("+1分", Label(item, "PlusMin/Label"));
        }

        [Fact]
        public void GitVersionInfoLoadsTheAssetOrNothing()
        {
            // With no asset present, Load gives null rather than throwing.
            Assert.Null(GitVersionInfo.Load());
            // The asset goes in a Resources folder below the test's base directory, where Load is
            // expected to find it by file name.
            var folder = Path.Combine(AppContext.BaseDirectory, "GitVersionInfoTest", "Resources");
            Directory.CreateDirectory(folder);
            try
            {
                // A serialized YAML asset whose hash, commitTime and commitCount fields Load is
                // expected to map to Hash, CommitTime and CommitCount.
                File.WriteAllText(Path.Combine(folder, "GitVersionInfo.asset"),
                    "%YAML 1.1\n%TAG !u! tag:unity3d.com,2011:\n--- !u!114 &11400000\nMonoBehaviour:\n" +
                    "  m_EditorClassIdentifier: Usefully::QUALEREX.Usefully.GitVersionInfo\n  hash: 1a2b3c\n  commitTime: 2026-08-01 00:00\n  commitCount: 42\n");

                var info = GitVersionInfo.Load();

                Assert.Equal(("1a2b3c", "2026-08-01 00:00", 42), (info.Hash, info.CommitTime, info.CommitCount));
                var made = ScriptableObject.CreateInstance<GitVersionInfo>();
                // SetInfo sets the same three properties on an instance made in code.
                made.SetInfo("ffff", "now", 43);
                Assert.Equal(("ffff", "now", 43), (made.Hash, made.CommitTime, made.CommitCount));
            }
            finally
            {
                // Deletes the parent GitVersionInfoTest folder with its contents even when an
                // assertion failed, so later Load calls see no asset.
                Directory.Delete(Path.GetDirectoryName(folder), true);
            }
        }
    }

    static class HierarchyExtensions
    {
        /// <summary>The components of the direct children that are active.</summary>
        public static T[] GetComponentsInChildrenOf<T>(this GameObject parent)
        {
            // Only direct children whose own activeSelf is true count, whatever their parents'
            // state. Children without a T are skipped, so indexes follow the order of the active
            // children that have one.
            return parent.transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.GetComponent<T>()).Where(c => c != null).ToArray();
        }
    }
}
