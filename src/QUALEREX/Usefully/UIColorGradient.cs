/*
 * Tints each quad of a UI Graphic with four corner colors. ModifyMesh reads the vertex stream as
 * triangles, multiplies each vertex color by the color of the corner it is taken to sit at, and
 * rebuilds the mesh from the result. The default white corners leave every color unchanged.
 * Nothing is changed while the component is inactive.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace QUALEREX.Usefully
{
    public class UIColorGradient : BaseMeshEffect
    {
        [SerializeField]
        private Color m_topLeft = Color.white;
        [SerializeField]
        private Color m_topRight = Color.white;
        [SerializeField]
        private Color m_bottomLeft = Color.white;
        [SerializeField]
        private Color m_bottomRight = Color.white;

        public override void ModifyMesh(VertexHelper vh)
        {
            if (!IsActive())
            {
                return;
            }

            var listVerts = ListPool<UIVertex>.Get();
            var results = ListPool<UIVertex>.Get();

            vh.GetUIVertexStream(listVerts);


            // as Quad
            for (int i = 0; i < listVerts.Count; i += 6)
            {
                //triangle 1
                var vt = listVerts[i];
                // Each group of six vertices is taken as two triangles in the order bottom-left,
                // top-left, top-right and then top-right, bottom-right, bottom-left. A stream in
                // another order gets the corner colors on the wrong vertices.
                vt.color *= m_bottomLeft;
                results.Add(vt);


                vt = listVerts[i + 1];
                vt.color *= m_topLeft;
                results.Add(vt);


                vt = listVerts[i + 2];
                vt.color *= m_topRight;
                results.Add(vt);

                //triangle 2
                vt = listVerts[i + 3];
                vt.color *= m_topRight;
                results.Add(vt);

                vt = listVerts[i + 4];
                vt.color *= m_bottomRight;
                results.Add(vt);

                vt = listVerts[i + 5];
                vt.color *= m_bottomLeft;
                results.Add(vt);
            }

            // The helper is cleared and refilled from the tinted triangle list, which replaces the
            // original vertices and indices.
            vh.Clear();
            vh.AddUIVertexTriangleStream(results);
        }
    }
}
