/*
 * Exercises small helpers for dates, lists, game-object hierarchies, rectangle geometry, object
 * pooling and JSON persistence, each test pinning one behaviour at its edges. The pool tests trace
 * the order in which released objects come back. The JSON tests each get a fresh temporary file
 * that Dispose removes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using QUALEREX.Usefully.ClassExtensions.DateTimeExtensions;
using QUALEREX.Usefully.ClassExtensions.GameObjectExtensions;
using QUALEREX.Usefully.ClassExtensions.ListExtensions;
using UnityEngine;
using Xunit;

namespace QUALEREX.Usefully.Tests
{
    public class HelperTests : SceneTests
    {
        [Fact]
        public void IsBetweenExcludesBothBounds()
        {
            var start = new DateTime(2026, 1, 1);
            var end = new DateTime(2026, 1, 2);

            Assert.True(new DateTime(2026, 1, 1, 12, 0, 0).IsBetween(start, end));
            // Both bounds are excluded, so the start and end instants themselves return false.
            Assert.False(start.IsBetween(start, end));
            Assert.False(end.IsBetween(start, end));
            Assert.False(new DateTime(2025, 12, 31).IsBetween(start, end));
        }

        [Fact]
        public void ShuffleKeepsTheSameItems()
        {
            var items = Enumerable.Range(0, 50).ToList();

            items.Shuffle();

            Assert.Equal(Enumerable.Range(0, 50), items.OrderBy(i => i));
            // The chance that 50 items shuffle back into their original order is 1 in 50!, so this
            // check does not flake in practice.
            Assert.NotEqual(Enumerable.Range(0, 50), items);
        }

        [Fact]
        public void SetsLayersAndFindsChildrenRecursively()
        {
            var root = new GameObject("root");
            var a = new GameObject("a");
            var b = new GameObject("b");
            var deep = new GameObject("deep");
            a.transform.SetParent(root.transform);
            b.transform.SetParent(root.transform);
            deep.transform.SetParent(b.transform);
            // The deepest child is inactive, yet the layer still reaches it and the search still
            // finds it. The root is not matched by its own name.
            deep.SetActive(false);

            root.SetLayerRecursively(5);

            Assert.All(new[] { root, a, b, deep }, go => Assert.Equal(5, go.layer));
            Assert.Same(deep, root.FindChildRecursively("deep"));
            Assert.Null(root.FindChildRecursively("root"));
            Assert.Null(root.FindChildRecursively("none"));
        }

        [Fact]
        public void WorldRectScalesAroundThePivot()
        {
            var parent = NewRect("parent", 10, 10);
            parent.localScale = new Vector3(2, 2, 1);
            parent.position = new Vector3(100, 50);
            var rect = NewRect("child", 100, 40, parent);
            rect.localPosition = new Vector3(10, 0);
            rect.pivot = new Vector2(0.25f, 0.5f);

            // The child's world centre is (100 + 2·10, 50) = (120, 50), and its size doubles to
            // 200 × 80. The pivot puts xMin at 120 − 0.25·200 = 70 and yMin at 50 − 0.5·80 = 10.
            var world = rect.WorldRect();

            Assert.Equal(new Rect(70, 10, 200, 80), world);
        }
    }

    public class PoolTests
    {
        class Item { public int uses; }

        [Fact]
        public void ReusesReleasedObjectsWithTheActions()
        {
            var got = 0;
            // The first action runs on every Get, including a reused item, so two gets count 2.
            // The second action resets an item on release.
            var pool = new ObjectPool<Item>(_ => got++, item => item.uses = 0);
            var first = pool.Get();
            first.uses = 3;

            pool.Release(first);
            var again = pool.Get();

            Assert.Same(first, again);
            Assert.Equal(0, again.uses);
            Assert.Equal(2, got);
        }

        [Fact]
        public void IgnoresOnlyAnImmediateSecondRelease()
        {
            var released = 0;
            var pool = new ObjectPool<Item>(null, _ => released++);
            var a = pool.Get();
            var b = pool.Get();

            pool.Release(a);
            pool.Release(a);
            pool.Release(b);
            // Only a second release of a in a row is skipped, so three of four releases run the
            // action. Gets then return a, b, a, last released first, and a fourth get builds a new
            // item.
            pool.Release(a);

            Assert.Equal(3, released);
            Assert.Same(a, pool.Get());
            Assert.Same(b, pool.Get());
            Assert.Same(a, pool.Get());
            Assert.NotSame(a, pool.Get());
        }

        [Fact]
        public void ReleasePoolDropsThePooledObjects()
        {
            var pool = new ObjectPool<Item>(null, null);
            var a = pool.Get();
            pool.Release(a);

            pool.ReleasePool();

            Assert.NotSame(a, pool.Get());
        }

        [Fact]
        public void ListPoolHandsBackClearedLists()
        {
            // The list pool is static and shared, so it is emptied first so that no list left by
            // another test can come back instead.
            ListPool<Guid>.ReleasePool();
            var list = ListPool<Guid>.Get();
            list.Add(Guid.NewGuid());

            ListPool<Guid>.Release(list);
            var again = ListPool<Guid>.Get();

            Assert.Same(list, again);
            Assert.Empty(again);
        }
    }

    public class JsonSerializableFileTests : IDisposable
    {
        [Serializable]
        class Settings : JsonSerializableFile
        {
            public int volume = 1;
            [SerializeField] private string player = "none";
            public List<int> items = new List<int> { 5 };
            public string Player { get => player; set => player = value; }
        }

        /// <summary>
        /// A GUID in the name keeps each test instance on its own file. File.Delete does nothing if
        /// the file was never written.
        /// </summary>
        readonly string path = Path.Combine(Path.GetTempPath(), "usefully-" + Guid.NewGuid() + ".json");

        public void Dispose()
        {
            File.Delete(path);
        }

        [Fact]
        public void SaveThenLoadGivesTheValuesBack()
        {
            var saved = new Settings { volume = 7, Player = "ミナ", items = new List<int> { 3, 1 } };
            Assert.True(saved.Save(path));

            var loaded = new Settings();
            Assert.True(loaded.LoadFromFile(path));
            // Loading the same file twice must succeed both times.
            Assert.True(loaded.LoadFromFile(path));

            Assert.Equal(7, loaded.volume);
            Assert.Equal("ミナ", loaded.Player);
            Assert.Equal(new[] { 3, 1 }, loaded.items);
            // The private serialized field is written alongside the public ones, in declaration
            // order.
            Assert.Equal("{\"volume\":7,\"player\":\"ミナ\",\"items\":[3,1]}", saved.Dump());
        }

        [Fact]
        public void LoadFromMemorySkipsAByteOrderMark()
        {
            var settings = new Settings();
            var bytes = new byte[] { 0xef, 0xbb, 0xbf }.Concat(Encoding.UTF8.GetBytes("{\"volume\":3}")).ToArray();

            Assert.True(settings.LoadFromMemory(bytes, false, ""));

            Assert.Equal(3, settings.volume);
            // Fields absent from the JSON keep their values, so player stays "none".
            Assert.Equal("none", settings.Player);
        }

        [Fact]
        public void RejectsEmptyAndBrokenData()
        {
            var settings = new Settings();

            Assert.False(settings.LoadFromMemory(new byte[0], false, ""));
            Assert.False(settings.LoadFromMemory(Encoding.UTF8.GetBytes("{\"volume\":"), false, ""));
            File.WriteAllText(path, "");
            Assert.False(settings.LoadFromFile(path));
            // None of the rejected loads changes volume from its default of 1.
            Assert.Equal(1, settings.volume);
        }

        [Fact]
        public void AMissingFileIsAllowedOnlyWhenAsked()
        {
            var settings = new Settings();

            Assert.False(settings.LoadFromFile(path));
            // The second argument makes a missing file count as success.
            Assert.True(settings.LoadFromFile(path, true));
        }
    }
}
