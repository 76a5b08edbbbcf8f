namespace UnityEngine.UI
{
	/// <summary>
	/// Layout child layout elements below each other.
	/// </summary>
	
	[AddComponentMenu("Layout/Vertical Diagonal Layout Group", 152)]
	public class VerticalDiagonalLayoutGroup : HorizontalOrVerticalDiagonalLayoutGroup
	{
		/// <summary>
		/// Passes true so children stack in a column and shift right along x.
		/// </summary>
		protected VerticalDiagonalLayoutGroup() : base(true)
		{}
	}
}
