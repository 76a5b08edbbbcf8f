using UnityEngine;
using System.Collections.Generic;

namespace QUALEREX.Usefully
{
    public static class ListPool<T>
    {
        /// <summary>
        /// One static pool per T, shared by all callers. Release clears the list, so every list
        /// from Get starts empty.
        /// </summary>
        private static readonly ObjectPool<List<T>> s_pool = new ObjectPool<List<T>>(null, i => { i.Clear(); });

        /// <summary>
        /// Get a new List.
        /// </summary>
        public static List<T> Get()
        {
            return s_pool.Get();
        }

        /// <summary>
        /// Release the List back into the pool.
        /// </summary>
        /// <param name="list">The List to be released</param>
        public static void Release(List<T> list)
        {
            s_pool.Release(list);
        }

        public static void ReleasePool()
        {
            s_pool.ReleasePool();
        }
    }
}
