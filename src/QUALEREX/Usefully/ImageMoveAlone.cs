/*
 * Shifts every vertex of the Image's mesh by one serialized offset, so the graphic is drawn
 * displaced without moving its RectTransform. ModifyMesh copies the vertex stream into a pooled
 * list, builds a shifted copy and rebuilds the mesh from it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

namespace QUALEREX.Usefully
{
    /// <summary>
    /// ImageをVerticesのオフセット変更し、自由に移動できるようにしている
    /// BaseMeshEffectを継承しているモディファイアを複数付与した場合、最後のモディファイアにしか適用されないので、ImageVertexDeformerを使う場合は唯一のモディファイアにすること
    /// </summary>
    [RequireComponent(typeof(UnityEngine.UI.Image))]
    public class ImageMoveAlone : BaseMeshEffect
    {
        [SerializeField]
        Vector3 offset = Vector3.zero;

        List<UIVertex> reuse_vertices = new List<UIVertex>();

        public override void ModifyMesh(VertexHelper vh)
        {
            if (!IsActive())
            {
                return;
            }

            var vertices = ListPool<UIVertex>.Get();


            vh.GetUIVertexStream(vertices);

            // UIVertex is a struct, so i is a copy. The lambda returns the shifted copy and leaves
            // the pooled list unchanged.
            var new_list = vertices.Select(i =>
            {
                i.position += offset;
                return i;
            }).ToList();

            vh.Clear();
            vh.AddUIVertexTriangleStream(new_list);
            ListPool<UIVertex>.Release(vertices);


        }

    }
}
