/*
 * Drives CommonFlick, the ScrollRect extension methods and ScrollRectAdsorb with hand-made pointer
 * events and counted frames. Each test then checks which events fired, in what order, and where
 * the content came to rest. Each fixture appends event names to a list that the assertions compare
 * in order. xUnit builds a new fixture instance per test, so the lists start empty.
 * ScrollRectAdsorbTests reuses ScrollRectExtensionsTests.NewStrip, so both classes measure
 * positions on the same strip of children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUALEREX.Usefully.ScrollRectExtensions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace QUALEREX.Usefully.Tests
{
    public class CommonFlickTests : SceneTests
    {
        readonly List<string> flicks = new List<string>();

        /// <summary>
        /// The JSON overwrites only the serialized fields it names, so a test passes just the
        /// settings it changes, and "{}" changes none.
        /// </summary>
        CommonFlick NewFlick(string json = "{}")
        {
            var flick = NewRect("flick", 100, 100).gameObject.AddComponent<CommonFlick>();
            JsonUtility.FromJsonOverwrite(json, flick);
            flick.onFlickUp.AddListener(() => flicks.Add("up"));
            flick.onFlickDown.AddListener(() => flicks.Add("down"));
            flick.onFlickLeft.AddListener(() => flicks.Add("left"));
            flick.onFlickRight.AddListener(() => flicks.Add("right"));
            return flick;
        }

        /// <summary>Drags by each delta; the last one ends the drag, pressed at the given point.</summary>
        static void Drag(CommonFlick flick, Vector3 press, params (float x, float y)[] deltas)
        {
            // Every delta but the last is a plain drag step. Take(Length − 1) yields nothing for a
            // single delta, and an empty delta list throws at Last().
            foreach (var (x, y) in deltas.Take(deltas.Length - 1))
            {
                flick.OnDrag(Pointer(x, y));
            }
            var end = Pointer(deltas.Last().x, deltas.Last().y);
            // Only the end event carries the press point. The target-rect test uses it to place
            // the press inside or outside the target.
            end.pointerPressRaycast = new RaycastResult { worldPosition = press };
            flick.OnEndDrag(end);
        }

        [Fact]
        public void FlicksInEachDirectionCallTheirEvents()
        {
            var flick = NewFlick();

            Drag(flick, Vector3.zero, (0, 20), (1, 30));
            Drag(flick, Vector3.zero, (0, -20), (0, -30));
            Drag(flick, Vector3.zero, (-20, 5), (-30, 10));
            Drag(flick, Vector3.zero, (20, 0), (30, -10));
            // A trailing zero delta does not cancel a leftward drag, and the flick still reads as
            // left.
            Drag(flick, Vector3.zero, (-20, 0), (-30, 0), (0, 0));

            Assert.Equal(new[] { "up", "down", "left", "right", "left" }, flicks);
        }

        [Fact]
        public void VerticalWinsWhereBothAnglesMatch()
        {
            // (10, 12) lies about 50° above the x axis. With the vertical angle widened to 60, the
            // test expects it to match both directions and only "up" to fire.
            var flick = NewFlick("{\"m_enableVerticalAngle\":60}");

            Drag(flick, Vector3.zero, (10, 12), (10, 12));

            Assert.Equal(new[] { "up" }, flicks);
        }

        [Fact]
        public void SlowDragsAndDragsPressedOutsideTheTargetDoNothing()
        {
            var flick = NewFlick();
            // Presses are checked against the flick's own 100-wide rect. x = 70 is expected
            // outside it and x = 40 inside, while a 0.5 step is too slow to flick at all.
            flick.targetRect = flick.GetComponent<RectTransform>();

            Drag(flick, new Vector3(70, 0), (30, 0), (30, 0));
            Drag(flick, Vector3.zero, (0.5f, 0), (0.5f, 0));
            Assert.Empty(flicks);
            Drag(flick, new Vector3(40, 0), (30, 0), (30, 0));
            Assert.Equal(new[] { "right" }, flicks);
        }

        [Fact]
        public void TheAverageHoldsOnlyTheRecentDeltasOfThisDrag()
        {
            var flick = NewFlick();

            // If the 100 step were averaged with the four 0.5 steps, the mean would be 102 / 5 =
            // 20.4 to the right. No flick fires, so the early large delta has dropped out.
            Drag(flick, Vector3.zero, (100, 0), (0.5f, 0), (0.5f, 0), (0.5f, 0), (0.5f, 0));
            Assert.Empty(flicks);

            Drag(flick, Vector3.zero, (0, 30), (0, 30));
            // These slow steps must not inherit the 30-unit steps of the drag before, so only one
            // "up" is expected.
            Drag(flick, Vector3.zero, (0.5f, 0), (0.5f, 0));
            Assert.Equal(new[] { "up" }, flicks);
        }
    }

    public class ScrollRectExtensionsTests : SceneTests
    {
        /// <summary>A 100 x 100 view at the origin, its content 500 wide with a 100 x 100 child every 100 from the view's centre.</summary>
        internal static ScrollRect NewStrip(GameObject view, int count = 5)
        {
            var scrollRect = view.GetComponent<ScrollRect>();
            scrollRect.viewport = view.GetComponent<RectTransform>();
            scrollRect.vertical = false;
            scrollRect.content = NewRect("content", 100 * count, 100, view.transform);
            // A pivot of (0, 0.5) at x = −50 puts the content's left edge on the view's left edge,
            // so child i centres at content x + 50 + 100·i. Count 0 gives an empty, zero-wide
            // content.
            scrollRect.content.pivot = new Vector2(0, 0.5f);
            scrollRect.content.localPosition = new Vector3(-50, 0);
            for (var i = 0; i < count; i++)
            {
                NewRect(i.ToString(), 100, 100, scrollRect.content).localPosition = new Vector3(50 + 100 * i, 0);
            }
            return scrollRect;
        }

        static ScrollRect NewStrip()
        {
            return NewStrip(NewRect("view", 100, 100).gameObject.AddComponent<ScrollRect>().gameObject);
        }

        [Fact]
        public void CoStartScrollBringsTheTargetToTheViewAlongTheCurve()
        {
            var scrollRect = NewStrip();
            var ends = 0;
            var target = scrollRect.content.Find("2");

            // Child 2 starts 200 right of centre, so the scroll must carry the content from x =
            // −50 to −250.
            scrollRect.StartCoroutine(scrollRect.CoStartScroll(target, AnimationCurve.EaseInOut(0, 0, 0.3f, 1), () => ends++));
            Host.RunFrame(10);
            // −150 is halfway through the −200 move, the ease-in-out midpoint. At 1/60 s a frame,
            // the 22 frames in all outlast the 0.3 s curve.
            Assert.Equal(-150, scrollRect.content.position.x, 1);
            Host.RunFrame(12);

            Assert.Equal(0, target.position.x, 3);
            Assert.Equal(1, ends);
        }

        [Fact]
        public void CoStartScrollLocalMovesOnlyTheAllowedAxesAndRelativeEndsOnTheTarget()
        {
            var scrollRect = NewStrip();
            // The content starts 10 up. With vertical scrolling off, that y offset survives the
            // move, so target 3 ends at (0, 10).
            scrollRect.content.localPosition = new Vector3(-50, 10);
            var target = scrollRect.content.Find("3");
            var curve = AnimationCurve.EaseInOut(0, 0, 0.3f, 1);

            scrollRect.StartCoroutine(scrollRect.CoStartScrollLocal(target.position, curve));
            Host.RunFrame(22);
            Assert.Equal((0f, 10f), (target.position.x, target.position.y));

            scrollRect.StartCoroutine(scrollRect.CoStartScrollRelative(scrollRect.content.Find("1"), curve));
            Host.RunFrame(22);
            Assert.Equal(new Vector3(0, 10), scrollRect.content.Find("1").position);
        }

        [Fact]
        public void ACurveWithoutTwoKeysLogsAndEnds()
        {
            var scrollRect = NewStrip();
            var ends = 0;

            // A one-key curve is not run, so the callback never fires and the content stays at x =
            // −50.
            scrollRect.StartCoroutine(scrollRect.CoStartScrollByWorldPosition(new Vector3(200, 0), new AnimationCurve(new Keyframe(0, 1)), () => ends++));
            Host.RunFrame(22);

            Assert.Equal(0, ends);
            Assert.Equal(-50, scrollRect.content.localPosition.x);
        }

        [Fact]
        public void FindCenterObjectTakesTheNearestChild()
        {
            var scrollRect = NewStrip();
            // At x = −130, child i centres at 100·i − 80: child 0 at −80, child 1 at 20, child 2
            // at 120. Child 1 is nearest.
            scrollRect.content.localPosition = new Vector3(-130, 0);

            Assert.Equal("1", scrollRect.FindCenterObject().name);
            // A disabled child still counts by default. Passing true skips it, and child 0 at −80
            // then beats child 2 at 120.
            scrollRect.content.Find("1").gameObject.SetActive(false);
            Assert.Equal("1", scrollRect.FindCenterObject().name);
            Assert.Equal("0", scrollRect.FindCenterObject(true).name);
            Assert.Null(NewStrip(NewRect("empty", 100, 100).gameObject.AddComponent<ScrollRect>().gameObject, 0).FindCenterObject());
        }

        [Fact]
        public void ConvertsWorldPositionsAndCentresItems()
        {
            var scrollRect = NewStrip(NewRect("view", 400, 400).gameObject.AddComponent<ScrollRect>().gameObject, 10);
            scrollRect.content.sizeDelta = new Vector2(1000, 1000);

            // The 1000-unit content less the 400-unit view leaves 600 to scroll on each axis. The
            // point is read as the view centre: 300 − 200 = 100 from the left edge, and −200 − 200
            // = −400 is 100 above the bottom at −500.
            var normalized = scrollRect.ConvertWorldToNomalizedPositionInContent(scrollRect.content.TransformPoint(new Vector3(300, -200)));
            Assert.Equal(100 / 600f, normalized.x, 4);
            Assert.Equal(100 / 600f, normalized.y, 4);

            scrollRect.SetCenterItem(4);
            // The expected value is 1 − 250 / 600, over the same 600 scrollable height.
            Assert.Equal(1 - 0.25f / 0.6f, scrollRect.verticalNormalizedPosition, 4);
            // At 300 tall, the content is shorter than the 400 view, so nothing can scroll and the
            // position must not change.
            scrollRect.content.sizeDelta = new Vector2(1000, 300);
            var position = scrollRect.content.localPosition;
            scrollRect.SetCenterItem(9);
            Assert.Equal(position, scrollRect.content.localPosition);
        }
    }

    public class ScrollRectAdsorbTests : SceneTests
    {
        readonly List<string> events = new List<string>();

        /// <summary>
        /// The view stays inactive while components are added and configured, so the JSON settings
        /// and any CommonFlick are in place when they enable. One frame then runs before the test.
        /// </summary>
        ScrollRectAdsorb NewAdsorb(string json = "{}", bool flick = false)
        {
            var view = NewRect("view", 100, 100).gameObject;
            view.SetActive(false);
            if (flick)
            {
                view.AddComponent<CommonFlick>();
            }
            var adsorb = view.AddComponent<ScrollRectAdsorb>();
            JsonUtility.FromJsonOverwrite(json, adsorb);
            ScrollRectExtensionsTests.NewStrip(view).horizontalScrollbar = new GameObject("bar").AddComponent<Scrollbar>();
            // The start event is only reachable through its private field, so reflection reads it.
            GetField<ScrollRectAdsorb.OnAdsorbStartEvent>(adsorb, "m_onAdsorbStart").AddListener(t => events.Add("start " + t.name));
            adsorb.OnAdsorbEnd.AddListener(t => events.Add("end " + t.name));
            adsorb.OnCenterChange.AddListener((from, to) => events.Add("centre " + from.name + ">" + to.name));
            adsorb.OnPrevSetTargetNextPrev.AddListener(prev => events.Add(prev ? "prev" : "next"));
            view.SetActive(true);
            Host.RunFrame();
            return adsorb;
        }

        static void Send<T>(Component target, Action<T> call)
        {
            // Each component implementing T gets the call, so the ScrollRect, the adsorber and any
            // CommonFlick on the view all see the same drag.
            foreach (var handler in target.GetComponents<T>())
            {
                call(handler);
            }
        }

        /// <summary>Drags from x = 0 by each step, then releases.</summary>
        static void Drag(ScrollRectAdsorb adsorb, float step, int steps)
        {
            PointerEventData At(int i)
            {
                // Each event's delta is step while its position is step·i, so the pointer moves
                // evenly. A frame runs before the release.
                var pointer = Pointer(step, 0);
                pointer.position = new Vector2(step * i, 0);
                return pointer;
            }
            Send<IBeginDragHandler>(adsorb, h => h.OnBeginDrag(At(0)));
            for (var i = 1; i < steps; i++)
            {
                Send<IDragHandler>(adsorb, h => h.OnDrag(At(i)));
            }
            Host.RunFrame();
            Send<IEndDragHandler>(adsorb, h => h.OnEndDrag(At(steps)));
        }

        [Fact]
        public void TheEndOfADragAdsorbsTheNearestChild()
        {
            var adsorb = NewAdsorb();
            var scrollRect = adsorb.ScrollView;
            // By default the adsorber turns inertia off and lets the content move unrestricted.
            Assert.False(scrollRect.inertia);
            Assert.Equal(ScrollRect.MovementType.Unrestricted, scrollRect.movementType);

            Drag(adsorb, -65, 3);
            Assert.True(adsorb.IsAdsorbing());
            Host.RunFrame(22);

            Assert.False(adsorb.IsAdsorbing());
            Assert.Equal(1, adsorb.GetCurrentIndex());
            Assert.Equal(0, scrollRect.content.Find("1").position.x, 3);
            // The centre change is reported before the adsorb starts and ends.
            Assert.Equal(new[] { "centre 0>1", "start 1", "end 1" }, events);
        }

        [Theory]
        [InlineData(0, 10f)]
        [InlineData(1, 0f)]
        [InlineData(2, 10f)]
        public void EachCoordinateBringsTheTargetToTheCentre(int coordinate, float y)
        {
            // Coordinate 1 also brings y to 0, while 0 and 2 keep the starting y of 10. Movement
            // type 2 is Clamped.
            var adsorb = NewAdsorb("{\"m_adsorbCoordinate\":" + coordinate + ",\"m_bInertiaDisable\":false,\"m_overrideMovementType\":2}");
            var content = adsorb.ScrollView.content;
            content.localPosition = new Vector3(-50, 10);

            adsorb.SetTarget(content.Find("3"));
            Host.RunFrame(22);

            Assert.Equal((0f, y), (content.Find("3").position.x, content.Find("3").position.y));
            Assert.Equal(3, adsorb.GetCurrentIndex());
            Assert.True(adsorb.ScrollView.inertia);
            Assert.Equal(ScrollRect.MovementType.Clamped, adsorb.ScrollView.movementType);
        }

        [Fact]
        public void TargetsByStepIndexNameAndAtOnce()
        {
            var adsorb = NewAdsorb();
            var content = adsorb.ScrollView.content;
            Assert.True(adsorb.IsCurrentHead());

            // At the head, stepping back only raises "prev" and starts no adsorb. "next" at the
            // tail below behaves the same way.
            adsorb.SetTargetPrev();
            Assert.False(adsorb.IsAdsorbing());
            adsorb.SetTargetNext();
            Host.RunFrame(22);
            // Indices 5 and −1 lie outside the five children, so neither raises an event.
            adsorb.SetTarget(5);
            adsorb.SetTarget(-1);
            Assert.False(adsorb.IsAdsorbing());
            adsorb.SetTarget("4");
            Host.RunFrame(22);
            Assert.True(adsorb.IsCurrentTail());
            adsorb.SetTargetNext();
            Assert.False(adsorb.IsAdsorbing());
            // The immediate jump raises "end 2" with no "start", then the centre change from 4 to
            // 2.
            adsorb.SetTargetImmediate(content.Find("2"));

            Assert.Equal(2, adsorb.GetCurrentIndex());
            Assert.Equal(0, content.Find("2").position.x, 3);
            Assert.Equal(new[] { "prev", "next", "start 1", "end 1", "start 4", "end 4", "next", "end 2" }, events.Where(e => !e.StartsWith("centre")));
            Assert.Equal("centre 4>2", events.Last());
        }

        [Fact]
        public void PointerUpOnTheViewOrAScrollbarAdsorbsTheNearest()
        {
            var adsorb = NewAdsorb();
            var content = adsorb.ScrollView.content;

            // At −230, child i sits at 100·i − 180, so child 2 is nearest at 20. At −320, child 3
            // is nearest at 30.
            content.localPosition = new Vector3(-230, 0);
            Send<IPointerUpHandler>(adsorb.ScrollView.horizontalScrollbar, h => h.OnPointerUp(Pointer(0, 0)));
            Host.RunFrame(22);
            Assert.Equal(0, content.Find("2").position.x, 3);

            content.localPosition = new Vector3(-320, 0);
            Send<IPointerUpHandler>(adsorb, h => h.OnPointerUp(Pointer(0, 0)));
            Host.RunFrame(22);
            Assert.Equal(0, content.Find("3").position.x, 3);
        }

        [Fact]
        public void InFlickModeAFlickMovesToTheNextChild()
        {
            var adsorb = NewAdsorb("{\"m_operationMode\":1}", true);
            var content = adsorb.ScrollView.content;

            Drag(adsorb, -20, 3);
            Host.RunFrame(22);
            Assert.Equal(0, content.Find("1").position.x, 3);

            // A 0.25 step is too slow to flick. The release still adsorbs the nearest child, 1
            // again, so start and end fire a second time.
            Drag(adsorb, 0.25f, 3);
            Host.RunFrame(22);
            Assert.Equal(0, content.Find("1").position.x, 3);
            Assert.Equal(new[] { "start 1", "end 1", "start 1", "end 1" }, events.Where(e => e.StartsWith("start") || e.StartsWith("end")));
        }
    }
}
