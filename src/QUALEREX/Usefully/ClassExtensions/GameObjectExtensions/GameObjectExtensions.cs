/*
 * Adds GameObject extensions that walk the Transform hierarchy depth-first: one sets the layer of
 * an object and all its descendants, the other returns the first descendant with a given name.
 */
using UnityEngine;

namespace QUALEREX.Usefully.ClassExtensions.GameObjectExtensions
{
    public static class GameObjectExtensions
    {
        public static void SetLayerRecursively(this GameObject self, int layer)
        {
            self.layer = layer;
            foreach (Transform child in self.transform)
            {
                SetLayerRecursively(child.gameObject, layer);
            }
        }

        /// <summary>
        /// Searches descendants only, never the object itself, and returns null when nothing
        /// matches. A child's whole subtree is searched before its next sibling, so a deep match
        /// under an earlier child wins over a direct child that comes later.
        /// </summary>
        public static GameObject FindChildRecursively(this GameObject o, string name)
        {
            GameObject findObj = null;

            foreach (Transform child in o.transform)
            {
                if (child.name == name)
                {
                    findObj = child.gameObject;
                }
                else
                {
                    findObj = FindChildRecursively(child.gameObject, name);
                }

                if (findObj != null)
                {
                    break;
                }
            }
            return findObj;
        }
    }
}
