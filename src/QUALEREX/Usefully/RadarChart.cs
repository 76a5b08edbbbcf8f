/*
 * Draws a filled radar chart in place of the Image's quad, with one vertex per entry of the
 * parameter array placed on a circle of m_radius and scaled by that entry. Set records where each
 * vertex is now and where it should go. ModifyMesh then interpolates between the two over
 * m_animTime as Time.deltaTime accumulates, and Update keeps it running by marking the mesh dirty
 * while m_isMove is set. The mesh is two triangle fans: an outline fan in m_effectColor, then a
 * fill fan in the Image's vertex colour inset by m_lineSize, drawn after it so only a border of
 * the outline shows.
 */
namespace QUALEREX.Usefully
{
	using System.Collections.Generic;
	using System.Linq;
	using UnityEngine;
	using UnityEngine.UI;

	/// <summary>
	/// レーダーチャートコンポーネント.
	/// </summary>
	[RequireComponent(typeof(Image))]
	public class RadarChart : BaseMeshEffect
	{
		[SerializeField]
		private float m_radius = 100f;
		[SerializeField]
		private float m_animTime = 0.16f;
		[SerializeField]
		private Color m_effectColor = Color.black;
		[SerializeField]
		private float m_lineSize = 1f;
		[SerializeField]
		private bool m_enableInnerLine = true;

		/// <summary>
		/// Each value is a fraction of m_radius, so 1 puts a vertex on the circle, and a value of
		/// exactly 0 is drawn as MIN_PARAM.
		/// </summary>
		[SerializeField, RangeAttribute(0, 1)]
		[Header("デバッグ表示確認用")]
		private float[] m_param = new float[3]; // パラメータ配列.

		private Vector3[] m_targetPos; // 更新後の位置.
		private Vector3[] m_prevPos; // 更新前の位置.
		private Vector3[] m_maxPos; // 一杯表示時の位置.
		/// <summary>
		/// Seconds since the last Set, advanced only when the mesh is rebuilt; m_time / m_animTime
		/// is the animation progress, and Vector3.Lerp clamps it at 1.
		/// </summary>
		private float m_time;
		/// <summary>
		/// Set at the end of each mesh rebuild while the progress is below 1, so Update keeps
		/// requesting rebuilds until the animation finishes.
		/// </summary>
		private bool m_isMove;
		private const float MIN_PARAM = 0.05f;

		/// <summary>
		/// 初期化.
		/// </summary>
		private void Init()
		{
			// With no parameters nothing is rebuilt. The arrays are only reallocated when the
			// parameter count changes, so earlier positions carry over when the count stays the
			// same; only new arrays start from the minimum radius.
			if (m_param == null) return;
			bool isNew = m_prevPos == null || m_prevPos.Length != m_param.Length;
			if (isNew)
			{
				// 必要な場所を確保.
				m_prevPos = new Vector3[m_param.Length];
				m_targetPos = new Vector3[m_param.Length];
				m_maxPos = new Vector3[m_param.Length];
			}
			// 1頂点あたりの角度.
			float perAngle = 360f / m_param.Length;
			// Vertex 0 points straight up and the rest follow clockwise; with three values
			// perAngle is 120, giving 90, -30 and -150 degrees, so with radius 100 vertex 0 is at
			// (0, 100).
			for (int i = 0; i < m_param.Length; i++)
			{
				// ラジアン角に角度を変換.
				float angle = (90 - perAngle * i) * Mathf.Deg2Rad;
				// 一杯になった時の座標を設定.
				m_maxPos[i] = new Vector3(
					m_radius * Mathf.Cos(angle),
					m_radius * Mathf.Sin(angle),
					0f);
				// 前回の表示位置.
				if (isNew) m_prevPos[i] = Vector3.Lerp(Vector3.zero, m_maxPos[i], MIN_PARAM);
			}
		}

		/// <summary>
		/// 値をセット.
		/// </summary>
		/// <param name="param">Parameters.</param>
		public void Set(float[] param)
		{
			// Copied so later edits to the caller's array don't change the chart.
			m_param = param.ToArray();
			Init();
			// Each vertex restarts from where the running animation has put it, so a Set during an
			// animation continues from the current shape instead of jumping. A value of exactly 0
			// becomes MIN_PARAM, keeping the vertex off the centre, where its direction, needed
			// for the inset, would be zero.
			for (int i = 0; i < param.Length; i++)
			{
				// 前回の移動を更新.
				m_prevPos[i] = Vector3.Lerp(m_prevPos[i], m_targetPos[i], m_time / m_animTime);
				// 次の移動量を算出.
				m_targetPos[i] = Vector3.Lerp(Vector3.zero, m_maxPos[i], param[i] == 0f ? MIN_PARAM : param[i]);
			}
			// メッシュをダーティーに.
			graphic.SetVerticesDirty();
			// Restarts the animation, so the next rebuild begins from progress 0 plus one frame's
			// deltaTime.
			m_time = 0;
		}

		/// <summary>
		/// 毎フレーム処理.
		/// </summary>
		private void Update()
		{
			// 動いていたら更新する.
			if (m_isMove)
			{
				graphic.SetVerticesDirty();
			}
		}

