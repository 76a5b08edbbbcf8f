using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace QUALEREX.Usefully.Tests
{
    public class ScrollViewTests : SceneTests
    {
        /// <summary>A 100 x 100 view at the origin whose content has `count` children of the item size, laid out at once.</summary>
        protected static T NewScrollView<T>(Vector2 contentSize, Vector2 contentPivot, int count, Vector2 itemSize) where T : Component
        {
            new GameObject("EventSystem").AddComponent<EventSystem>();
            var view = NewRect("view", 100, 100);
            var component = view.gameObject.AddComponent<T>();
            var scrollRect = view.GetComponent<ScrollRect>();
            scrollRect.content = NewRect("content", contentSize.x, contentSize.y, view);
            scrollRect.content.pivot = contentPivot;
            for (var i = 0; i < count; i++)
            {
                NewRect(i.ToString(), itemSize.x, itemSize.y, scrollRect.content).gameObject.AddComponent<Button>();
            }
            return component;
        }

        static string Order(Transform content)
        {
            return string.Join(",", content.Cast<Transform>().Select(t => t.name));
        }

        [Fact]
        public void HorizontalDiagonalGroupShiftsEachChildDown()
        {
            var group = NewRect("group", 300, 100).gameObject.AddComponent<HorizontalDiagonalLayoutGroup>();
            var children = Enumerable.Range(0, 3).Select(i => NewRect(i.ToString(), 50, 20, group.transform)).ToArray();
            group.offset = 10;

            Host.RunFrame();
            Assert.Equal(new[] { (-125f, 40f), (-75f, 30f), (-25f, 20f) }, children.Select(c => (c.localPosition.x, c.localPosition.y)));
            Assert.Equal((150f, 50f), (group.preferredWidth, group.preferredHeight));

            group.offset = -5;
            Host.RunFrame();
            Assert.Equal(new[] { 40f, 45f, 50f }, children.Select(c => c.localPosition.y));
        }

        [Fact]
        public void VerticalDiagonalGroupShiftsEachChildRight()
        {
            var group = NewRect("group", 100, 300).gameObject.AddComponent<VerticalDiagonalLayoutGroup>();
            group.padding = new RectOffset { left = 5, top = 10 };
            var children = Enumerable.Range(0, 3).Select(i => NewRect(i.ToString(), 50, 20, group.transform)).ToArray();
            group.offset = 10;

            Host.RunFrame();

            Assert.Equal(new[] { (-20f, 130f), (-10f, 110f), (0f, 90f) }, children.Select(c => (c.localPosition.x, c.localPosition.y)));
            Assert.Equal((85f, 70f), (group.preferredWidth, group.preferredHeight));
        }

        static ScrollRectInfinite NewInfinite(List<string> loops)
        {
            var scroll = NewScrollView<ScrollRectInfinite>(new Vector2(100, 200), new Vector2(0.5f, 1), 5, new Vector2(100, 40));
            scroll.horizontal = false;
            scroll.movementType = ScrollRect.MovementType.Unrestricted;
            scroll.content.gameObject.AddComponent<VerticalLayoutGroup>();
            scroll.content.localPosition = new Vector3(0, 50);
            LayoutRebuilder.ForceRebuildLayoutImmediate(scroll.content);
            scroll.OnLoop.AddListener((direction, item) => loops.Add(direction + " " + item.name));
            return scroll;
        }

        [Fact]
        public void ScrollRectInfiniteLoopsTheChildrenThatLeaveTheView()
        {
            var loops = new List<string>();
            var scroll = NewInfinite(loops);
            var one = scroll.content.Find("1");

            scroll.OnDrag(Pointer(50, 30, PointerEventData.InputButton.Right));
            scroll.OnDrag(Pointer(50, 30));
            Assert.Empty(loops);
            Assert.Equal(new Vector3(0, 80), scroll.content.localPosition);
            scroll.OnDrag(Pointer(0, 30));

            Assert.Equal(new[] { "False 0" }, loops);
            Assert.Equal("1,2,3,4,0", Order(scroll.content));
            Assert.Equal(50, one.position.y, 3);

            scroll.OnDrag(Pointer(0, -30));
            Assert.Equal(new[] { "False 0", "True 0", "True 4" }, loops);
            Assert.Equal("4,0,1,2,3", Order(scroll.content));
            Assert.Equal(20, one.position.y, 3);
        }

        [Fact]
        public void ScrollRectInfiniteGoesOnLoopingAfterTheRelease()
        {
            var loops = new List<string>();
            var scroll = NewInfinite(loops);
            Host.RunFrame();
            scroll.OnBeginDrag(Pointer(0, 0));
            for (var i = 0; i < 6; i++)
            {
                scroll.OnDrag(Pointer(0, 5));
                Host.RunFrame();
            }
            scroll.OnEndDrag(Pointer(0, 0));
            Assert.Empty(loops);

            Host.RunFrame(200);

            Assert.True(loops.Count >= 2, string.Join(";", loops));
            Assert.All(loops, loop => Assert.StartsWith("False", loop));
            Assert.Equal(Vector2.zero, scroll.velocity);
        }

        static ScrollViewController NewController(bool vertical, Vector2 contentSize, Vector2 itemSize, out ScrollRect scrollRect)
        {
            var controller = NewScrollView<ScrollViewController>(contentSize, vertical ? new Vector2(0.5f, 1) : new Vector2(0, 0.5f), 10, itemSize);
            JsonUtility.FromJsonOverwrite("{\"m_isVertical\":" + (vertical ? "true" : "false") + "}", controller);
            scrollRect = controller.GetComponent<ScrollRect>();
            scrollRect.content.localPosition = vertical ? new Vector3(0, 50) : new Vector3(-50, 0);
            return controller;
        }

        [Fact]
        public void ScrollViewControllerEasesVerticallyTowardsTheSelection()
        {
            NewController(true, new Vector2(100, 400), new Vector2(100, 38), out var scrollRect);
            var content = scrollRect.content;
            content.gameObject.AddComponent<VerticalLayoutGroup>().padding = new RectOffset { top = 10, bottom = 10 };
            LayoutRebuilder.ForceRebuildLayoutImmediate(content);
            Assert.Equal(1, scrollRect.verticalNormalizedPosition, 3);

            Host.RunFrame();
            Assert.Same(content.GetChild(0).gameObject, EventSystem.current.currentSelectedGameObject);
            Host.RunFrame(150);
            Assert.Equal(1, scrollRect.verticalNormalizedPosition, 3);
            Assert.InRange(content.GetChild(0).position.y - scrollRect.transform.position.y, -50, 50);

            content.GetChild(9).GetComponent<Button>().Select();
            var before = scrollRect.verticalNormalizedPosition;
            Host.RunFrame();
            Assert.Equal(before * 5 / 6f, scrollRect.verticalNormalizedPosition, 3);
            Host.RunFrame(100);
            Assert.Equal(0, scrollRect.verticalNormalizedPosition, 3);

            content.GetChild(8).GetComponent<Button>().Select();
            Host.RunFrame(5);
            Assert.Equal(0, scrollRect.verticalNormalizedPosition, 3);
            content.GetChild(0).GetComponent<Button>().Select();
            Host.RunFrame(100);
            Assert.Equal(1, scrollRect.verticalNormalizedPosition, 3);
        }

        [Theory]
        [InlineData(10, 0)]
        [InlineData(-10, 1)]
        public void ScrollViewControllerEasesHorizontallyWithTheDiagonalOffset(float offset, float crossAxis)
        {
            NewController(false, new Vector2(400, 150), new Vector2(40, 20), out var scrollRect);
            var content = scrollRect.content;
            var selected = new GameObject("selected").AddComponent<Button>();
            selected.Select();
            content.gameObject.AddComponent<HorizontalDiagonalLayoutGroup>().offset = offset;
            LayoutRebuilder.ForceRebuildLayoutImmediate(content);

            Host.RunFrame();
            Assert.Same(selected.gameObject, EventSystem.current.currentSelectedGameObject);
            content.GetChild(9).GetComponent<Button>().Select();
            Host.RunFrame();
            Assert.Equal(1 / 6f, scrollRect.normalizedPosition.x, 3);
            Host.RunFrame(100);

            Assert.Equal(1, scrollRect.normalizedPosition.x, 3);
            Assert.Equal(crossAxis, scrollRect.normalizedPosition.y, 3);
        }
    }
}
