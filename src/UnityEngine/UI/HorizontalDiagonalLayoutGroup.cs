namespace UnityEngine.UI
{
	/// <summary>
	/// Layout child layout elements next to each other.
	/// </summary>
	[AddComponentMenu("Layout/Horizontal Diagonal Layout Group", 153)]
	public class HorizontalDiagonalLayoutGroup : HorizontalOrVerticalDiagonalLayoutGroup
	{
		/// <summary>
		/// Passes false so the base class lays children out in a row and shifts them along the
		/// other axis.
		/// </summary>
		protected HorizontalDiagonalLayoutGroup() :base(false)
		{}
	}
}
