/*
 * Shuffles a list in place with a Fisher–Yates pass driven by UnityEngine.Random. Empty and
 * one-element lists are left unchanged because the loop never runs.
 */
using System;
using System.Collections.Generic;

namespace QUALEREX.Usefully.ClassExtensions.ListExtensions
{

    public static class ListExtensions
    {
        public static void Shuffle<T>(this List<T> ts)
        {
            var count = ts.Count;
            var last = count - 1;
            for (var i = 0; i < last; ++i)
            {
                // The int overload of Range excludes its maximum, so r falls in i..count-1.
                // Drawing r == i leaves the element where it is.
                var r = UnityEngine.Random.Range(i, count);
                var tmp = ts[i];
                ts[i] = ts[r];
                ts[r] = tmp;
            }
        }
    }
}
