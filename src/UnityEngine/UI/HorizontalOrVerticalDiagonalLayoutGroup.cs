/*
 * Extends Unity's horizontal and vertical layout groups so each child is shifted across the layout
 * axis by m_offset times its index, giving a diagonal staircase. The cross-axis preferred size
 * grows by the offset times the child count to leave room. SetChildrenAlongDiagonal applies the
 * shift after the standard placement.
 */
using System;

namespace UnityEngine.UI
{
	/// <summary>
	/// Base class for the Horizontal and Vertical diagonal Layout Group classes.
	/// </summary>
	public class HorizontalOrVerticalDiagonalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
		[SerializeField] protected float m_offset = default;
		private bool isVertical;
		public float offset { get { return m_offset; } set { SetProperty(ref m_offset, value); } }

		protected HorizontalOrVerticalDiagonalLayoutGroup(bool isVertical)
		{
			this.isVertical = isVertical;
		}
		public override void CalculateLayoutInputHorizontal()
		{
            base.CalculateLayoutInputHorizontal();
			CalcAlongAxis(0,isVertical);
		}
		public override void CalculateLayoutInputVertical()
		{
			CalcAlongAxis(1,isVertical);
		}
		public override void SetLayoutHorizontal()
		{
			SetChildrenAlongDiagonal(0,isVertical);
		}
		public override void SetLayoutVertical()
		{
			SetChildrenAlongDiagonal(1,isVertical);
		}
		
		protected void SetChildrenAlongDiagonal(int axis,bool isVertical)
		{
            SetChildrenAlongAxis(axis, isVertical);

			bool bOverflow = ((isVertical != (axis == 1)));
			for(int i = 0;i < rectChildren.Count;i++)
			{
				RectTransform pTransform = rectChildren[i];
				Vector3 v = pTransform.localPosition;
				
				if(bOverflow)
				{
					if(isVertical)
					{
						// Vertical layouts step right: with offset 10, the third child (i = 2)
						// moves 20 units. Horizontal layouts step down instead.
						v.x += m_offset * i;
					}
					else
					{
						v.y -= m_offset * i;
					}
				}
				pTransform.localPosition = v;
			}
			
		}

		protected void CalcAlongAxis(int axis,bool isVertical)
		{
            base.CalcAlongAxis(axis, isVertical);
			bool bOverflow = ((isVertical != (axis == 1)));

			float fMin = GetTotalMinSize(axis);				
			float fPref = GetTotalPreferredSize(axis);
			float fFlex = GetTotalFlexibleSize(axis);

			// The cross-axis preferred size adds the offset once per child, e.g. 4 children with
			// offset 10 add 40.
			fPref = fPref + ((bOverflow) ? (m_offset * rectChildren.Count) : 0);
			
			SetLayoutInputForAxis(fMin,fPref,fFlex,axis);
		}
	}
}
