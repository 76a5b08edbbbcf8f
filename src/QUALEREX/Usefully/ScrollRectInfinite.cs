/*
 * A ScrollRect whose content children wrap around. When the child at the trailing end leaves this
 * object's rect, it moves to the other end of the sibling order. The content is then shifted back
 * by however far that move displaced the neighbouring child, so items on screen stay put. OnDrag
 * applies drags and checks for wraps repeatedly, while LateUpdate checks once per frame for
 * movement left over from the base class's inertia, and OnLoop reports each wrap with its
 * direction and the moved child.
 */
namespace QUALEREX.Usefully
{
	using UnityEngine;
	using UnityEngine.UI;
	using UnityEngine.EventSystems;

	/// <summary>無限スクロールビューコンポーネント</summary>
	public class ScrollRectInfinite : ScrollRect
	{
		[System.Serializable] public class LoopEvent : UnityEngine.Events.UnityEvent<bool, GameObject> { }
		[SerializeField]
		LoopEvent m_onLoop = new LoopEvent();
		public LoopEvent OnLoop {
			get { return m_onLoop; }
		}

		protected override void Start()
		{
			base.Start();
		}

		/// <summary>
		/// Replaces the base drag, moving content by the raw pointer delta on the enabled axes with
		/// no elastic limits.
		/// </summary>
		public override void OnDrag(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
				return;

			if (!IsActive())
				return;

			Vector2 localCursor;
			if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, eventData.pressEventCamera, out localCursor))
				return;

			UpdateBounds();

			// Moving right or down (positive x, negative y) wraps the last child to the front;
			// other moves wrap the first child to the back.
			var offset = GetOffset(eventData.delta);

			// スクロールさせる
			content.anchoredPosition += offset;

			// ループチェック
			CheckScrollLoop(horizontal && offset.x > 0 || vertical && offset.y < 0);
		}

		protected override void LateUpdate()
		{
			base.LateUpdate();

			// Skips wrapping while the content is at rest.
			if (Mathf.Approximately(velocity.x, 0f) && Mathf.Approximately(velocity.y, 0f))
				return;

			// Only one wrap per frame here, while OnDrag may wrap several.
			ScrollLoop(horizontal && velocity.x > 0 || vertical && velocity.y < 0);
		}

		/// <summary>オフセットにスクロール方向をかける</summary>
		private Vector2 GetOffset( Vector2 delta )
		{
			var offset = Vector2.zero;

			if (horizontal)
			{
				offset.x = delta.x;
			}
			if (vertical)
			{
				offset.y = delta.y;
			}

			return offset;
		}

		/// <summary>
		/// スクロールループ
		/// </summary>
		/// <param name="dir_default">移動方向</param>
		/// <returns>ループ処理を行ったか</returns>
		private	bool ScrollLoop(bool dir_default)
		{
			// The child checked is the one on the side the content moves away from.
			var idx = (dir_default) ? content.childCount - 1 : 0;

			// The check uses this component's own world rect, not viewRect.
			if (!GetWorldSapceRect(transform).Overlaps( GetWorldSapceRect(content.GetChild( idx ) ) ) )
			{
				// Index childCount puts the child last, and 0 puts it first.
				var new_idx = (dir_default) ? 0 : content.childCount;
				// The child that ends up beside the moved one; comparing its position before and
				// after the layout rebuild measures the shift. If it moves 100 right within the
				// content, the content moves 100 left.
				var next_idx = (dir_default) ? 0 : content.childCount - 1;
				var next = content.GetChild(next_idx);
				var next_pos = next.localPosition;
                var loopItem = content.GetChild(idx);
                loopItem.SetSiblingIndex( new_idx );
				// Positions must be recomputed now for the compensation below to measure the
				// shift.
				LayoutRebuilder.ForceRebuildLayoutImmediate(content);

				var local_pos = next.localPosition - next_pos;
				content.localPosition -= local_pos;

				m_onLoop?.Invoke(dir_default, loopItem.gameObject);

				return true;
			}

			return false;
		}

		/// <summary>複数の子オブジェクトが存在してても対応する</summary>
		public void CheckScrollLoop( bool dir_default )
		{
			// ループ回数カウント
			var cnt = 0;

			// Stops and logs after 11 wraps in one call.
			while ( ScrollLoop( dir_default ) )
			{
				// 想定外にループしていたらエラー
				if ( 10 < ++cnt )
				{
					Debug.Log( $"何かおかしい！" );
					break;
				}
			}
		}

		private	Rect	GetWorldSapceRect( Transform tr )
		{
			return	RectTransformExtensions.WorldRect( tr as RectTransform );
		}
	}
}
