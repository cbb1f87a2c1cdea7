/*
 * Replaces a DataStatusTextGizmo's empty and error texts with the Valrolio empty-list and
 * list-error strings at construction.
 */
using ZAP.Core;
using ZAP.Gizmos;
using ZAP.Graphics;
using Products.Gizmos;

namespace Valrolio.Gizmos
{
    public class ValrolioDataStatusTextGizmo : DataStatusTextGizmo
    {
        public ValrolioDataStatusTextGizmo()
        {
            EmptyText = ValrolioGizmoStrings.EmptyList;
            ErrorText = ValrolioGizmoStrings.ListError;
        }
    }
}
