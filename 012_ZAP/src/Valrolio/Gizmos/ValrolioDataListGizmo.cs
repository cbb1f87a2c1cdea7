using ZAP.Core;
using ZAP.Gizmos;

namespace Valrolio.Gizmos 
{
/// <summary>
/// ValrolioDataListGizmo class.
/// <BR> </BR>
/// Basic data list gizmo.
/// </summary>
public class ValrolioDataListGizmo: DataListGizmo 
{
	#region Constructors
	public ValrolioDataListGizmo() 
	{
		Bounds = ValrolioStyles.ListBounds;
		// Fixed 69-pixel rows; scrolling follows the selection.
		LineHeight = 69;
		SelectionImage = ValrolioStyles.ListHilite;
                ScrollingItem = ScrollingItems.Selection;
	}
	#endregion /*CONSTRUCTORS */
}

} // Valrolio.Gizmos
