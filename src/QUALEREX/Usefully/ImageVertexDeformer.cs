/*
 * Reshapes the mesh an Image builds so that each of the rect's four corners can move by its own
 * offset, while sliced borders keep the size they had before the move. ModifyMesh copies the
 * Image's triangle stream and MoveVertex groups it into quads and finds the centre rectangle.
 * SetCornerPos then places the four corner quads, and SetSliced or SetTiled fits the side, edge
 * and centre quads between them before the stream is written back. The pos, offset, image_type,
 * fill_center and quad count fields are filled during this pass and read later in it, so the
 * helpers depend on MoveVertex calling them in that order.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

namespace QUALEREX.Usefully
{
    /// <summary>
    /// <para>ImageにスライスされたSpriteを適応させた場合、見た目が引き延ばされてしまいます</para>
    /// <para>この拡張はImageのサイズを変更してもスライスのサイズを留めることができます</para>
    /// </summary>
    [RequireComponent(typeof(Image))]
    public class ImageVertexDeformer : BaseMeshEffect
    {
        /// <summary>
        /// 頂点座標の変更を保存
        /// </summary>
        private class QuadData
        {
            /// <summary>
            /// Each group of six stream vertices is read into these fields: index 0 is bottom_left,
            /// 1 top_left, 2 top_right and 4 bottom_right. Indices 3 and 5 repeat 2 and 0, and they
            /// are rebuilt from these fields on write-back.
            /// </summary>
            public UIVertex top_left;
            public UIVertex top_right;
            public UIVertex bottom_left;
            public UIVertex bottom_right;
        }


        /// <summary>
        /// 頂点座標の取得
        /// </summary>
        public enum POS
        {
            /// <summary>
            /// The first four values index both offset and pos, and MoveVertex adds the rect
            /// corners in this same order. Reordering the values would pair offsets with the wrong
            /// corners.
            /// </summary>
            TOP_LEFT,
            TOP_RIGHT,
            BOTTOM_LEFT,
            BOTTOM_RIGHT,
            /// <summary>
            /// Number of corners; it sizes offset and bounds the loop that fills pos.
            /// </summary>
            NUM
        }


        /// <summary>
        /// Each corner offset moves the outer corner of the mesh. SetCornerPos also shifts the two
        /// edge vertices beside that corner: the one on the vertical edge by the offset's y, and
        /// the one on the horizontal edge by its x.
        /// </summary>
        [SerializeField]
        private Vector3 top_left_offset = Vector3.zero;

        [SerializeField]
        private Vector3 top_right_offset = Vector3.zero;

        [SerializeField]
        private Vector3 bottom_left_offset = Vector3.zero;

        [SerializeField]
        private Vector3 bottom_right_offset = Vector3.zero;

        /// <summary>
        /// 元の頂点座標
        /// </summary>
        private List<Vector3> pos = new List<Vector3>(4);

        /// <summary>
        /// オフセット
        /// </summary>
        private Vector3[] offset = new Vector3[(int)POS.NUM];

        /// <summary>
        /// 内側の四角系を残すか否か
        /// </summary>
        private bool fill_center = true;

        /// <summary>
        /// Tiledの場合の横方向クアッドの数
        /// </summary>
        private int quad_num_width = 1;

        /// <summary>
        /// Tiledの場合の縦方向クアッドの数
        /// </summary>
        private int quad_num_height = 1;


        /// <summary>
        /// Copied from the Image on every ModifyMesh call. Tiled selects SetTiled and the tiled
        /// corner indices in GetCenter; every other type takes the sliced path.
        /// </summary>
        private Image.Type image_type;





        /// <summary>
        /// Buffer reused for the vertex stream across ModifyMesh calls. MoveVertex edits it in
        /// place, and then it is written back.
        /// </summary>
        private List<UIVertex> reuse_vertices = new List<UIVertex>();

        /// <summary>
        /// MeshEffect
        /// </summary>
        /// <param name="vh">The <see cref="VertexHelper"/> helper instance.</param>
        public override void ModifyMesh(VertexHelper vh)
        {
            if (!IsActive())
            {
                return;
            }

            //変更前の頂点を取得
            vh.GetUIVertexStream(reuse_vertices);
            // The slicing follows the Image this component requires.
            var image = GetComponent<Image>();
            // Both values must be set before MoveVertex, because GetCenter, SetSliced and SetTiled
            // read them.
            image_type = image.type;
            fill_center = image.fillCenter;
            //頂点座標を変更
            MoveVertex(reuse_vertices);

            // Clear drops the old mesh so only the reshaped vertices remain.
            // AddUIVertexTriangleStream reads the list as consecutive triangles.
            vh.Clear();
            vh.AddUIVertexTriangleStream(reuse_vertices); // vertsはQuadにするときと同じ
        }

        /// <summary>
        /// 現在の画像の中央クアッドの各頂点をベースに画像をスライスできるように
        /// 各頂点座標を変更
        /// </summary>
        /// <param name="vertices"></param>
        private void MoveVertex(List<UIVertex> vertices)
        {

            var list = ListPool<Vector3>.Get();
            //元の頂点座標を保存
            var rect = (transform as RectTransform).rect;
            // Rect corners in local space, added in POS order: top-left, top-right, bottom-left,
            // bottom-right.
            list.Add(new Vector3(rect.x, rect.yMax));
            list.Add(new Vector3(rect.xMax, rect.yMax));
            list.Add(new Vector3(rect.x, rect.y));
            list.Add(new Vector3(rect.xMax, rect.y));

            // pos is rebuilt on every pass as rect corner plus offset. For example, a top-left
            // corner at (-50, 50) with offset (5, 0) becomes (-45, 50).
            pos.Clear();
            offset[(int)POS.TOP_LEFT] = top_left_offset;
            offset[(int)POS.TOP_RIGHT] = top_right_offset;
            offset[(int)POS.BOTTOM_LEFT] = bottom_left_offset;
            offset[(int)POS.BOTTOM_RIGHT] = bottom_right_offset;

            for (int i = 0; i < (int)POS.NUM; i++)
            {
                pos.Add(list[i] + offset[i]);
            }


            //座標の少なくとも1つを含む四辺形を作成(除外範囲は四隅）
            var new_quad = ListPool<QuadData>.Get();//新しい頂点情報を格納
            // Steps through the stream in groups of six, one quad each, which matches the layout
            // written back below.
            for (int i = 0; i < vertices.Count; i += 6)
            {
                var new_quad_data = new QuadData();
                new_quad_data.bottom_left = vertices[i + 0];
                new_quad_data.top_left = vertices[i + 1];
                new_quad_data.top_right = vertices[i + 2];
                new_quad_data.bottom_right = vertices[i + 4];
                new_quad.Add(new_quad_data);
            }

            // Must run before SetTiled, which reads the counts this sets.
            CalcQuadCount(new_quad);

            //中心クアッド
            var center = GetCenter(new_quad);


            //オフセット座標を格納
            var dis = ListPool<Vector3>.Get();
            // For each corner, dis is the original rect corner minus the matching centre corner,
            // which is the border size there. For a 100x100 rect centred at 0 with 10-unit
            // borders, dis[TOP_LEFT] is (-50-(-40), 50-40) = (-10, 10).
            dis.Add(list[0] - center.top_left.position);
            dis.Add(list[1] - center.top_right.position);
            dis.Add(list[2] - center.bottom_left.position);
            dis.Add(list[3] - center.bottom_right.position);



            // Tiled meshes take their last four quads as corners; all other types go through the
            // sliced layout.
            if (image_type == Image.Type.Tiled)
            {
                SetTiled(new_quad, dis, center, list);
            }
            else
            {
                SetSliced(new_quad, dis, center);
            }

            // Each quad is written back as two triangles, with top_right copied to slot 3 and
            // bottom_left to slot 5, so the stream keeps its length and layout.
            for (int i = 0; i < new_quad.Count; i++)
            {
                var index = i * 6;
                vertices[index + 0] = new_quad[i].bottom_left;//0
                vertices[index + 5] = new_quad[i].bottom_left;//5
                vertices[index + 1] = new_quad[i].top_left;//1
                vertices[index + 2] = new_quad[i].top_right;//2
                vertices[index + 3] = new_quad[i].top_right;//3
                vertices[index + 4] = new_quad[i].bottom_right;//4
            }

            // All three pooled lists are returned to the pool here, and none of them is kept past
            // this call.
            ListPool<QuadData>.Release(new_quad);
            ListPool<Vector3>.Release(dis);
            ListPool<Vector3>.Release(list);
        }



        /// <summary>
        /// <para>9Sliceの時に格納されたクアッド分割状態の縦横の数を格納する</para>
        /// <para>低速かも</para>
        /// </summary>
        private void CalcQuadCount(List<QuadData> quad)
        {
            // The last quad is taken as the top-right corner. Width counts quads whose bottom edge
            // sits at its height, and height counts quads whose left edge sits at its x. For a
            // tiled mesh with three top edge tiles, the top row holds those three plus two
            // corners, so quad_num_width is 5 and w in SetTiled is 3.
            var corner_index = quad.Count - 1;
            quad_num_width = quad.Count(i => i.bottom_left.position.y == quad[corner_index].bottom_left.position.y);
            quad_num_height = quad.Count(i => i.bottom_left.position.x == quad[corner_index].bottom_left.position.x);
        }



        /// <summary>
        /// 真ん中のクアッドを示す配列の添え字を取得
        /// </summary>
        /// <param name="quad">クアッドに分割された頂点座標一覧</param>
        private QuadData GetCenter(List<QuadData> quad)
        {
            int index_top_right = 0;
            int index_top_left = 0;
            int index_bottom_right = 0;
            int index_bottom_left = 0;

            // Tiled: counting back from the end, the last four quads are the top-right, top-left,
            // bottom-right and bottom-left corners.
            if (image_type == Image.Type.Tiled)
            {

                var num = quad.Count;
                index_top_right = --num;
                index_top_left = --num;
                index_bottom_right = --num;
                index_bottom_left = --num;
            }
            else //Sliced
            {

                // Sliced: quads are taken as running up each column from the bottom, leftmost
                // column first, with num quads per column. With nine quads the corners are 0, 2, 6
                // and 8. With eight (no centre quad) they are 0, 2, 5 and 7. A single quad gives
                // index 0 for all four corners.
                var num = quad.Count == 1 ? 1 : 3;

                index_top_right = quad.Count - 1;
                index_top_left = num - 1;
                index_bottom_right = quad.Count - num;
                index_bottom_left = 0;
            }

            // Each centre corner is the inner vertex of the corner quad in that position; for
            // example, the centre's top_right is the top-right quad's bottom_left. These are
            // struct copies, so they keep the pre-move positions that SetTiled later uses to
            // compute t.
            return new QuadData()
            {
                top_right = quad[index_top_right].bottom_left,
                top_left = quad[index_top_left].bottom_right,
                bottom_right = quad[index_bottom_right].top_left,
                bottom_left = quad[index_bottom_left].top_right
            };
        }

        /// <summary>
        /// <para>上下左右の四辺形は縫い目を繋げる用の空間なので、nが21の場合</para>
        /// <para>　2 ===== 3</para>
        /// <para>　|⑦| ⑧ |9|</para>
        /// <para>　|===|===|</para>
        /// <para>　|④| ⑤ |⑥|</para>
        /// <para>　|===|===|</para>
        /// <para>　|①| ② |③|</para>
        /// <para>　0 ===== 1</para>
        /// <para>⑤が中心のクアッドになり、重なる←上下左右の四辺形に挟まれているから</para>
        /// </summary>
        /// <param name="new_quad">変更中の新しい頂点座標一覧</param>
        /// <param name="center">中心座標</param>
        /// <param name="dis">座標毎に間隔の差をだす</param>
        private void SetSliced(List<QuadData> new_quad, List<Vector3> dis, QuadData center)
        {
            // Same corner indices as GetCenter, with num quads per column. For 9 quads: top_left
            // 2, top_right 8, bottom_left 0 and bottom_right 6.
            var num = new_quad.Count == 1 ? 1 : 3;
            var top_right = new_quad.Count - 1;
            var top_left = num - 1;
            var bottom_right = new_quad.Count - num;

            var bottom_left = 0;

            SetCornerPos(new_quad, dis, top_left, top_right, bottom_left, bottom_right);

            // A single quad has no sides or centre, and SetCornerPos has already placed all four
            // of its corners.
            if (new_quad.Count == 1)
            {
                return;
            }


            // Each side quad is stretched between its two corner quads by copying their facing
            // outer-edge vertices whole. bottom_left+1 is the left side, top_right-1 the right
            // side, bottom_right-1 the top side and top_left+1 the bottom side.
            new_quad[bottom_left + 1].bottom_left = new_quad[bottom_left].top_left;
            new_quad[bottom_left + 1].top_left = new_quad[top_left].bottom_left;

            new_quad[top_right - 1].top_right = new_quad[top_right].bottom_right;
            new_quad[top_right - 1].bottom_right = new_quad[bottom_right].top_right;

            new_quad[bottom_right - 1].top_right = new_quad[top_right].top_left;
            new_quad[bottom_right - 1].top_left = new_quad[top_left].top_right;

            new_quad[top_left + 1].bottom_right = new_quad[bottom_right].bottom_left;
            new_quad[top_left + 1].bottom_left = new_quad[bottom_left].bottom_right;


            // center_index is the middle quad, index 4 of 9. Its corners take the corner quads'
            // inner vertices, and center then refers to that quad, so the side quads below copy
            // its full vertices.
            if (fill_center)
            {
                var center_index = (new_quad.Count - 1) / 2;

                new_quad[center_index].top_left.position = new_quad[top_left].bottom_right.position;
                new_quad[center_index].top_right.position = new_quad[top_right].bottom_left.position;
                new_quad[center_index].bottom_left.position = new_quad[bottom_left].top_right.position;
                new_quad[center_index].bottom_right.position = new_quad[bottom_right].top_left.position;
                center = new_quad[center_index];
            }
            else
            {
                // Without a centre quad, the copy from GetCenter takes the new inner-corner
                // positions and keeps its other vertex data.
                center.top_left.position = new_quad[top_left].bottom_right.position;
                center.top_right.position = new_quad[top_right].bottom_left.position;
                center.bottom_left.position = new_quad[bottom_left].top_right.position;
                center.bottom_right.position = new_quad[bottom_right].top_left.position;
            }


            // Side quads take their inner vertices from the centre's corners, so sides, corners
            // and centre share vertices along every seam.
            new_quad[bottom_right - 1].bottom_left = center.top_left;
            new_quad[bottom_left + 1].top_right = center.top_left;

            new_quad[top_left + 1].top_left = center.bottom_left;
            new_quad[bottom_left + 1].bottom_right = center.bottom_left;

            new_quad[bottom_right - 1].bottom_right = center.top_right;
            new_quad[top_right - 1].top_left = center.top_right;

            new_quad[top_left + 1].top_right = center.bottom_right;
            new_quad[top_right - 1].bottom_left = center.bottom_right;

            if (fill_center)
            {
                var center_index = (new_quad.Count - 1) / 2;

                new_quad[center_index].top_left.position = new_quad[top_left].bottom_right.position;
                new_quad[center_index].top_right.position = new_quad[top_right].bottom_left.position;
                new_quad[center_index].bottom_left.position = new_quad[bottom_left].top_right.position;
                new_quad[center_index].bottom_right.position = new_quad[bottom_right].top_left.position;
            }


        }


        private void SetTiled(List<QuadData> new_quad, List<Vector3> dis, QuadData center, List<Vector3> prev_pos)
        {
            // Corner indices are counted from the end of the list, matching the tiled case in
            // GetCenter. index is left pointing at the last edge tile.
            var index = new_quad.Count - 1;
            var top_right = index--;
            var top_left = index--;
            var bottom_right = index--;
            var bottom_left = index--;

            SetCornerPos(new_quad, dis, top_left, top_right, bottom_left, bottom_right);

            //下向き一列
            float t = 0f;
            // reserve_index holds the tile handled on the previous step, so the next tile can
            // share an edge with it.
            var reserve_index = 0;
            // w and h are the edge tiles per row and per column: the CalcQuadCount totals minus
            // the two corners.
            var w = quad_num_width - 2;
            var h = quad_num_height - 2;

            // Top edge: the tiles span between the inner lower and upper vertices of the top-left
            // and top-right corner quads.
            Vector3 bl = new_quad[top_left].bottom_right.position;
            Vector3 br = new_quad[top_right].bottom_left.position;
            Vector3 tl = new_quad[top_left].top_right.position;
            Vector3 tr = new_quad[top_right].top_left.position;

            var center_bl = center.top_left.position.x;
            var center_br = center.top_right.position.x;

            // Top edge tiles sit at every second index counting down from index. The first is
            // placed against the right corner and each later one ends where the previous one
            // began, so the loop runs right to left. A tile whose old left x lies halfway across
            // the centre gets t = 0.5 and lands halfway between bl and br.
            for (int i = 0; i < w; i++)
            {
                t = Mathf.InverseLerp(center_bl, center_br, new_quad[index - (2 * i)].bottom_left.position.x);
                new_quad[index - (2 * i)].bottom_left.position = Vector3.Lerp(bl, br, t);
                new_quad[index - (2 * i)].bottom_right.position = i == 0 ? br : new_quad[reserve_index].bottom_left.position;
                new_quad[index - (2 * i)].top_left.position = Vector3.Lerp(tl, tr, t);
                new_quad[index - (2 * i)].top_right.position = i == 0 ? tr : new_quad[reserve_index].top_left.position;
                reserve_index = index - (2 * i);
            }


            // Bottom edge tiles sit one index below their top partners. Here br and bl hold the
            // upper inner vertices of the bottom corner quads, and tr and tl hold their lower edge
            // vertices.
            index -= 1;
            br = new_quad[bottom_left].top_right.position;
            bl = new_quad[bottom_right].top_left.position;

            center_bl = center.bottom_left.position.x;
            center_br = center.bottom_right.position.x;

            tr = new_quad[bottom_left].bottom_right.position;
            tl = new_quad[bottom_right].bottom_left.position;

            for (int i = 0; i < w; i++)
            {
                t = Mathf.InverseLerp(center_bl, center_br, new_quad[index - (2 * i)].top_left.position.x);
                new_quad[index - (2 * i)].top_left.position = Vector3.Lerp(br, bl, t);
                new_quad[index - (2 * i)].top_right.position = i == 0 ? bl : new_quad[reserve_index].top_left.position;
                new_quad[index - (2 * i)].bottom_left.position = Vector3.Lerp(tr, tl, t);
                new_quad[index - (2 * i)].bottom_right.position = i == 0 ? tl : new_quad[reserve_index].bottom_left.position;
                reserve_index = index - (2 * i);
            }


            // Right column tiles start just below the last bottom edge tile, again at every second
            // index. They are handled top down, with t taken from each tile's old y between the
            // centre's bottom-right and top-right corners.
            index = reserve_index - 1;
            br = new_quad[bottom_right].top_left.position;
            bl = new_quad[top_right].bottom_left.position;


            center_bl = center.bottom_right.position.y;
            center_br = center.top_right.position.y;

            tr = new_quad[bottom_right].top_right.position;
            tl = new_quad[top_right].bottom_right.position;

            for (int i = 0; i < h; i++)
            {
                t = Mathf.InverseLerp(center_bl, center_br, new_quad[index - (2 * i)].bottom_left.position.y);
                new_quad[index - (2 * i)].bottom_left.position = Vector3.Lerp(br, bl, t);
                new_quad[index - (2 * i)].top_left.position = i == 0 ? bl : new_quad[reserve_index].bottom_left.position;
                new_quad[index - (2 * i)].bottom_right.position = Vector3.Lerp(tr, tl, t);
                new_quad[index - (2 * i)].top_right.position = i == 0 ? tl : new_quad[reserve_index].bottom_right.position;
                reserve_index = index - (2 * i);
            }

            // Left column tiles sit one index below their right partners and are mapped the same
            // way along the left corner quads.
            index -= 1;
            br = new_quad[bottom_left].top_right.position;
            bl = new_quad[top_left].bottom_right.position;


            center_bl = center.bottom_left.position.y;
            center_br = center.top_left.position.y;

            tr = new_quad[bottom_left].top_left.position;
            tl = new_quad[top_left].bottom_left.position;

            for (int i = 0; i < h; i++)
            {
                t = Mathf.InverseLerp(center_bl, center_br, new_quad[index - (2 * i)].bottom_right.position.y);
                new_quad[index - (2 * i)].bottom_right.position = Vector3.Lerp(br, bl, t);
                new_quad[index - (2 * i)].top_right.position = i == 0 ? bl : new_quad[reserve_index].bottom_right.position;
                new_quad[index - (2 * i)].bottom_left.position = Vector3.Lerp(tr, tl, t);
                new_quad[index - (2 * i)].top_left.position = i == 0 ? tl : new_quad[reserve_index].bottom_left.position;
                reserve_index = index - (2 * i);
            }

            // Interior tiles are stored row by row from index 0, w per row, and the left and right
            // column tiles of row i sit at w*h + 2i and w*h + 2i + 1. Each row is spread left to
            // right between the inner edges of those two tiles.
            if (fill_center)
            {
                var start_index = w * h;

                for (int i = 0; i < h; i++)
                {
                    var reserve_index2 = start_index + (2 * i);

                    // Both ends are read before the row is changed, so t comes from each tile's
                    // old x within the row.
                    Vector3 tb_l = new_quad[i * w].bottom_left.position;
                    Vector3 tb_r = new_quad[(i * w) + w - 1].bottom_right.position;

                    for (int j = 0; j < w; j++)
                    {
                        t = Mathf.InverseLerp(tb_l.x, tb_r.x, new_quad[j + (i * w)].bottom_right.position.x);
                        new_quad[j + (i * w)].bottom_right.position = Vector3.Lerp(new_quad[reserve_index2].bottom_right.position, new_quad[reserve_index2 + 1].bottom_left.position, t);
                        new_quad[j + (i * w)].bottom_left.position = j == 0 ? new_quad[reserve_index2].bottom_right.position : new_quad[reserve_index].bottom_right.position;
                        new_quad[j + (i * w)].top_right.position = Vector3.Lerp(new_quad[reserve_index2].top_right.position, new_quad[reserve_index2 + 1].top_left.position, t);
                        new_quad[j + (i * w)].top_left.position = j == 0 ? new_quad[reserve_index2].top_right.position : new_quad[reserve_index].top_right.position;
                        reserve_index = j + (i * w);
                    }
                }


            }
        }


        /// <summary>
        /// Reads pos and offset, which MoveVertex fills before calling this.
        /// </summary>
        private void SetCornerPos(List<QuadData> new_quad, List<Vector3> dis, int top_left, int top_right, int bottom_left, int bottom_right)
        {
            //四隅クアッドを元の座標へ飛ばす
            var t = 0f;
            // The outer vertex of each corner quad goes to its offset rect corner; for a single
            // quad, this step is all that is done.
            new_quad[bottom_left].bottom_left.position = pos[(int)POS.BOTTOM_LEFT];
            new_quad[top_left].top_left.position = pos[(int)POS.TOP_LEFT];
            new_quad[bottom_right].bottom_right.position = pos[(int)POS.BOTTOM_RIGHT];
            new_quad[top_right].top_right.position = pos[(int)POS.TOP_RIGHT];

            if (new_quad.Count == 1)
            {
                return;
            }


            // Moves the top-left quad's lower-left vertex by the corner's y offset, then sets its
            // x on the line from pos BOTTOM_LEFT to pos TOP_LEFT, so the vertex stays on the left
            // edge even when the corners move by different amounts. Mathf.InverseLerp clamps t to
            // 0..1. The same two steps repeat for every edge vertex of the corner quads.
            new_quad[top_left].bottom_left.position.y += offset[(int)POS.TOP_LEFT].y;
            t = Mathf.InverseLerp(pos[(int)POS.BOTTOM_LEFT].y, pos[(int)POS.TOP_LEFT].y, new_quad[top_left].bottom_left.position.y);
            new_quad[top_left].bottom_left.position.x = Mathf.Lerp(pos[(int)POS.BOTTOM_LEFT].x, pos[(int)POS.TOP_LEFT].x, t);

            new_quad[top_left].top_right.position.x += offset[(int)POS.TOP_LEFT].x;
            t = Mathf.InverseLerp(pos[(int)POS.TOP_LEFT].x, pos[(int)POS.TOP_RIGHT].x, new_quad[top_left].top_right.position.x);
            new_quad[top_left].top_right.position.y = Mathf.Lerp(pos[(int)POS.TOP_LEFT].y, pos[(int)POS.TOP_RIGHT].y, t);


            new_quad[top_right].bottom_right.position.y += offset[(int)POS.TOP_RIGHT].y;
            t = Mathf.InverseLerp(pos[(int)POS.BOTTOM_RIGHT].y, pos[(int)POS.TOP_RIGHT].y, new_quad[top_right].bottom_right.position.y);
            new_quad[top_right].bottom_right.position.x = Mathf.Lerp(pos[(int)POS.BOTTOM_RIGHT].x, pos[(int)POS.TOP_RIGHT].x, t);

            new_quad[top_right].top_left.position.x += offset[(int)POS.TOP_RIGHT].x;
            t = Mathf.InverseLerp(pos[(int)POS.TOP_LEFT].x, pos[(int)POS.TOP_RIGHT].x, new_quad[top_right].top_left.position.x);
            new_quad[top_right].top_left.position.y = Mathf.Lerp(pos[(int)POS.TOP_LEFT].y, pos[(int)POS.TOP_RIGHT].y, t);


            new_quad[bottom_left].top_left.position.y += offset[(int)POS.BOTTOM_LEFT].y;
            t = Mathf.InverseLerp(pos[(int)POS.BOTTOM_LEFT].y, pos[(int)POS.TOP_LEFT].y, new_quad[bottom_left].top_left.position.y);
            new_quad[bottom_left].top_left.position.x = Mathf.Lerp(pos[(int)POS.BOTTOM_LEFT].x, pos[(int)POS.TOP_LEFT].x, t);

            new_quad[bottom_left].bottom_right.position.x += offset[(int)POS.BOTTOM_LEFT].x;
            t = Mathf.InverseLerp(pos[(int)POS.BOTTOM_LEFT].x, pos[(int)POS.BOTTOM_RIGHT].x, new_quad[bottom_left].bottom_right.position.x);
            new_quad[bottom_left].bottom_right.position.y = Mathf.Lerp(pos[(int)POS.BOTTOM_LEFT].y, pos[(int)POS.BOTTOM_RIGHT].y, t);


            new_quad[bottom_right].top_right.position.y += offset[(int)POS.BOTTOM_RIGHT].y;
            t = Mathf.InverseLerp(pos[(int)POS.BOTTOM_RIGHT].y, pos[(int)POS.TOP_RIGHT].y, new_quad[bottom_right].top_right.position.y);
            new_quad[bottom_right].top_right.position.x = Mathf.Lerp(pos[(int)POS.BOTTOM_RIGHT].x, pos[(int)POS.TOP_RIGHT].x, t);

            new_quad[bottom_right].bottom_left.position.x += offset[(int)POS.BOTTOM_RIGHT].x;
            t = Mathf.InverseLerp(pos[(int)POS.BOTTOM_LEFT].x, pos[(int)POS.BOTTOM_RIGHT].x, new_quad[bottom_right].bottom_left.position.x);
            new_quad[bottom_right].bottom_left.position.y = Mathf.Lerp(pos[(int)POS.BOTTOM_LEFT].y, pos[(int)POS.BOTTOM_RIGHT].y, t);



            // Inner vertices are set last, from the edge vertices minus dis, so each border keeps
            // its original size. With dis[TOP_LEFT] = (-10, 10), a left edge at x = -50 and a top
            // edge at y = 50, the top-left quad's inner corner lands at (-40, 40).
            new_quad[top_left].bottom_right.position.x = new_quad[top_left].bottom_left.position.x - dis[(int)POS.TOP_LEFT].x;
            new_quad[bottom_left].top_right.position.x = new_quad[bottom_left].top_left.position.x - dis[(int)POS.BOTTOM_LEFT].x;

            new_quad[top_right].bottom_left.position.x = new_quad[top_right].bottom_right.position.x - dis[(int)POS.TOP_RIGHT].x;
            new_quad[bottom_right].top_left.position.x = new_quad[bottom_right].top_right.position.x - dis[(int)POS.BOTTOM_RIGHT].x;

            new_quad[top_left].bottom_right.position.y = new_quad[top_left].top_right.position.y - dis[(int)POS.TOP_LEFT].y;
            new_quad[top_right].bottom_left.position.y = new_quad[top_right].top_left.position.y - dis[(int)POS.TOP_RIGHT].y;

            new_quad[bottom_left].top_right.position.y = new_quad[bottom_left].bottom_right.position.y - dis[(int)POS.BOTTOM_LEFT].y;
            new_quad[bottom_right].top_left.position.y = new_quad[bottom_right].bottom_left.position.y - dis[(int)POS.BOTTOM_RIGHT].y;
        }
    }
}