		/// <summary>
		/// メッシュ更新.
		/// </summary>
		/// <param name="vh">Vh.</param>
		public override void ModifyMesh(VertexHelper vh)
		{
			if (!this.IsActive())
			{
				return;
			}

			// Before the first Set, the serialized parameters are shown.
			if (m_targetPos == null) Set(m_param);

			// Time only advances here, so the animation progresses only while the mesh keeps being
			// rebuilt.
			m_time += Time.deltaTime;

			var tmpList = ListPool<UIVertex>.Get();
			var tmpLineList = ListPool<UIVertex>.Get();

			vh.GetUIVertexStream(tmpList);

			// The first vertex of the Image's stream is the template, so each generated vertex
			// keeps its colour and other attributes except those overwritten below.
			UIVertex uiVerte = tmpList[0];
			// UIVertex is a struct, so the colour change made in CreateOutLine does not reach
			// uiVerte and the fill keeps the Image's colour.
			CreateOutLine(uiVerte, tmpLineList);

			// 初期位置.
			float angle = 360f / m_param.Length * Mathf.Deg2Rad;
			float offset = 90f * Mathf.Deg2Rad;
			float value = m_time / m_animTime;
			for (int i = 0; i < m_param.Length; i++)
			{
				var pos = Vector3.zero;
				var nextPos = Vector3.zero;
				var innerPos = Vector3.zero;
				var prevPos = Vector3.zero;
				// Wraps so the last vertex joins the first and closes the polygon.
				int idx = (i + 1) % m_maxPos.Length;

				// With inner lines the fill triangles share neither the centre nor their spoke
				// edges. The centre point is pushed out along the bisector of the two spokes, and
				// each outer vertex is moved m_lineSize inward plus half m_lineSize along its
				// edge, leaving gaps along every spoke where the outline colour shows.
				if(m_enableInnerLine)
				{
					prevPos = m_lineSize * 0.5f * (m_maxPos[i].normalized);
					innerPos = m_lineSize * 0.5f * (m_maxPos[idx].normalized);

					pos = -m_targetPos[i].normalized;
					nextPos = -m_targetPos[idx].normalized;
					pos += (m_targetPos[idx] - m_targetPos[i]).normalized * 0.5f;
					nextPos += (m_targetPos[i] - m_targetPos[idx]).normalized * 0.5f;
					pos *= m_lineSize;
					nextPos *= m_lineSize;
				}
				else
				{
					// Without inner lines the fill triangles meet at the centre, and each outer
					// vertex is only pulled m_lineSize toward it, leaving just the outer border.
					pos = -m_targetPos[i].normalized * m_lineSize;
					nextPos = -m_targetPos[idx].normalized * m_lineSize;
				}
				uiVerte.position = prevPos + innerPos;
				uiVerte.uv0 = new Vector2(0.5f, 0.5f);
				tmpLineList.Add(uiVerte);

				// 最初の頂点.
				uiVerte.position = Vector3.Lerp(m_prevPos[i], m_targetPos[i], value);
				uiVerte.position += pos;
				// The texture coordinate starts at the texture centre and moves half the parameter
				// value along the vertex angle, so a value of 1 reaches the edge of the texture.
				uiVerte.uv0 = new Vector2(0.5f + Mathf.Cos(angle * i + offset) * 0.5f * m_param[i],
					0.5f + Mathf.Sin(angle * i + offset) * 0.5f * m_param[i]);
				tmpLineList.Add(uiVerte);

				// 次の点.
				uiVerte.position = Vector3.Lerp(m_prevPos[idx], m_targetPos[idx], value);
				uiVerte.position += nextPos;
				uiVerte.uv0 = new Vector2(0.5f + Mathf.Cos(angle * idx + offset) * 0.5f * m_param[idx],
					0.5f + Mathf.Sin(angle * idx + offset) * 0.5f * m_param[idx]);
				tmpLineList.Add(uiVerte);
			}
			// The Image's own quad is discarded: the mesh is the outline fan followed by the fill
			// fan, each three vertices forming one triangle.
			vh.Clear();
			vh.AddUIVertexTriangleStream(tmpLineList);

			ListPool<UIVertex>.Release(tmpList);
			ListPool<UIVertex>.Release(tmpLineList);
			m_isMove = (m_time < m_animTime);
		}

		/// <summary>
		/// 線作成.
		/// </summary>
		/// <param name="vert">Vert.</param>
		/// <param name="verts">Verts.</param>
		private void CreateOutLine(UIVertex vert, List<UIVertex> verts)
		{
			var tmpColor = vert.color;
			Color color = m_effectColor;
			// The source alpha is a byte, so dividing by 255 scales the outline alpha by the
			// Image's own alpha; a source alpha of 128 roughly halves it.
			color.a *= tmpColor.a / 255f;

			// カラー指定.
			vert.color = color;

			// Each triangle joins the centre with two neighbouring vertices at the same animated
			// positions the fill uses, so the fill's inset leaves this colour visible.
			for (int i = 0; i < m_maxPos.Length; ++i)
			{
				int next = (i + 1) % m_maxPos.Length;

				// 中心位置.
				vert.position = Vector3.zero;
				verts.Add(vert);

				vert.position = Vector3.Lerp(m_prevPos[i], m_targetPos[i], m_time / m_animTime);
				verts.Add(vert);
				vert.position = Vector3.Lerp(m_prevPos[next], m_targetPos[next], m_time / m_animTime);
				verts.Add(vert);
			}
		}
	}
}
